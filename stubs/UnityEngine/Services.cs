/*
 * Stand-in for the Unity engine: the platform services the game reads (input, screen, application, system info,
 * player prefs kept in a file, shipped resources, the debug log). Fed and set by the host (Host.cs).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static Touch[] current = new Touch[0];
        static readonly List<Touch> next = new List<Touch>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), nextKeys = new HashSet<KeyCode>();

        public static Touch[] touches { get { return (Touch[])current.Clone(); } }

        public static int touchCount { get { return current.Length; } }

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Only button 0 gives true here, in any frame where a touch began; Unity reads the real
        /// mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && Array.Exists(current, t => t.phase == TouchPhase.Began); }

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

        internal static void Queue(Touch touch) { next.Add(touch); }

        internal static void QueueKey(KeyCode key) { nextKeys.Add(key); }

        internal static void BeginFrame()
        {
            current = next.ToArray();
            next.Clear();
            keys.UnionWith(nextKeys);
            nextKeys.Clear();
            if (current.Length > 0)
                mousePosition = current[0].position;
        }

        internal static void EndFrame()
        {
            current = new Touch[0];
            keys.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            next.Clear();
            nextKeys.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These start at 1280 by 720 rather than the real window size that Unity reports.
        /// </summary>
        public static int width { get; internal set; } = 1280;

        public static int height { get; internal set; } = 720;
    }

    public enum SystemLanguage { English, Russian }

    public static class Application
    {
        /// <summary>
        /// Gives the build's base directory, where Unity gives its own data folder.
        /// </summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        public static string persistentDataPath { get; internal set; } = string.Empty;

        public static SystemLanguage systemLanguage { get; internal set; }

        public static void Quit() { Host.Quit(); }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        /// <summary>
        /// Returns the operating system description, where Unity returns the device model.
        /// </summary>
        public static string deviceModel { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }

        public static string deviceName { get { return Environment.MachineName; } }

        /// <summary>
        /// Always Desktop in this stub, where Unity reports the actual kind of device.
        /// </summary>
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
    }

    // Kept in persistentDataPath/PlayerPrefs.txt: one "type<TAB>key<TAB>value" line per key.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c);
                }
                else
                    sb.Append(s[i]);
            }
            return sb.ToString();
        }

        internal static void Load()
        {
            values.Clear();
            if (!File.Exists(FilePath))
                return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                    continue;
                string key = Unescape(parts[1]), value = Unescape(parts[2]);
                if (parts[0] == "i")
                    values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                else if (parts[0] == "f")
                    values[key] = float.Parse(value, CultureInfo.InvariantCulture);
                else
                    values[key] = value;
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        static T Get<T>(string key, T defaultValue) { return values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }

        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }

        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }

        public static void SetInt(string key, int value) { values[key] = value; }

        public static void SetFloat(string key, float value) { values[key] = value; }

        public static void SetString(string key, string value) { values[key] = value; }

        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static void DeleteKey(string key) { values.Remove(key); }

        public static void DeleteAll() { values.Clear(); }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    // The shipped data files (Resources/ beside the build). Art is missing: clips load as blank placeholders.
    public static class Resources
    {
        /// <summary>
        /// An AudioClip request always gets a silent one-second clip, even when no file exists, and
        /// any type other than TextAsset gets null; Unity loads the real asset and returns null
        /// only when none is found.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string name = Path.GetFileName(path);
            if (typeof(T) == typeof(AudioClip))
                return AudioClip.Create(name, 44100, 1, 44100, false) as T;
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (typeof(T) != typeof(TextAsset) || !Directory.Exists(dir))
                return null;
            foreach (string file in Directory.GetFiles(dir, name + ".*"))
                return new TextAsset(File.ReadAllText(file)) { name = name } as T;
            return null;
        }
    }

    public static class Debug
    {
        static string Text(object message) { return message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture); }

        public static void Log(object message) { Host.Write(Text(message)); }

        public static void LogWarning(object message) { Host.Write("Warning: " + Text(message)); }

        public static void LogError(object message) { Host.Write("Error: " + Text(message)); }
    }
}
