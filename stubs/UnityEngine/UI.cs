// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events, Canvas): the
// widgets hold their values; drawing is left out.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour { public Camera worldCamera; }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        [NonSerialized] readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) { l(arg0); } }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { public Vector2 delta; }
    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour { public string text; }

    public class Image : MonoBehaviour { public Sprite sprite; }

    public class InputField : MonoBehaviour { public string text = ""; }

    public class AspectRatioFitter : MonoBehaviour { public float aspectRatio = 1; }

    public class Slider : MonoBehaviour
    {
        public class SliderEvent : Events.UnityEvent<float> { }

        public float minValue;
        float max = 1, current;
        [NonSerialized] public SliderEvent onValueChanged = new SliderEvent();

        public float maxValue { get { return max; } set { max = value; this.value = current; } }

        public float value {
            get { return current; }
            set {
                float v = Mathf.Clamp(value, minValue, max);
                if (v == current) { return; }
                current = v;
                onValueChanged.Invoke(v);
            }
        }

        public float normalizedValue {
            get { return max == minValue ? 0 : (current - minValue) / (max - minValue); }
            set { this.value = minValue + Mathf.Clamp01(value) * (max - minValue); }
        }

        public bool IsActive() { return enabled && gameObject.activeInHierarchy; }
    }

    // A drag moves the content by the pointer's movement; the content's width is its sizeDelta.
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;

        public float horizontalNormalizedPosition {
            // The position is taken against the content's full width. Unity measures it against
            // the content size minus the viewport size.
            get { return content.sizeDelta.x == 0 ? 0 : -content.localPosition.x / content.sizeDelta.x; }
            set { content.localPosition = new Vector3(-value * content.sizeDelta.x, content.localPosition.y, content.localPosition.z); }
        }

        /// <summary>
        /// There is no inertia to stop. Drags move the content only horizontally, with no clamping
        /// or elastic edges as in Unity.
        /// </summary>
        public void StopMovement() { }
        public void OnBeginDrag(PointerEventData eventData) { }
        public void OnDrag(PointerEventData eventData) { content.localPosition += new Vector3(eventData.delta.x, 0, 0); }
        public void OnEndDrag(PointerEventData eventData) { }
    }
}
