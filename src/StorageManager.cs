/*
 * Thin static wrapper over Unity's PlayerPrefs. The getters return the given default when a key is
 * missing, and Save writes pending changes to disk.
 */
using UnityEngine;

public static class StorageManager
{
    public static void SetString(string key, string data) => PlayerPrefs.SetString(key, data);
    public static void SetInt(string key, int data) => PlayerPrefs.SetInt(key, data);

    public static string GetString(string key, string defaultValue = "") => PlayerPrefs.GetString(key, defaultValue);
    public static int GetInt(string key, int defaultValue = 0) => PlayerPrefs.GetInt(key, defaultValue);

    public static void Save() => PlayerPrefs.Save();
}
