// Stand-in for the Unity engine (UnityEngine): Time, Debug, PlayerPrefs, Resources, Input, Screen and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(message); }

        private static void Write(object message)
        {
            Console.Out.WriteLine(message == null ? "Null" : message.ToString());
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    public static class PlayerPrefs
    {
        private const string IntKind = "int";
        private const string FloatKind = "float";
        private const string StringKind = "string";

        // key -> (kind, value); a key holds one value of one kind.
        private static Dictionary<string, KeyValuePair<string, object>> values;

        /// <summary>
        /// Values live in a tab-separated UTF-8 text file, named by the PLAYERPREFS environment
        /// variable or else PlayerPrefs.txt relative to the working directory, where Unity uses
        /// each platform's own store, such as the registry on Windows.
        /// </summary>
        private static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLAYERPREFS");
                return string.IsNullOrEmpty(path) ? "PlayerPrefs.txt" : path;
            }
        }

        private static Dictionary<string, KeyValuePair<string, object>> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, KeyValuePair<string, object>>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                        {
                            Parse(line);
                        }
                    }
                }
                return values;
            }
        }

        private static void Parse(string line)
        {
            string[] parts = line.Split('\t');
            if (parts.Length != 3)
            {
                return;
            }
            string key = Unescape(parts[1]);
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (parts[0] == IntKind)
            {
                values[key] = new KeyValuePair<string, object>(IntKind, int.Parse(parts[2], inv));
            }
            else if (parts[0] == FloatKind)
            {
                values[key] = new KeyValuePair<string, object>(FloatKind, float.Parse(parts[2], inv));
            }
            else if (parts[0] == StringKind)
            {
                values[key] = new KeyValuePair<string, object>(StringKind, Unescape(parts[2]));
            }
        }

        private static object Get(string key, string kind)
        {
            KeyValuePair<string, object> entry;
            if (Values.TryGetValue(key, out entry) && entry.Key == kind)
            {
                return entry.Value;
            }
            return null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v = Get(key, IntKind);
            return v == null ? defaultValue : (int)v;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v = Get(key, FloatKind);
            return v == null ? defaultValue : (float)v;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v = Get(key, StringKind);
            return v == null ? defaultValue : (string)v;
        }

        public static void SetInt(string key, int value) { Values[key] = new KeyValuePair<string, object>(IntKind, value); }
        public static void SetFloat(string key, float value) { Values[key] = new KeyValuePair<string, object>(FloatKind, value); }
        public static void SetString(string key, string value) { Values[key] = new KeyValuePair<string, object>(StringKind, value ?? ""); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        /// <summary>
        /// Nothing reaches the file until this runs; Unity also writes the values out when the
        /// application quits, which this stub does not do by itself.
        /// </summary>
        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            CultureInfo inv = CultureInfo.InvariantCulture;
            foreach (KeyValuePair<string, KeyValuePair<string, object>> pair in Values)
            {
                string kind = pair.Value.Key;
                string text;
                if (kind == FloatKind)
                {
                    text = ((float)pair.Value.Value).ToString("R", inv);
                }
                else if (kind == IntKind)
                {
                    text = ((int)pair.Value.Value).ToString(inv);
                }
                else
                {
                    text = Escape((string)pair.Value.Value);
                }
                sb.Append(kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(text).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    i++;
                    char n = s[i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            return assets.TryGetValue(path, out asset) && !Object.IsNull(asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        // Stand-in only: makes asset loadable; a GameObject becomes a prefab outside the scene.
        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject go)
            {
                MarkAsset(go.transform);
                Scene.dirty = true;
                Scene.version++;
                Scene.Compact();
            }
        }

        private static void MarkAsset(Transform t)
        {
            t.gameObject.isAsset = true;
            foreach (Transform child in t.children)
            {
                MarkAsset(child);
            }
        }
    }

    public static class Input
    {
        private static readonly bool[] buttons = new bool[3];

        public static Vector3 acceleration { get; set; }
        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button)
        {
            return button >= 0 && button < buttons.Length && buttons[button];
        }

        // Stand-in only: holds or releases a mouse button.
        public static void SetMouseButton(int button, bool held)
        {
            buttons[button] = held;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here with a fixed 1080 by 1920 default, while Unity's Screen.width and
        /// Screen.height are read-only and report the real display.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }
}
