/*
 * Snaps a horizontal ScrollRect to pages that are the content's existing children, easing to the
 * nearest page when a drag ends. AdjustToFitPages runs at Start and must run again after AddPage
 * for new pages to count. It resizes the content and samples one resting position per child, and
 * GoToPage and the drag handlers ease content toward those positions in Update. Page changes go to
 * a Listener from a parent, or to a do-nothing listener when none is found.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HorizontalPager : MonoBehaviour,
IEventSystemHandler, IDragHandler, IBeginDragHandler, IEndDragHandler {

    public float transitionSpeed = 7.5f;

    // pulled after children created, to get random children
    [HideInInspector]
    public RectTransform content;

    // ScrollRect to listen to the drag events, required
    public ScrollRect scrollRect;

    // keeps track of children
    private RectTransform container;

    /// <summary>
    /// Last known page. It is refreshed by CurrentPage() and by non-animated GoToPage, but not by
    /// the animated branch.
    /// </summary>
    private int pageIndex;
    private int pageCount;

    private bool lerp;
    /// <summary>
    /// Gap added to each page width when sizing the content.
    /// </summary>
    public float spacing = 0;
    private Vector3 lerpTarget;
    private Listener listener;
    private List<Vector3> positions;
    private TKSwipeRecognizer swipeRecognizer;


    // Use this for initialization
    public void Awake () {
        content = scrollRect.content;

        listener = GetComponentInParent <Listener>();
        if (listener == null) {
            listener = new BlankListener();
        }

        // The ScrollRect's own rect width serves as the page width.
        container = scrollRect.GetComponent<RectTransform>();       
    }

    private void Start() {
        AdjustToFitPages();
    }

    // Update is called once per frame
    void Update () {
        if (lerp) {
            content.localPosition = Vector3.Lerp (content.localPosition, lerpTarget, transitionSpeed * Time.deltaTime);
            if (Vector3.Distance (content.localPosition, lerpTarget) < 0.005f) {
                lerp = false;
            }
        }

    }

    public void OnDestroy() {
        TouchKit.removeGestureRecognizer(swipeRecognizer);
    }

    public void AdjustToFitPages () {
        RectTransform rect = content.GetComponent<RectTransform>();
        // Width is (viewport width + spacing) times (children - 1); three pages 300 wide with
        // spacing 20 give 640.
        float objectWidth = (container.rect.width + spacing) * (content.childCount-1);
        rect.sizeDelta = new Vector2 (objectWidth, rect.sizeDelta.y);

        positions = new List<Vector3>();

        pageCount = content.childCount;
        // With no children this return leaves positions empty and pageCount 0, so any later
        // GoToPage is rejected by its range check.
        if (pageCount == 0) { return; }

        for (int i=0; i < pageCount; i++) {
            // Samples each child's resting position by setting the normalized scroll to
            // i/(count-1) and reading content back.
            scrollRect.horizontalNormalizedPosition = 0;
            if (i != 0) {
                scrollRect.horizontalNormalizedPosition = i / (pageCount - 1f);
            }
            positions.Add(content.localPosition);
        }

        // Restores the previous page after sampling moved the content; this throws if pageIndex is
        // no longer below the child count.
        content.localPosition = positions [pageIndex];

        CurrentPage();

    }

    public void AddPage(GameObject child) {
        // Only reparents the child. pageCount and positions change when AdjustToFitPages runs
        // again.
        child.transform.SetParent(content, false);
    }

    int ClosestPage (Vector3 start) {
        float distance = float.PositiveInfinity;
        int result = 0;
        for (int i=0; i < positions.Count; i++) {
            if (Vector3.Distance (start, positions[i]) < distance) {
                distance = Vector3.Distance (start, positions[i]);
                result = i;
            }
        }
        return result;

    }

    public int CurrentPage() {
        // Also stores the nearest page in pageIndex.
        return pageIndex = ClosestPage (content.localPosition);
    }

    public void GoToPage(int pageIndex) {
        GoToPage(pageIndex, true);
    }

    public void GoToPage(int pageIndex, bool animated) {
        if (pageIndex >= pageCount || pageIndex < 0) {
            return;
        }

        // Animated moves ease in Update and leave pageIndex unchanged until CurrentPage next runs.
        // The listener is told the target either way.
        if (animated) {
            scrollRect.StopMovement();
            lerpTarget = positions [pageIndex];
            lerp = true;
        }
        else
        {
            content.localPosition = positions[pageIndex];
            this.pageIndex = pageIndex;
        }
        listener.OnPageChanged(pageIndex);
    }

    private void NextPageCommand() {
        if (pageIndex < pageCount -1) {
            GoToPage(pageIndex+1);
        }
    }

    private void PrevPageCommand() {
        if (pageIndex > 0) {
            GoToPage(pageIndex-1);
        }
    }

    public void OnBeginDrag(PointerEventData eventData) {
        // Cancels any ease so the drag is not fought by Update.
        lerp = false;
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (!lerp) {
            GoToPage(CurrentPage());
        }
    }

    public void OnDrag(PointerEventData eventData) { }

    public interface Listener {
        void OnPageChanged(int index);
    }

    /// <summary>
    /// Fallback that ignores page changes, so calls on listener need no null checks.
    /// </summary>
    class BlankListener : Listener {
        public void OnPageChanged(int index) { }
    }

}
