using System;
using UnityEngine;

/// <summary>
/// Reads a top-level JSON array through JsonUtility, which only reads objects.
/// </summary>
public class JsonHelper<T>
{
    public static T[] getJsonArray(string json)
    {
        Wrapper wrapper = JsonUtility.FromJson<Wrapper>("{\"array\":" + json + "}");
        return wrapper.array;
    }

    [Serializable]
    private class Wrapper
    {
        public T[] array;
    }
}
