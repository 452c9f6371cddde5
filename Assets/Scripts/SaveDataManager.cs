/*
 * Typed getters and setters over PlayerPrefs keyed by string, where each getter returns its
 * defaultValue when the key is absent. Bools share the int storage, so a bool and an int under one
 * key overwrite each other.
 */
using UnityEngine;

/// <summary>
/// The game's save data over PlayerPrefs. Values are stored as they are; bools as 0 or 1.
/// Nothing reaches the disk until SaveAllData.
/// </summary>
public static class SaveDataManager
{
    public static int GetObscuredInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetObscuredInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static float GetObscuredFloat(string key, float defaultValue = 0)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public static void SetObscuredFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public static bool GetObscuredBool(string key, bool defaultValue = false)
    {
        // Only a stored 1 reads as true, so a 2 or -1 written through SetObscuredInt reads as
        // false. A missing key turns defaultValue into 1 or 0, which compares back to the same
        // bool.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    public static void SetObscuredBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static string GetObscuredString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetObscuredString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static void DeleteSave(string key)
    {
        // After deletion every getter returns its defaultValue for this key again.
        PlayerPrefs.DeleteKey(key);
    }

    public static void SaveAllData()
    {
        PlayerPrefs.Save();
    }
}
