/*
 * A coroutine that waits the given seconds of scaled game time, then calls the action.
 */
using System;
using System.Collections;
using UnityEngine;

public static class CoroutineUtils
{
    public static IEnumerator DelaySeconds(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
