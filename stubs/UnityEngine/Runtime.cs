// Stand-in for Unity's runtime services that src/ calls: Time, Input, Screen, Application,
// PlayerPrefs, Resources, TextAsset, Random, Debug, GUI, attributes and UnityEvent. Not Unity: a
// plain stand-in, written from the calls in src/ and the host's needs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        static float scale = 1f;

        public static float time { get { return (float)now; } }
        public static float deltaTime { get; private set; }
        public static float timeScale { get { return scale; } set { scale = value; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float frame)
        {
            frameCount++;
            deltaTime = frame * scale;
            now += deltaTime;
        }

        internal static void Reset() { now = 0; scale = 1f; deltaTime = 0; frameCount = 0; }
    }

    public enum KeyCode { None, Space, A, B, L, Q }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        public static bool GetKey(KeyCode key) { return pressed.Contains(key); }
        /// <summary>
        /// Same as GetKey here, since a pressed key lasts one frame; Unity tells a key held down
        /// apart from one just pressed.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }

        /// <summary>The host presses a key for the next frame.</summary>
        public static void Press(KeyCode key) { pressed.Add(key); }

        internal static void EndFrame() { pressed.Clear(); }
        internal static void Reset() { pressed.Clear(); mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed values, unlike Unity, which reports the real window size.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class Application
    {
        public static int targetFrameRate;

        /// <summary>At the end of the frame every object not kept is destroyed and the scene built again.</summary>
        public static void LoadLevel(string name) { Engine.RequestLoad(name); }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        static string file;

        /// <summary>The saved-game file that the host names; null keeps the values in memory only.</summary>
        public static string FilePath
        {
            get { return file; }
            set
            {
                file = value;
                ints.Clear();
                if (file == null || !File.Exists(file)) return;
                foreach (string line in File.ReadAllLines(file))
                {
                    int eq = line.LastIndexOf('=');
                    if (eq > 0 && int.TryParse(line.Substring(eq + 1), out int v)) ints[line.Substring(0, eq)] = v;
                }
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return ints.TryGetValue(key, out int v) ? v : defaultValue; }
        /// <summary>
        /// Writes the file on every set, while Unity writes on Save or at quit.
        /// </summary>
        public static void SetInt(string key, int value) { ints[key] = value; Save(); }
        public static void DeleteAll() { ints.Clear(); Save(); }

        public static void Save()
        {
            if (file != null) File.WriteAllLines(file, ints.Select(p => p.Key + "=" + p.Value));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        /// <summary>Loads Resources/&lt;path&gt;.* shipped beside the program as a TextAsset.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string found = Directory.Exists(dir)
                ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return found == null ? null : new TextAsset(File.ReadAllText(found)) { name = Path.GetFileName(path) };
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) { random = new System.Random(seed); }
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
    }

    public static class Debug
    {
        /// <summary>Where Debug.Log writes; null keeps quiet.</summary>
        public static TextWriter Output;
        public static void Log(object message) { Output?.WriteLine(message); }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState { public Color textColor; }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>What the last frame's OnGUI drew, kept so the host can print it.</summary>
        public static readonly List<string> drawn = new List<string>();
        /// <summary>
        /// Only the text is recorded; position and style are ignored and nothing is drawn, unlike
        /// Unity.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { drawn.Add(text); }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public enum NetworkConnectionError { NoError, ConnectionFailed }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction call in listeners.ToList()) call(); }
    }
}
