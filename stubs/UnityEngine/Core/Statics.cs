// Stand-in of the Unity engine written for this project: Time, Input, Screen, Cursor, Application, PlayerPrefs, Debug, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime => (float)Engine.Dt;
        /// <summary>
        /// This is the frame step and cannot be set, unlike Unity's fixedDeltaTime, a separate
        /// settable physics step.
        /// </summary>
        public static float fixedDeltaTime => (float)Engine.Dt;
        public static int frameCount => Engine.frame;
    }

    public enum KeyCode { Tab = 9, Escape = 27, Space = 32 }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// Always the origin here, whereas Unity reports the pointer's position in screen pixels.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;

        internal static void Press(KeyCode k, bool isDown)
        {
            if (isDown) { held.Add(k); pending.Add(k); }
            else held.Remove(k);
        }
        internal static void BeginFrame() { down.Clear(); down.UnionWith(pending); pending.Clear(); }
        internal static void EndFrame() => down.Clear();
        internal static void Clear() { held.Clear(); pending.Clear(); down.Clear(); }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        static Resolution current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static int width => current.width;
        public static int height => current.height;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution => current;
        /// <summary>
        /// A fixed list of three modes whatever the display, where Unity lists the modes the
        /// monitor supports.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        /// <summary>
        /// The new size takes effect at once here, whereas Unity applies a resolution switch when
        /// the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            current = new Resolution { width = width, height = height, refreshRate = current.refreshRate };
            fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TacticsGame");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        /// <summary>Ignored, as in the editor; the host decides when to stop.</summary>
        public static void Quit() => Debug.Log("Application.Quit called");
    }

    public static class PlayerPrefs
    {
        class Data
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
        }
        static Data data;
        static string file;

        static Data D
        {
            get
            {
                string f = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (data == null || f != file)
                {
                    file = f;
                    data = (File.Exists(f) ? JsonConvert.DeserializeObject<Data>(File.ReadAllText(f)) : null) ?? new Data();
                }
                return data;
            }
        }
        /// <summary>
        /// Every set writes the whole file straight away, while Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        static void Set<T>(Dictionary<string, T> d, string key, T v)
        {
            DeleteKey(key);
            d[key] = v;
            Save();
        }
        static T Get<T>(Dictionary<string, T> d, string key, T def) => d.TryGetValue(key, out var v) ? v : def;

        public static int GetInt(string key, int defaultValue = 0) => Get(D.ints, key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(D.floats, key, defaultValue);
        public static void SetInt(string key, int value) => Set(D.ints, key, value);
        public static void SetFloat(string key, float value) => Set(D.floats, key, value);
        public static bool HasKey(string key) => D.ints.ContainsKey(key) || D.floats.ContainsKey(key);
        public static void DeleteKey(string key) { D.ints.Remove(key); D.floats.Remove(key); }
        public static void Save() => File.WriteAllText(Path.Combine(Application.persistentDataPath, "playerprefs.json"), JsonConvert.SerializeObject(D, Formatting.Indented));
    }

    public static class Debug
    {
        static string S(object m) => m == null ? "Null" : m.ToString();
        public static void Log(object message) => System.Console.Error.WriteLine(S(message));
        /// <summary>
        /// The context is ignored here; in Unity it marks the object the message belongs to.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogError(object message) => System.Console.Error.WriteLine("Error: " + S(message));
    }

    public sealed class SerializeField : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class TextAreaAttribute : Attribute { }
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
    }
}
