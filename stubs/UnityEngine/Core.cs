// Stands in for the Unity engine's Time, Application, PlayerPrefs, JsonUtility, Debug, Screen and Input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; private set; } = Engine.Step;
        public static float unscaledDeltaTime { get; private set; } = Engine.Step;
        public static float time { get; private set; }
        /// <summary>
        /// In this stub realtimeSinceStartup and time advance by the fixed Engine.Step on each
        /// Advance call, unlike Unity, where realtimeSinceStartup follows the wall clock and
        /// deltaTime varies from frame to frame.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        internal static void Advance()
        {
            unscaledDeltaTime = Engine.Step;
            deltaTime = Engine.Step * timeScale;
            time += deltaTime;
            realtimeSinceStartup += Engine.Step;
        }
        internal static void Reset()
        {
            timeScale = 1;
            deltaTime = unscaledDeltaTime = Engine.Step;
            time = realtimeSinceStartup = 0;
        }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        internal static string assets = "Assets";
        /// <summary>
        /// Always Android in this stub, unlike Unity, which reports the platform it runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string persistentDataPath { get; internal set; } = "";
        public static string dataPath => assets;
        public static string streamingAssetsPath => Path.Combine(assets, "StreamingAssets");
        public static int targetFrameRate = -1;
        public static void Quit() { Host.Quit = true; Host.Emit("[app] Quit"); }
    }

    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> ints { get; set; } = new(); public Dictionary<string, float> floats { get; set; } = new(); public Dictionary<string, string> strings { get; set; } = new(); }
        static Store s = new Store();
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        internal static void Load()
        {
            s = new Store();
            try { if (System.IO.File.Exists(File)) s = JsonSerializer.Deserialize<Store>(System.IO.File.ReadAllText(File)) ?? new Store(); }
            catch (Exception e) { Debug.LogError("PlayerPrefs: " + e.Message); }
        }
        public static void Save()
        {
            try
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                System.IO.File.WriteAllText(File, JsonSerializer.Serialize(s));
            }
            catch (Exception e) { Debug.LogError("PlayerPrefs: " + e.Message); }
        }
        static void Clear(string key) { s.ints.Remove(key); s.floats.Remove(key); s.strings.Remove(key); }
        /// <summary>
        /// Each set writes the whole store to disk through Save at once, unlike Unity, which keeps
        /// changes in memory until Save is called or the app quits.
        /// </summary>
        public static void SetInt(string key, int v) { Clear(key); s.ints[key] = v; Save(); }
        public static void SetString(string key, string v) { Clear(key); s.strings[key] = v ?? ""; Save(); }
        public static int GetInt(string key, int def = 0) => s.ints.TryGetValue(key, out var v) ? v : def;
        public static string GetString(string key, string def = "") => s.strings.TryGetValue(key, out var v) ? v : def;
    }

    public static class JsonUtility
    {
        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(c => c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Cloner.Serializable(f.FieldType));
        }

        static readonly JsonSerializerOptions Relaxed = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj);
            return sb.ToString();
        }

        static void WriteObject(StringBuilder sb, object obj)
        {
            sb.Append('{');
            bool first = true;
            foreach (var f in Fields(obj.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                sb.Append('"').Append(f.Name).Append("\":");
                WriteValue(sb, f.GetValue(obj), f.FieldType);
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type t)
        {
            if (t == typeof(string)) { sb.Append(JsonSerializer.Serialize((string)v ?? "", Relaxed)); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t == typeof(float) || t == typeof(double))
            {
                string s = t == typeof(float) ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : ((double)v).ToString("R", CultureInfo.InvariantCulture);
                sb.Append(s.Contains('.') || s.Contains('E') ? s : s + ".0");
                return;
            }
            if (t.IsPrimitive) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            Type e = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (e != null)
            {
                sb.Append('[');
                int i = 0;
                if (v != null) foreach (var x in (IEnumerable)v) { if (i++ > 0) sb.Append(','); WriteValue(sb, x, e); }
                sb.Append(']');
                return;
            }
            WriteObject(sb, v ?? Activator.CreateInstance(t));
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type t)
        {
            if (string.IsNullOrEmpty(json)) return t.IsValueType ? Activator.CreateInstance(t) : null;
            object o = Activator.CreateInstance(t, true);
            using (var doc = JsonDocument.Parse(json)) Fill(o, doc.RootElement);
            return o;
        }

        static void Fill(object o, JsonElement el)
        {
            foreach (var f in Fields(o.GetType()))
                if (el.TryGetProperty(f.Name, out var v)) f.SetValue(o, Read(v, f.FieldType, f.GetValue(o)));
        }

        static object Read(JsonElement v, Type t, object old)
        {
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ToString();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0;
            if (t.IsPrimitive) return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = v.ValueKind == JsonValueKind.Array ? v.EnumerateArray().Select(x => Read(x, e, null)).ToList() : new List<object>();
                if (t.IsArray) { var a = Array.CreateInstance(e, items.Count); for (int i = 0; i < a.Length; i++) a.SetValue(items[i], i); return a; }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in items) l.Add(x);
                return l;
            }
            object n = old ?? Activator.CreateInstance(t, true);
            if (v.ValueKind == JsonValueKind.Object) Fill(n, v);
            return n;
        }
    }

    public interface ILogger { bool logEnabled { get; set; } }
    public class Logger : ILogger { public bool logEnabled { get; set; } = true; }

    public static class Debug
    {
        public static ILogger logger { get; } = new Logger();
        /// <summary>
        /// Messages go to Host.Emit with a text prefix for the level, where Unity sends them to its
        /// console by log type.
        /// </summary>
        static void Out(string s) { if (logger.logEnabled) Host.Emit(s); }
        public static void Log(object msg) => Out(Str(msg));
        public static void LogWarning(object msg) => Out("[warning] " + Str(msg));
        public static void LogError(object msg) => Out("[error] " + Str(msg));
        public static void LogException(Exception e) => Out("[exception] " + e);
        static string Str(object o) => o == null ? "Null" : o.ToString();
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub, unlike Unity, which reports the real screen or
        /// window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum KeyCode { Escape = 27, Menu = 319 }
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly Queue<(int kind, Vector2 pos)> events = new Queue<(int, Vector2)>();
        static HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static bool touching;
        static TouchPhase phase;
        static Vector2 pos;
        /// <summary>
        /// Always zero in this stub, unlike Unity, which reads the device's accelerometer.
        /// </summary>
        public static Vector3 acceleration => Vector3.zero;
        public static Vector3 mousePosition => new Vector3(pos.x, pos.y, 0);
        /// <summary>
        /// At most one touch exists in this stub, while Unity reports every finger on the screen.
        /// </summary>
        public static int touchCount => touching ? 1 : 0;
        public static Touch GetTouch(int i)
        {
            if (i != 0 || !touching) throw new ArgumentException("Index out of bounds.");
            return new Touch { fingerId = 0, position = pos, phase = phase };
        }
        /// <summary>
        /// Only button 0 can be down, and it follows the single touch; other buttons always give
        /// false in this stub.
        /// </summary>
        public static bool GetMouseButtonDown(int b) => b == 0 && touching && phase == TouchPhase.Began;
        public static bool GetMouseButton(int b) => b == 0 && touching && phase != TouchPhase.Ended;
        public static bool GetMouseButtonUp(int b) => b == 0 && touching && phase == TouchPhase.Ended;
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);

        internal static void Queue(int kind, float x, float y) => events.Enqueue((kind, new Vector2(x, y)));
        internal static void Key(KeyCode k) => pending.Add(k);
        internal static void Reset() { events.Clear(); pending.Clear(); down.Clear(); touching = false; pos = Vector2.zero; }

        // One queued touch event takes effect per frame.
        internal static void BeginFrame()
        {
            down = pending;
            pending = new HashSet<KeyCode>();
            if (touching && phase == TouchPhase.Ended) touching = false;
            else if (touching) phase = TouchPhase.Stationary;
            if (events.Count == 0) return;
            var (kind, p) = events.Dequeue();
            if (kind == 0) { touching = true; phase = TouchPhase.Began; pos = p; }
            else if (kind == 1)
            {
                if (touching && p != pos) phase = TouchPhase.Moved;
                pos = p;
            }
            else if (touching) phase = TouchPhase.Ended;
        }
    }
}
