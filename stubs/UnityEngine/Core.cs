// Stand-in for Unity's static services: Time, Input, Screen, Cursor, Application, Debug,
// PlayerPrefs (kept in PlayerPrefs.json in the working directory), Resources (assets filled from
// Resources/<name>.json), Social, and the script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Vector3 mouse;
        internal static readonly bool[] mouseHeld = new bool[3];
        static readonly bool[] mouseNow = new bool[3];
        static readonly bool[] mouseBefore = new bool[3];
        internal static Touch? touch;
        static Vector2 lastTouchPosition;
        static bool touchSet;

        public static bool simulateMouseWithTouches { get; set; }

        public static Vector3 mousePosition { get { return mouse; } }

        public static bool GetMouseButton(int button) { return mouseNow[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseNow[button] && !mouseBefore[button]; }
        public static bool GetMouseButtonUp(int button) { return !mouseNow[button] && mouseBefore[button]; }

        public static int touchCount { get { return touch.HasValue ? 1 : 0; } }

        /// <summary>
        /// The index is ignored: touchCount is at most 1, and every index returns that one touch,
        /// whereas Unity returns the touch at the given index. With no touch present, reading Value
        /// on the empty nullable throws InvalidOperationException.
        /// </summary>
        public static Touch GetTouch(int index) { return touch.Value; }

        internal static void SetTouch(Vector2 position, TouchPhase phase)
        {
            if (phase == TouchPhase.Began || !touch.HasValue) lastTouchPosition = position;
            touch = new Touch { position = position, phase = phase, deltaPosition = touch.HasValue ? touch.Value.deltaPosition : Vector2.zero };
            touchSet = true;
        }

        /// <summary>Mouse edges for this frame; a touch that began turns stationary after its frame,
        /// one that ended is gone, and the delta is the move since the last frame.</summary>
        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                mouseBefore[i] = mouseNow[i];
                mouseNow[i] = mouseHeld[i];
            }
            if (!touch.HasValue) return;
            Touch t = touch.Value;
            if (!touchSet)
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    touch = null;
                    return;
                }
                if (t.phase == TouchPhase.Began) t.phase = TouchPhase.Stationary;
            }
            t.deltaPosition = t.position - lastTouchPosition;
            lastTouchPosition = t.position;
            touch = t;
            touchSet = false;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080, whereas Unity reports the actual screen or window
        /// resolution.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage
    {
        Chinese, Czech, Dutch, English, French, German, Hungarian, Indonesian, Italian, Japanese, Korean,
        Polish, Portuguese, Russian, Spanish, Swedish, Turkish, Ukrainian, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// This is the program's base directory without a trailing slash. In Unity it is the Assets
        /// folder in the editor, or the game's data folder in a player.
        /// </summary>
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        public static NetworkReachability internetReachability { get { return UnityStandIn.InternetReachability; } }

        /// <summary>The process's UI culture, as Unity reads the operating system's language.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                switch (c.TwoLetterISOLanguageName)
                {
                    case "cs": return SystemLanguage.Czech;
                    case "nl": return SystemLanguage.Dutch;
                    case "en": return SystemLanguage.English;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "hu": return SystemLanguage.Hungarian;
                    case "id": return SystemLanguage.Indonesian;
                    case "it": return SystemLanguage.Italian;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    case "pl": return SystemLanguage.Polish;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    case "es": return SystemLanguage.Spanish;
                    case "sv": return SystemLanguage.Swedish;
                    case "tr": return SystemLanguage.Turkish;
                    case "uk": return SystemLanguage.Ukrainian;
                    case "zh":
                        return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        /// <summary>
        /// Only the first call has any effect: it saves PlayerPrefs and prints a line, but it does
        /// not end the process, while Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit()
        {
            if (UnityStandIn.QuitRequested) return;
            UnityStandIn.QuitRequested = true;
            PlayerPrefs.Save();
            Console.WriteLine("[quit]");
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("[log] " + message); }
        public static void LogWarning(object message) { Console.WriteLine("[warning] " + message); }
        public static void LogError(object message) { Console.WriteLine("[error] " + message); }
        /// <summary>
        /// Only the exception's type name and message are printed, with no stack trace and no inner
        /// exception. Unity logs the whole exception.
        /// </summary>
        public static void LogException(Exception exception) { Console.WriteLine("[exception] " + exception.GetType().Name + ": " + exception.Message); }
    }

    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;

        static Store Data
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists("PlayerPrefs.json") ? JsonSerializer.Deserialize<Store>(File.ReadAllText("PlayerPrefs.json")) : new Store();
                }
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Data.Ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { return Data.Floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.Strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Data.Ints[key] = value; }
        public static void SetFloat(string key, float value) { Data.Floats[key] = value; }
        public static void SetString(string key, string value) { Data.Strings[key] = value; }

        public static bool HasKey(string key)
        {
            return Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Data.Ints.Remove(key);
            Data.Floats.Remove(key);
            Data.Strings.Remove(key);
        }

        public static void Save() { File.WriteAllText("PlayerPrefs.json", JsonSerializer.Serialize(Data)); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>A ScriptableObject asset filled by JsonUtility from Resources/&lt;path&gt;.json
        /// beside the program; null when there is none.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (loaded.TryGetValue(path, out Object asset)) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            // Only ScriptableObject types load, filled from JSON; any other type, such as a
            // texture or prefab, gives null, although Unity loads every asset type. The cache is
            // keyed by path alone, so a later call for another type gets the first object, which
            // Load<T> turns into null if it is not a T.
            if (!File.Exists(file) || !typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance)) return null;
            ScriptableObject so = ScriptableObject.CreateInstance(systemTypeInstance);
            so.name = path;
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
            loaded[path] = so;
            return so;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }
    }

    public static class Social
    {
        public sealed class LocalUser
        {
            public bool authenticated { get { return false; } }
        }

        public static LocalUser localUser { get; } = new LocalUser();

        public static void ShowLeaderboardUI() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SpaceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    /// <summary>The host calls every method marked with it before the first scene loads.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition)
        {
            if (!condition) Debug.LogError("Assertion failed. Value was False");
        }
    }
}
