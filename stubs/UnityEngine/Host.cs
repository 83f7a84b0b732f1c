// Stands in for the Unity engine's host side: the player loop driver, input feed and hierarchy dump used by player/ and tests/.
using System;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        public static event Action<string> Log;
        public static bool Echo;
        public static bool Quit;

        internal static void Emit(string line)
        {
            Log?.Invoke(line);
            if (Echo) Console.WriteLine(line);
        }

        public static void Start(string assetsRoot, string persistentDataPath)
        {
            Engine.Reset();
            Resources.Reset();
            EventSystem.Reset();
            Time.Reset();
            Input.Reset();
            // Seeded differently at each launch, as Unity does; a test that needs a fixed draw seeds it itself.
            Random.InitState(Environment.TickCount);
            Debug.logger.logEnabled = true;
            Quit = false;
            Application.assets = assetsRoot;
            Application.persistentDataPath = persistentDataPath;
            System.IO.Directory.CreateDirectory(persistentDataPath);
            PlayerPrefs.Load();
        }

        public static void LoadScene(string name) => SceneManager.LoadScene(name);
        public static void Step() => Engine.Frame();
        public static void Step(int frames) { for (int i = 0; i < frames; i++) Engine.Frame(); }
        public static void Wait(float seconds) => Step(Math.Max(1, (int)Math.Ceiling(seconds / Engine.Step - 1e-3)));

        public static void TouchDown(float x, float y) => Input.Queue(0, x, y);
        public static void TouchMove(float x, float y) => Input.Queue(1, x, y);
        public static void TouchUp() => Input.Queue(2, 0, 0);
        public static void KeyDown(KeyCode k) => Input.Key(k);

        public static void Pause(bool paused)
        {
            var all = Engine.behaviours.Where(b => !b.destroyed).ToArray();
            foreach (var b in all) Engine.Send(b, paused ? "OnApplicationPause" : "OnApplicationFocus", true);
            foreach (var b in all) if (!b.destroyed) Engine.Send(b, paused ? "OnApplicationFocus" : "OnApplicationPause", false);
        }

        public static bool Click(string path) => Tap<Button>(path, "click", b => b.Press());
        public static bool Toggle(string path) => Tap<UI.Toggle>(path, "toggle", t => t.Press());

        static bool Tap<T>(string path, string what, Action<T> press) where T : Selectable
        {
            GameObject go = Find(path);
            string why = go == null ? "not found" : !go.activeInHierarchy ? "not active" : null;
            T s = go != null ? go.GetComponent<T>() : null;
            if (why == null && s == null) why = "no " + typeof(T).Name;
            if (why == null && !s.IsInteractable()) why = "not interactable";
            if (why != null)
            {
                Emit($"[host] {what} {path}: {why}");
                return false;
            }
            Engine.tapFrame = Engine.frame + 1;
            Engine.inTap = true;
            try { press(s); }
            catch (Exception e) { Debug.LogException(e); }
            finally { Engine.inTap = false; }
            return true;
        }

        // A '/'-path from a root, or an object name in the live scene (an active one first).
        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (path.Contains('/'))
            {
                string[] parts = path.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var r in Engine.roots.ToArray())
                    if (r.name == parts[0])
                    {
                        var t = parts.Length > 1 ? r.transform.Find(parts[1]) : r.transform;
                        if (t != null) return t.gameObject;
                    }
                return null;
            }
            var all = Engine.AllLive().Where(g => g.name == path).ToList();
            return all.FirstOrDefault(g => g.activeInHierarchy) ?? all.FirstOrDefault();
        }

        public static string Dump(string path = null)
        {
            var sb = new StringBuilder();
            if (path == null) foreach (var r in Engine.roots.ToArray()) Dump(sb, r, 0);
            else { var go = Find(path); if (go != null) Dump(sb, go, 0); }
            return sb.ToString();
        }

        static void Dump(StringBuilder sb, GameObject go, int depth)
        {
            if (!go.activeInHierarchy || (go.hideFlags & HideFlags.HideInHierarchy) != 0) return;
            sb.Append(' ', depth * 2).Append(go.name);
            var text = go.GetComponent<Text>();
            if (text != null) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            var tog = go.GetComponent<UI.Toggle>();
            if (tog != null) sb.Append(tog.isOn ? " (on)" : " (off)");
            var sel = go.GetComponent<Selectable>();
            if (sel != null && !sel.IsInteractable()) sb.Append(" (interactable=false)");
            sb.Append('\n');
            foreach (var c in go.transform.children.ToArray()) Dump(sb, c.gameObject, depth + 1);
        }
    }
}
