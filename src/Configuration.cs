/*
 * Stores string settings in PlayerPrefs under names prefixed with key, so "Sound" is stored under
 * key + "Sound". SetValue saves at once.
 */
using UnityEngine;

public class Configuration : MonoBehaviour {

    public const string key = "R+Scratch";

    public static void SetValue(string keyStr, string valueStr)
    {
        PlayerPrefs.SetString(key+keyStr, valueStr);
        PlayerPrefs.Save();
    }
    public static string GetValue(string keyStr)
    {
        return PlayerPrefs.GetString(key + keyStr, string.Empty);
    }

    public static bool GetBool(string keyStr)
    {
        string str = GetValue(keyStr);
        // A missing or empty value reads as true. Otherwise bool.Parse accepts "True" or "false"
        // in any case and throws FormatException for other text.
        if (string.IsNullOrEmpty(str))
        {
            return true;
        }
        else
        {
            return bool.Parse(GetValue(keyStr));
        }
    }

    public static bool HasKey(string keyStr)
    {
        return PlayerPrefs.HasKey(key + keyStr);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
