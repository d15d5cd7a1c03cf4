/*
 * Unity's JsonUtility cannot parse a bare top-level JSON array. JsonWrapper therefore holds the
 * items in one serialized list field, and JsonHelper parses text into that wrapper to return lists
 * or arrays. Input must be an object whose array sits under the key "m_Data". The other helpers
 * load text assets from Resources, serialize with pretty printing, and write JSON to a file or to
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;



[System.Serializable]
public class JsonWrapper<T>
{
    public JsonWrapper()
    {
    }

    /// <summary>
    /// The field name is the JSON key, so renaming it breaks parsing of existing data.
    /// </summary>
    [SerializeField]
    private List<T> m_Data = new List<T>();

    public List<T> Data
    {
        get { return this.m_Data; }
    }

    public void Add(T item)
    {
        this.m_Data.Add(item);
    }

    public T[] ToArray()
    {
        return this.m_Data.ToArray();
    }
}

public class JsonHelper
{
    public JsonHelper() { }

    public static List<T> ToList<T>(string json)
    {
        JsonWrapper<T> wrapper = JsonUtility.FromJson<JsonWrapper<T>>(json);
        return wrapper.Data;
    }


    public static T[] ToArray<T>(string json)
    {
        JsonWrapper<T> wrapper = JsonUtility.FromJson<JsonWrapper<T>>(json);
        return wrapper.Data.ToArray();
    }

    public static JsonWrapper<T> Wrapper<T>(string json)
    {
        return JsonUtility.FromJson<JsonWrapper<T>>(json);
    }

    /// <summary>
    /// The path is relative to a Resources folder and has no extension. Null is returned when no
    /// asset is found, so callers must check for it.
    /// </summary>
    public static List<T> Load<T>(string pathJsonFile)
    {
        TextAsset json = Resources.Load<TextAsset>(pathJsonFile);
        if (json != null)
        {
            return ToList<T>(json.text);
        }

        return null;
    }

    public static T FromJson<T>(string json)
    {
        return JsonUtility.FromJson<T>(json);
    }

    public static string ToJson(object obj)
    {
        // Passing true produces indented, multi-line output.
        return JsonUtility.ToJson(obj, true);
    }

    public static void SaveToFile(string json, string pathSave)
    {
        System.IO.File.WriteAllText(pathSave, json);
    }

    public static void SaveToPrefs(string json, string keySave)
    {
        PlayerPrefs.SetString(keySave, json);
    }
}
