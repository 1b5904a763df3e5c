using System;
using System.Threading.Tasks;
using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// Destroys the object with everything under it.
    /// </summary>
    public static void DestroyAll(this Transform transform)
    {
        UnityEngine.Object.Destroy(transform.gameObject);
    }

    /// <summary>
    /// The rectangle's screen area (UI coordinates are screen pixels).
    /// </summary>
    public static TKRect GetTouckKitRect(this RectTransform rt, Canvas canvas)
    {
        Vector3[] corners = new Vector3[4];
        rt.GetWorldCorners(corners);
        // Bottom-left and top-right corners.
        return new TKRect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
    }

    /// <summary>
    /// Continues on the main thread (its SynchronizationContext).
    /// </summary>
    public static Task OnMainThread(this Task task)
    {
        return task.ContinueWith(t => t, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
    }

    public static Task<T> OnMainThread<T>(this Task<T> task)
    {
        return task.ContinueWith(t => t, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
    }

    // The Then forms run only on success (a fault or cancel is passed on), on the main thread.

    public static Task Then<T>(this Task<T> task, Action<Task<T>> onSuccess)
    {
        return task.ContinueWith(t => {
            if (t.IsCompletedSuccessfully) {
                onSuccess(t);
            }
            return t;
        }, MainThread()).Unwrap();
    }

    public static Task Then(this Task task, Func<Task, Task> onSuccess)
    {
        return task.ContinueWith(t => t.IsCompletedSuccessfully ? onSuccess(t) : t, MainThread()).Unwrap();
    }

    public static Task Then(this Task task, Action onSuccess)
    {
        return task.ContinueWith(t => {
            if (t.IsCompletedSuccessfully) {
                onSuccess();
            }
            return t;
        }, MainThread()).Unwrap();
    }

    // The two-callback forms hand a fault's exception to onError.

    public static Task Then<T>(this Task<T> task, Action<T> onSuccess, Action<Exception> onError)
    {
        return task.ContinueWith(t => {
            if (t.IsCompletedSuccessfully) {
                onSuccess(t.Result);
            } else {
                onError(Error(t));
            }
        }, MainThread());
    }

    public static Task Then(this Task task, Action onSuccess, Action<Exception> onError)
    {
        return task.ContinueWith(t => {
            if (t.IsCompletedSuccessfully) {
                onSuccess();
            } else {
                onError(Error(t));
            }
        }, MainThread());
    }

    private static Exception Error(Task t)
    {
        return t.IsFaulted ? t.Exception.InnerException : new TaskCanceledException(t);
    }

    private static TaskScheduler MainThread()
    {
        return TaskScheduler.FromCurrentSynchronizationContext();
    }
}
