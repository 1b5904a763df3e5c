// Stands in for LeanTween (tweening library): linear scale tweens driven by frames.
using System.Collections;
using UnityEngine;

public static class LeanTween
{
    private static LeanTweenRunner runner;

    /// <summary>
    /// Returns nothing here, unlike LeanTween, which returns an LTDescr for chaining options.
    /// </summary>
    public static void scale(GameObject gameObject, Vector3 to, float time)
    {
        if (runner == null) {
            GameObject obj = new GameObject("LeanTween");
            Object.DontDestroyOnLoad(obj);
            runner = obj.AddComponent<LeanTweenRunner>();
        }
        runner.StartCoroutine(Scale(gameObject.transform, to, time));
    }

    private static IEnumerator Scale(Transform target, Vector3 to, float time)
    {
        Vector3 from = target.localScale;
        float elapsed = 0;
        while (elapsed < time) {
            target.localScale = Vector3.Lerp(from, to, elapsed / time);
            yield return null;
            if (target == null) {
                yield break;
            }
            elapsed += Time.deltaTime;
        }
        target.localScale = to;
    }
}

public class LeanTweenRunner : MonoBehaviour
{
}
