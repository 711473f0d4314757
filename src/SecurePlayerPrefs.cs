/*
 * Wraps ZPlayerPrefs as the main store and migrates plain PlayerPrefs values into it on first
 * read. All writes go only to ZPlayerPrefs, so once a key has been migrated, reads never touch
 * PlayerPrefs again.
 */
using UnityEngine;

public static class SecurePlayerPrefs
{

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        if (ZPlayerPrefs.HasKey(key))
        {
            return ZPlayerPrefs.GetFloat(key);
        }
        else
        {
            // On a miss, the PlayerPrefs value or the default is copied into ZPlayerPrefs. For
            // example, GetFloat("vol", 0.8f) with no stored key returns 0.8 and persists 0.8.
            float value = PlayerPrefs.GetFloat(key, defaultValue);
            ZPlayerPrefs.SetFloat(key, value);
            return value;
        }

    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        if (ZPlayerPrefs.HasKey(key))
        {
            return ZPlayerPrefs.GetInt(key);
        }
        else
        {
            // The same migration applies here, so the default is also written on a miss.
            int value = PlayerPrefs.GetInt(key, defaultValue);
            ZPlayerPrefs.SetInt(key, value);
            return value;
        }

    }

    public static string GetString(string key, string defaultValue = "")
    {
        if (ZPlayerPrefs.HasKey(key))
        {
            return ZPlayerPrefs.GetString(key);
        }
        else
        {
            // The same migration applies here, so an empty default string is persisted too.
            string value = PlayerPrefs.GetString(key, defaultValue);
            ZPlayerPrefs.SetString(key, value);
            return value;
        }

    }

    public static void SetFloat(string key, float value)
    {
        ZPlayerPrefs.SetFloat(key, value);
    }

    public static void SetInt(string key, int value)
    {
        ZPlayerPrefs.SetInt(key, value);
    }

    public static void SetString(string key, string value)
    {
        ZPlayerPrefs.SetString(key, value);
    }

    public static bool HasKey(string key)
    {
        // True if the key exists in either store, including PlayerPrefs keys that have not yet
        // been migrated.
        return ZPlayerPrefs.HasKey(key) || PlayerPrefs.HasKey(key);
    }
}
