/*
 * Thin wrappers over Unity's JsonUtility for reading and writing objects.
 */
using System;
using UnityEngine;

public class JsonHelper
{
    public static T[] getJsonArray<T>(string json)
    {
        // JsonUtility can't parse a top-level array, so the array is wrapped in an object whose
        // "array" key matches Wrapper's field.
        string newJson = "{ \"array\": " + json + "}";
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
        return wrapper.array;
    }

    public static T CreateFromJSON<T>(string jsonString)
    {
        return JsonUtility.FromJson<T>(jsonString);
    }

    [Serializable]
    private class Wrapper<T>
    {
        public T[] array;
    }

    public static string SaveToString<T>(T myObject)
    {
        return JsonUtility.ToJson(myObject);
    }
}
