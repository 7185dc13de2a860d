// Stand-in for Unity's platform services: simulated Time, PlayerPrefs kept as JSON in a data
// folder, Debug printing one line each, Application, SystemInfo, Screen, GUI and the attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's platform classes with a simulated frame clock, in-memory prefs saved as
    /// JSON under a data folder, console logging, and fixed device and screen values.
    /// </summary>
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Unlike Unity, the unscaled values and realtimeSinceStartup follow the scaled simulated
        /// clock, and fixedDeltaTime echoes deltaTime while ignoring assignments.
        /// </summary>
        public static float unscaledDeltaTime { get { return deltaTime; } }
        public static float unscaledTime { get { return time; } }
        public static float timeSinceLevelLoad { get { return time; } }
        public static float fixedDeltaTime { get { return deltaTime; } set { } }
        public static float timeScale = 1f;
        public static float realtimeSinceStartup { get { return time; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { time = 0f; deltaTime = 0f; frameCount = 0; timeScale = 1f; }
    }

    public static class PlayerPrefs
    {
        static string folder = Path.Combine(Path.GetTempPath(), "wordgame-data");
        static Dictionary<string, object> values;

        /// <summary>The folder the prefs file lives in (the host's --data).</summary>
        public static string DataFolder
        {
            get { return folder; }
            set { folder = value; values = null; }
        }
        static string FilePath { get { return Path.Combine(folder, "playerprefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                    foreach (var p in doc.RootElement.EnumerateObject())
                    {
                        var v = p.Value.GetProperty("v");
                        switch (p.Value.GetProperty("t").GetString())
                        {
                            case "i": values[p.Name] = v.GetInt32(); break;
                            case "f": values[p.Name] = v.GetSingle(); break;
                            default: values[p.Name] = v.GetString(); break;
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        /// <summary>A null default comes back as "", as the engine's native side returns it.</summary>
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue ?? ""; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            Directory.CreateDirectory(folder);
            var doc = new Dictionary<string, Dictionary<string, object>>();
            foreach (var p in Values)
                doc[p.Key] = new Dictionary<string, object> { { "t", p.Value is int ? "i" : p.Value is float ? "f" : "s" }, { "v", p.Value } };
            File.WriteAllText(FilePath, JsonSerializer.Serialize(doc));
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Every line logged, with its type, for whoever listens (the host, tests).</summary>
        public static event Action<LogType, string> Logged;
        /// <summary>
        /// Always true here, while Unity gives false in release players.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture);
            string prefix = type == LogType.Log ? "" : type.ToString().ToUpperInvariant() + ": ";
            Console.WriteLine(prefix + text);
            Logged?.Invoke(type, text);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        /// <summary>
        /// Draws nothing in this stub.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public static class Application
    {
        public static string version = "1.0";
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        /// <summary>
        /// Starts at 30 here, while Unity's default is -1.
        /// </summary>
        public static int targetFrameRate = 30;
        public static string persistentDataPath { get { return PlayerPrefs.DataFolder; } }
        public static string identifier = "com.example.wordgame";
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        /// <summary>
        /// OpenURL and Quit only print a line: no browser opens and the process keeps running.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        public static void Quit() { Console.WriteLine("Application.Quit"); }
    }

    public enum SystemLanguage { English, German, Dutch, French, Spanish, Swedish, Unknown }

    public static class SystemInfo
    {
        /// <summary>A stable id of this machine, as a device id is.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                // Hashes the machine and user names rather than reading a hardware id, and
                // systemMemorySize below is a fixed 4096 rather than the real amount.
                uint h = 2166136261;
                foreach (char c in Environment.MachineName + Environment.UserName) h = (h ^ c) * 16777619;
                return h.ToString("x8");
            }
        }
        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int systemMemorySize { get { return 4096; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Plain settable fields with fixed values, where Unity's Screen reports the real display.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
        public static float dpi = 320f;
    }

    public static class GUI
    {
        static readonly List<string> shown = new List<string>();
        static readonly List<string> lastFrame = new List<string>();
        /// <summary>What OnGUI drew in the last frame.</summary>
        public static IList<string> Shown { get { return lastFrame; } }
        internal static void BeginFrame() { lastFrame.Clear(); lastFrame.AddRange(shown); shown.Clear(); }
        public static string TextArea(Rect position, string text) { shown.Add(text); return text; }
        public static void Label(Rect position, string text) { shown.Add(text); }
        /// <summary>
        /// Records the label and always returns false, so no button is ever clicked, unlike Unity's
        /// GUI.Button.
        /// </summary>
        public static bool Button(Rect position, string text) { shown.Add("[" + text + "]"); return false; }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8f; } public SpaceAttribute(float height) { this.height = height; } }
    public class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    /// <summary>
    /// These constructors drop their line counts, which Unity keeps on the attribute.
    /// </summary>
    public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
