/*
 * Pages a horizontal ScrollRect one page at a time and creates the page objects lazily through a
 * Listener found in a parent. Initialize sizes the content, samples one resting content position
 * per page and loads a window of pages around currentPage. Dragging updates the page and extends
 * the window, and releasing snaps to the nearest sampled position, which Update eases toward. The
 * focused page's child grows toward 1.25 scale as it nears alignment, and a page that loses focus
 * is tweened back to 1. Update relies on the window that Initialize sets up, because the child
 * lookup depends on it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ContinuousPager : MonoBehaviour,
    IEventSystemHandler, IDragHandler, IBeginDragHandler, IEndDragHandler {

    public float transitionSpeed = 7.5f;

    // pulled after children created, to get random children
    private RectTransform content;

    // ScrollRect to listen to the drag events, required
    public ScrollRect scrollRect;

    // Perform action on this component instead of this Components Parent
    public RectTransform pageSize;

    /// <summary>
    /// Index of the focused page. CurrentPage() overwrites it with the page nearest the content's
    /// position.
    /// </summary>
    public int currentPage;
    /// <summary>
    /// leftPage and rightPage are the next indices to load on each side, and both lie outside the
    /// loaded range. The loaded pages are leftPage+1 through rightPage-1, and child 0 of content is
    /// page leftPage+1.
    /// </summary>
    private int leftPage;
    private int rightPage;

    private bool lerp;
    private Vector3 lerpTarget;
    private Listener listener;
    private List<Vector3> positions;
    private TKSwipeRecognizer swipeRecognizer;

    /// <summary>
    /// A page is loaded while it is strictly within this distance of currentPage, so three pages
    /// load on each side; for currentPage 5 that is pages 2 to 8.
    /// </summary>
    private int offsetScreenPageLimit = 4;


    // Use this for initialization
    public void Awake() {
        content = scrollRect.content;
        // There is no fallback here, so without a Listener in a parent, Initialize and every page
        // lookup throw.
        listener = GetComponentInParent <Listener>();
    }

    private void Start () {   
    }

    // Update is called once per frame
    void Update () {
        if (lerp) {
            // Eases a fixed fraction of the remaining distance each frame and stops once within
            // 0.005 units. Vector3.Lerp clamps its factor, so a frame where
            // transitionSpeed*deltaTime exceeds 1 lands exactly on the target.
            content.localPosition = Vector3.Lerp (content.localPosition, lerpTarget, transitionSpeed * Time.deltaTime);
            if (Vector3.Distance (content.localPosition, lerpTarget) < 0.005f) {
                lerp = false;
            }   
        }
        ScaleMainPage();
    }

    public void OnDestroy() {
        TouchKit.removeGestureRecognizer(swipeRecognizer);
    }

    private void ScaleMainPage() {
        float midpoint = pageSize.rect.width/2;
        // Scales the focused child by how closely content sits on a page boundary. With width 400:
        // at x=0 the remainder (-200)%400 is -200, giving ratio 0 and scale 1.25; at x=-200 the
        // remainder is 0, giving ratio 1 and scale 1.0.
        float offsetFromCenterPoint = (content.localPosition.x - midpoint) % pageSize.rect.width;
        float ratio = (Mathf.Abs(offsetFromCenterPoint + midpoint)/midpoint);
        Transform selectedChild = content.GetChild (GetCurrentChildPage());
        Vector3 scaleVector = new Vector3(1.0f, 1.0f, 1.0f) + new Vector3(0.25f, 0.25f, 0.0f) * Mathf.Abs(ratio - 1.0f);
        // Moves toward that scale gradually rather than setting it, so focus changes animate.
        selectedChild.localScale = Vector3.Lerp (selectedChild.localScale, scaleVector, transitionSpeed * Time.deltaTime);
    }

    public void Initialize() {
        // Content width is page width times (page count - 1); for example, 5 pages of 400 give
        // 1600.
        float contentWidth = pageSize.rect.width * listener.PageCount() - pageSize.rect.width;
        content.sizeDelta = new Vector2 (contentWidth, content.sizeDelta.y);

        positions = new List<Vector3>();

        // Records each page's resting position by driving the ScrollRect to i/(count-1) and
        // reading content.localPosition back. Page 0 skips the division, so a single page yields
        // one position. With no pages, positions stays empty and the index below throws.
        for (int i=0; i < PageCount(); i++) {
            scrollRect.horizontalNormalizedPosition = 0;
            if (i != 0) {
                scrollRect.horizontalNormalizedPosition = i / (PageCount() - 1f);
            }
            positions.Add(content.localPosition);
        }
        content.localPosition = positions [currentPage];
        // Starting both bounds at currentPage makes the left loop load currentPage itself first.
        leftPage = currentPage;
        rightPage = currentPage + 1;
        LoadPagesIfNeeded ();
        // Sets the focused page straight to full scale, skipping the gradual approach in
        // ScaleMainPage.
        content.GetChild(GetCurrentChildPage()).localScale = new Vector3 (1.25f, 1.25f, 1f);
        listener.OnPageChanged(currentPage);
    }

    int PageCount() {
        return listener.PageCount();
    }

    GameObject LoadPage(int page) {
        GameObject skin = listener.LoadPageAtIndex(page);
        skin.transform.SetParent(content, false);
        // rect.x is minus the pivot offset, so x is this object's width left of its pivot (half
        // its width for a centred pivot). Pages are laid out one sizeDelta width apart from there.
        float x = Mathf.Abs(GetComponent<RectTransform>().rect.x);
        RectTransform skinRect = skin.gameObject.GetComponent<RectTransform>();
        skinRect.anchoredPosition = new Vector2(x + (page * pageSize.sizeDelta.x), 0);
        return skin;
    }

    void LoadPagesIfNeeded () {
        while (leftPage > currentPage - offsetScreenPageLimit && leftPage >= 0) {
            // Left pages go to sibling index 0 so children stay in page order as the window grows
            // leftward.
            LoadPage (leftPage).transform.SetSiblingIndex (0);
            leftPage--;
        }
        // Pages are only ever added; nothing here removes pages that fall outside the window.
        while (rightPage < currentPage + offsetScreenPageLimit && rightPage < PageCount()) {
            LoadPage (rightPage);
            rightPage++;
        }
    }

    int ClosestPage (Vector3 start) {
        float distance = float.PositiveInfinity;
        int result = 0;
        // Linear scan. The strict < keeps the lowest index on ties, and an empty list returns 0.
        for (int i=0; i < positions.Count; i++) {
            if (Vector3.Distance (start, positions[i]) < distance) {
                distance = Vector3.Distance (start, positions[i]);
                result = i;
            }
        }
        return result;
    }

    public int CurrentPage() {
        // Not a pure getter: it also stores the result in currentPage.
        return currentPage = ClosestPage (content.localPosition);
    }

    private int GetCurrentChildPage() {
        // Maps a page index to its child slot; with leftPage 1, page 5 is child 3.
        return currentPage - leftPage - 1;
    }

    public GameObject GetPage(int index) {
        // Returns null for pages outside the loaded window.
        if (index <= leftPage || index >= rightPage) return null;
        return content.transform.GetChild((index - (leftPage + 1))).gameObject;
    }

    public void GoToPage(int pageIndex) {
        if (pageIndex < PageCount() && pageIndex >= 0) {
            if (currentPage != pageIndex) {
                // The outgoing child is shrunk before currentPage changes, because
                // GetCurrentChildPage reads currentPage.
                LeanTween.scale(content.GetChild(GetCurrentChildPage()).gameObject, new Vector3(1.0f, 1.0f, 1f), 0.2f);
                currentPage = pageIndex;
            }
            scrollRect.StopMovement();
            lerp = true;
            lerpTarget = positions [pageIndex];
            // OnPageChanged fires even when pageIndex equals the current page.
            listener.OnPageChanged(pageIndex);
        }
    }

    private void NextPageCommand() {
        if (currentPage < PageCount() - 1) {
            GoToPage(currentPage + 1);
        }
    }

    private void PrevPageCommand() {
        if (currentPage > 0) {
            GoToPage(currentPage - 1);
        }
    }

    public void OnBeginDrag(PointerEventData eventData) {}

    public void OnEndDrag(PointerEventData eventData) {
        // If the drag ended during an ease, the easing target is kept; otherwise the pager snaps
        // to the nearest page.
        if (!lerp) {
            GoToPage(CurrentPage());
        }
    }

    public void OnDrag(PointerEventData eventData) { 
        if (lerp) {
            // Dragging overrides any running ease.
            lerp = false;
        }

        // The old child slot is read before CurrentPage() updates currentPage, so it is the
        // outgoing page that gets shrunk.
        int previousPage = currentPage;
        int currentChildPage = GetCurrentChildPage();
        if (previousPage != CurrentPage()) {
            LeanTween.scale(content.GetChild(currentChildPage).gameObject, new Vector3(1f, 1f, 1f), 0.2f);
            LoadPagesIfNeeded ();
            listener.OnPageChanged(currentPage);
        }
    }

    /// <summary>
    /// Supplies the page objects and page count and receives page changes. Each object returned by
    /// LoadPageAtIndex is reparented under content.
    /// </summary>
    public interface Listener {
        GameObject LoadPageAtIndex(int index);
        int PageCount();
        void OnPageChanged(int index);
    }
}
