// Stands in for the Unity engine's Resources, SceneManager and asset import: assets are plain-text layout files.
//
// Layout format (Assets/Resources/<path>.layout), one object per line, 2-space indentation = child:
//   Name : Comp1(Field=value, Field2=value), Comp2 [active=false layer=Target tag=Cover pos=(x,y,z) rot=(x,y,z)]
//   @path/of/prefab [as Name] [: Comp(Field=v)] [flags]   nested prefab copy; listed components it has get the values, others are added
// Values: 3, 1.5, true, EnumName, "text" or bare text, (x,y,z) vectors, [a, b] arrays and lists.
//   Object fields: Name binds to that object of this file (nearest: own subtree, then each ancestor's, then all),
//   taking its component of the field's type; new:name makes a blank one.
//   Unnamed reference fields of game scripts bind by default to the object named like the field.
//   UnityEvent fields (Button onClick): Comp.Method; Comp is looked for on the object and its ancestors first, then
//   anywhere in the file.
//   Field names: a field, else its m_Name backing field, else a property.
// A single root line carrying only a ScriptableObject type is that asset: `level_3 : LevelInfo(levelId=3)`.
// Other files under Resources: .wav AudioClip.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset => loaded;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        internal static void Reset() => cache.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (!cache.TryGetValue(path, out var o)) cache[path] = o = Import(path);
            return o != null && type.IsInstanceOfType(o) ? o : null;
        }
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        /// <summary>
        /// The asset is loaded at once, synchronously, in this stub, unlike Unity, which loads in
        /// the background; isDone only turns true one frame later.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { loaded = Load(path, type), doneFrame = Engine.frame + 1 };
        /// <summary>
        /// Nothing is unloaded in this stub, unlike Unity; the operation just reports done one
        /// frame later.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { doneFrame = Engine.frame + 1 };

        static Object Import(string path)
        {
            string baseName = Path.Combine(Application.dataPath, "Resources", path);
            // Only .layout files and .wav clips are found in this stub, unlike Unity, which also
            // loads textures, materials, meshes and other asset types.
            if (File.Exists(baseName + ".layout")) return Layout.LoadAsset(path, File.ReadAllLines(baseName + ".layout"));
            if (File.Exists(baseName + ".wav")) return new AudioClip { name = Path.GetFileName(path) };
            return null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string name) => Engine.pendingScene = name;

        internal static void Build(string name)
        {
            string file = Path.Combine(Application.dataPath, "Resources", "scenes", name + ".layout");
            if (!File.Exists(file))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            var roots = Layout.Build("scenes/" + name, File.ReadAllLines(file));
            foreach (var r in roots)
            {
                foreach (var t in r.transform.Walk(true)) t.gameObject.live = true;
                Engine.roots.Add(r);
            }
            foreach (var r in roots) if (!r.destroyed && r.activeInHierarchy) Engine.Activate(r);
        }
    }
}

namespace UnityEngine
{
    internal static class Layout
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Assembly Stubs = typeof(Object).Assembly;
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        class Assign { public object target; public string field, value; public GameObject go; }

        internal static Object LoadAsset(string path, string[] lines)
        {
            var parsed = Parse(path, lines);
            if (parsed.Count == 1 && parsed[0].comps.Count == 1 && typeof(ScriptableObject).IsAssignableFrom(FindType(path, parsed[0].comps[0].type)))
            {
                var so = (ScriptableObject)Activator.CreateInstance(FindType(path, parsed[0].comps[0].type), true);
                so.name = parsed[0].name;
                var ctx = new Ctx { path = path };
                foreach (var a in parsed[0].comps[0].args) Set(ctx, so, a.Key, a.Value, null);
                return ScriptableObject.Wake(so);
            }
            var roots = Build(path, lines);
            if (roots.Count > 1) Debug.LogWarning($"layout {path}: {roots.Count} roots, the first one is the asset");
            return roots.FirstOrDefault();
        }

        class Line { public int depth; public string name, prefab, flags; public List<(string type, List<KeyValuePair<string, string>> args)> comps = new List<(string, List<KeyValuePair<string, string>>)>(); }
        class Ctx { public string path; public List<GameObject> roots = new List<GameObject>(); }

        static List<Line> Parse(string path, string[] lines)
        {
            var result = new List<Line>();
            foreach (var raw in lines)
            {
                string s = raw.TrimEnd();
                if (s.Trim().Length == 0) continue;
                var l = new Line { depth = (s.Length - s.TrimStart().Length) / 2 };
                s = s.Trim();
                if (s.EndsWith("]"))
                {
                    int i = Open(s);
                    if (i >= 0) { l.flags = s.Substring(i + 1, s.Length - i - 2); s = s.Substring(0, i).Trim(); }
                }
                int colon = IndexTop(s, ':');
                string head = colon < 0 ? s : s.Substring(0, colon).Trim();
                if (head.StartsWith("@"))
                {
                    string[] p = head.Substring(1).Split(new[] { " as " }, 2, StringSplitOptions.None);
                    l.prefab = p[0].Trim();
                    l.name = p.Length > 1 ? p[1].Trim() : null;
                }
                else l.name = Unquote(head);
                if (colon >= 0)
                    foreach (var c in SplitTop(s.Substring(colon + 1), ','))
                    {
                        int p = c.IndexOf('(');
                        var args = new List<KeyValuePair<string, string>>();
                        if (p >= 0)
                            foreach (var a in SplitTop(c.Substring(p + 1, c.LastIndexOf(')') - p - 1), ','))
                            {
                                int e = a.IndexOf('=');
                                if (e < 0) Debug.LogWarning($"layout {path}: bad value '{a}'");
                                else args.Add(new KeyValuePair<string, string>(a.Substring(0, e).Trim(), a.Substring(e + 1).Trim()));
                            }
                        l.comps.Add(((p >= 0 ? c.Substring(0, p) : c).Trim(), args));
                    }
                result.Add(l);
            }
            return result;
        }

        // Builds the objects of a layout (not live); references bound after all objects exist.
        internal static List<GameObject> Build(string path, string[] lines)
        {
            var ctx = new Ctx { path = path };
            var assigns = new List<Assign>();
            var fresh = new List<Component>();
            var stack = new List<GameObject>();
            foreach (var l in Parse(path, lines))
            {
                GameObject parent = l.depth > 0 && stack.Count >= l.depth ? stack[l.depth - 1] : null;
                GameObject go;
                if (l.prefab != null)
                {
                    var asset = Resources.Load<GameObject>(l.prefab);
                    if (asset == null) { Debug.LogWarning($"layout {path}: prefab {l.prefab} not found"); go = new GameObject(l.name ?? Path.GetFileName(l.prefab), false); }
                    else go = Cloner.Copy(asset, new Dictionary<Object, Object>());
                    if (l.name != null) go.name = l.name;
                }
                else
                {
                    bool rect = parent != null && parent.transform is RectTransform
                        || l.comps.Any(c => { var t = FindType(path, c.type); return t != null && (typeof(UIBehaviour).IsAssignableFrom(t) || t == typeof(Canvas) || t == typeof(CanvasGroup)); });
                    go = new GameObject(l.name, false, rect);
                }
                foreach (var (type, args) in l.comps)
                {
                    Type t = FindType(path, type);
                    if (t == null) continue;
                    Component c = go.GetComponent(t);
                    bool added = c == null;
                    if (added) c = go.AddComponent(t);
                    if (added || l.prefab == null) fresh.Add(c);
                    foreach (var a in args) assigns.Add(new Assign { target = c, field = a.Key, value = a.Value, go = go });
                }
                if (l.flags != null) Flags(ctx, go, l.flags);
                if (parent != null)
                {
                    go.transform._parent = parent.transform;
                    parent.transform.children.Add(go.transform);
                }
                else ctx.roots.Add(go);
                if (stack.Count > l.depth) stack.RemoveRange(l.depth, stack.Count - l.depth);
                stack.Add(go);
            }
            foreach (var a in assigns) Set(ctx, a.target, a.field, a.value, a.go);
            foreach (var c in fresh) DefaultBind(ctx, c);
            return ctx.roots;
        }

        static void Flags(Ctx ctx, GameObject go, string flags)
        {
            foreach (var f in SplitTop(flags, ' '))
            {
                int e = f.IndexOf('=');
                if (e < 0) continue;
                string k = f.Substring(0, e), v = f.Substring(e + 1);
                Transform t = go.transform;
                switch (k)
                {
                    case "active": go._active = v == "true"; break;
                    case "layer": go.layer = int.TryParse(v, out int n) ? n : LayerMask.NameToLayer(v); break;
                    case "tag": go.tag = Unquote(v); break;
                    case "pos": t.localPosition = (Vector3)Value(ctx, typeof(Vector3), v, go); break;
                    case "rot": t.localRotation = Quaternion.Euler((Vector3)Value(ctx, typeof(Vector3), v, go)); break;
                    default: Debug.LogWarning($"layout {ctx.path}: unknown flag {k}"); break;
                }
            }
        }

        static Type FindType(string path, string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            try { Assembly.Load("Assembly-CSharp"); } catch { }
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                t = all.FirstOrDefault(x => (x.Name == name || x.FullName == name) && (typeof(Component).IsAssignableFrom(x) || typeof(ScriptableObject).IsAssignableFrom(x)) && !x.IsAbstract);
                if (t != null) break;
            }
            if (t == null) Debug.LogWarning($"layout {path}: unknown component {name}");
            return types[name] = t;
        }

        static void Set(Ctx ctx, object target, string name, string value, GameObject go)
        {
            Type tt = target.GetType();
            FieldInfo f = Field(tt, name) ?? Field(tt, "m_" + char.ToUpper(name[0]) + name.Substring(1));
            PropertyInfo p = f == null ? tt.GetProperty(name, All) : null;
            Type ft = f?.FieldType ?? p?.PropertyType;
            if (ft == null || p != null && !p.CanWrite && !typeof(UnityEventBase).IsAssignableFrom(ft))
            {
                Debug.LogWarning($"layout {ctx.path}: {tt.Name} has no field {name}");
                return;
            }
            try
            {
                if (typeof(UnityEventBase).IsAssignableFrom(ft))
                {
                    var ev = (UnityEventBase)(f != null ? f.GetValue(target) : p.GetValue(target));
                    Wire(ctx, ev, value, go);
                    return;
                }
                object v = Value(ctx, ft, value, go);
                if (f != null) f.SetValue(target, v); else p.SetValue(target, v);
            }
            catch (Exception e) { Debug.LogWarning($"layout {ctx.path}: {tt.Name}.{name}={value}: {e.Message}"); }
        }

        static FieldInfo Field(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, All | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        static void Wire(Ctx ctx, UnityEventBase ev, string call, GameObject go)
        {
            int dot = call.IndexOf('.');
            string type = call.Substring(0, dot), method = call.Substring(dot + 1);
            Type t = FindType(ctx.path, type);
            if (t == null) return;
            Component target = null;
            for (var p = go.transform; p != null && target == null; p = p._parent) target = p.gameObject.GetComponent(t);
            if (target == null)
                target = ctx.roots.SelectMany(r => r.transform.Walk(true)).Select(x => x.gameObject.GetComponent(t)).FirstOrDefault(x => x != null);
            if (target == null) { Debug.LogWarning($"layout {ctx.path}: no {type} for {call}"); return; }
            ev.AddPersistent(target, method);
        }

        static object Value(Ctx ctx, Type t, string v, GameObject go)
        {
            v = v.Trim();
            if (t == typeof(string)) return Unquote(v);
            if (t == typeof(bool)) return v == "true";
            if (t.IsEnum) return Enum.Parse(t, v, true);
            if (t.IsPrimitive) return Convert.ChangeType(double.Parse(v.TrimEnd('f', 'F'), CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
            if (t == typeof(Vector3))
            {
                float[] n = SplitTop(v.Trim('(', ')'), ',').Select(x => float.Parse(x.TrimEnd('f'), CultureInfo.InvariantCulture)).ToArray();
                float N(int i) => i < n.Length ? n[i] : 0;
                return new Vector3(N(0), N(1), N(2));
            }
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                string inner = v.StartsWith("[") ? v.Substring(1, v.Length - 2) : v;
                var items = SplitTop(inner, ',').Where(x => x.Length > 0).Select(x => Value(ctx, e, x, go)).ToList();
                if (t.IsArray) { var a = Array.CreateInstance(e, items.Count); for (int i = 0; i < a.Length; i++) a.SetValue(items[i], i); return a; }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in items) l.Add(x);
                return l;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (v.StartsWith("new:"))
                {
                    string n = Unquote(v.Substring(4));
                    var o = (Object)Activator.CreateInstance(t, true);
                    o.name = n;
                    return o;
                }
                var r = Find(ctx, go, Unquote(v), t);
                if (r == null) Debug.LogWarning($"layout {ctx.path}: no object {v} for a {t.Name}");
                return r;
            }
            throw new FormatException("cannot read " + t.Name);
        }

        // The object of that name nearest to go in this file that fits the type.
        static Object Find(Ctx ctx, GameObject go, string name, Type t)
        {
            Object Fit(Transform x)
            {
                if (x.gameObject.name != name) return null;
                if (t == typeof(GameObject) || t == typeof(Object)) return x.gameObject;
                return x.gameObject.GetComponent(t);
            }
            IEnumerable<Transform> Bfs(Transform root)
            {
                var q = new Queue<Transform>();
                q.Enqueue(root);
                while (q.Count > 0) { var x = q.Dequeue(); yield return x; foreach (var c in x.children) q.Enqueue(c); }
            }
            for (var p = go?.transform; p != null; p = p._parent)
                foreach (var x in Bfs(p)) { var o = Fit(x); if (o != null) return o; }
            foreach (var r in ctx.roots)
                foreach (var x in Bfs(r.transform)) { var o = Fit(x); if (o != null) return o; }
            return null;
        }

        static void DefaultBind(Ctx ctx, Component c)
        {
            if (c.GetType().Assembly == Stubs) return;
            for (Type t = c.GetType(); t != null && t.Assembly != Stubs; t = t.BaseType)
                foreach (var f in t.GetFields(All | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized) continue;
                    if (!(f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType))) continue;
                    if (f.GetValue(c) is Object cur && cur != null) continue;
                    var o = Find(ctx, c.gameObject, f.Name, f.FieldType);
                    if (o != null) f.SetValue(c, o);
                }
        }

        static string Unquote(string s)
        {
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"')
                return s.Substring(1, s.Length - 2).Replace("\\n", "\n").Replace("\\\"", "\"").Replace("\\\\", "\\");
            return s;
        }

        static int Depth(char c) => c == '(' || c == '[' ? 1 : c == ')' || c == ']' ? -1 : 0;

        static List<string> SplitTop(string s, char sep)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            bool quote = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"' && (i == 0 || s[i - 1] != '\\')) quote = !quote;
                if (quote) continue;
                depth += Depth(c);
                if (c == sep && depth == 0) { parts.Add(s.Substring(start, i - start).Trim()); start = i + 1; }
            }
            parts.Add(s.Substring(start).Trim());
            return parts.Where(p => p.Length > 0).ToList();
        }

        static int IndexTop(string s, char ch)
        {
            int depth = 0;
            bool quote = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"') quote = !quote;
                if (quote) continue;
                if (c == ch && depth == 0) return i;
                depth += Depth(c);
            }
            return -1;
        }

        // The '[' opening the final flags block when it stands at top level.
        static int Open(string s)
        {
            int depth = 0;
            bool quote = false;
            int open = -1;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"') quote = !quote;
                if (quote) continue;
                if (c == '[' && depth == 0) open = i;
                depth += Depth(c);
            }
            return open;
        }
    }
}
