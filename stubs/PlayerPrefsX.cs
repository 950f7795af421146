// Stand-in for PlayerPrefsX (the PlayerPrefs array helper): float and int lists kept in one PlayerPrefs string each.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX
{
    private const char Separator = '|';

    public static List<float> GetFloatArray(string key, List<float> defaultValue)
    {
        return Get(key, defaultValue, s => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture));
    }

    public static void SetFloatArray(string key, List<float> value)
    {
        Set(key, value, v => v.ToString("R", CultureInfo.InvariantCulture));
    }

    public static List<int> GetIntArray(string key, List<int> defaultValue)
    {
        return Get(key, defaultValue, s => int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture));
    }

    public static void SetIntArray(string key, List<int> value)
    {
        Set(key, value, v => v.ToString(CultureInfo.InvariantCulture));
    }

    private static List<T> Get<T>(string key, List<T> defaultValue, Func<string, T> parse)
    {
        string stored = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key, null) : null;
        if (stored == null)
        {
            return defaultValue == null ? new List<T>() : new List<T>(defaultValue);
        }
        List<T> result = new List<T>();
        if (stored.Length == 0)
        {
            return result;
        }
        foreach (string item in stored.Split(Separator))
        {
            result.Add(parse(item));
        }
        return result;
    }

    private static void Set<T>(string key, List<T> value, Func<T, string> format)
    {
        List<string> items = new List<string>();
        if (value != null)
        {
            foreach (T v in value)
            {
                items.Add(format(v));
            }
        }
        PlayerPrefs.SetString(key, string.Join(Separator, items));
    }
}
