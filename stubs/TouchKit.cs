// Stands in for TouchKit (gesture recognizers over the engine's touches): pan recognition only.
using System;
using System.Collections.Generic;
using UnityEngine;

public struct TKRect
{
    public float x, y, width, height;

    // Screen pixels, origin bottom left.
    public TKRect(float x, float y, float width, float height)
    {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }

    public bool contains(Vector2 point)
    {
        return point.x >= x && point.x <= x + width && point.y >= y && point.y <= y + height;
    }
}

public abstract class TKAbstractGestureRecognizer
{
    public bool enabled = true;
    public TKRect? boundaryFrame;

    internal virtual void touchUpdated(Touch touch) { }
}

public class TKSwipeRecognizer : TKAbstractGestureRecognizer { }

public class TKPanRecognizer : TKAbstractGestureRecognizer
{
    public Vector2 startPoint;
    public event Action<TKPanRecognizer> gestureRecognizedEvent;

    float minPanPixels;
    Dictionary<int, Vector2> starts = new Dictionary<int, Vector2>(); // touches not yet recognised

    public TKPanRecognizer(float minPanDistanceCm)
    {
        minPanPixels = minPanDistanceCm / 2.54f * 160f;
    }

    internal override void touchUpdated(Touch touch)
    {
        Vector2 start;
        if (touch.phase == TouchPhase.Began) {
            if (boundaryFrame == null || boundaryFrame.Value.contains(touch.position)) {
                starts[touch.fingerId] = touch.position;
            }
        } else if (starts.TryGetValue(touch.fingerId, out start)) {
            bool moved = touch.phase != TouchPhase.Canceled && Vector2.Distance(start, touch.position) >= minPanPixels;
            if (moved || touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                starts.Remove(touch.fingerId);
            }
            // Fires once per touch here, when the touch first passes the minimum distance.
            // TouchKit's pan recognizer keeps firing while the touch goes on moving.
            if (moved) {
                startPoint = start;
                if (gestureRecognizedEvent != null) {
                    gestureRecognizedEvent(this);
                }
            }
        }
    }
}

public static class TouchKit
{
    static List<TKAbstractGestureRecognizer> recognizers = new List<TKAbstractGestureRecognizer>();
    static TouchKitUpdater updater;

    public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        if (recognizer == null) {
            return;
        }
        if (updater == null) {
            GameObject obj = new GameObject("TouchKit");
            UnityEngine.Object.DontDestroyOnLoad(obj);
            updater = obj.AddComponent<TouchKitUpdater>();
        }
        recognizers.Add(recognizer);
    }

    public static void removeGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        recognizers.Remove(recognizer);
    }

    internal static void update()
    {
        for (int i = 0; i < Input.touchCount; i++) {
            Touch touch = Input.GetTouch(i);
            // A copy: handlers may remove recognizers; a removed one sees no more touches.
            foreach (TKAbstractGestureRecognizer recognizer in recognizers.ToArray()) {
                if (recognizer.enabled && recognizers.Contains(recognizer)) {
                    recognizer.touchUpdated(touch);
                }
            }
        }
    }
}

public class TouchKitUpdater : MonoBehaviour
{
    void Update()
    {
        TouchKit.update();
    }
}
