// Stands in for the Unity engine's player loop: lifecycle messages, coroutines, destroys, scene switches, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const float Step = 1f / 30f;
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        internal static int frame, tapFrame = -1;
        internal static bool inTap;
        internal static string pendingScene;

        internal static IEnumerable<GameObject> AllLive() => roots.ToArray().SelectMany(r => r.transform.Walk(true)).Select(t => t.gameObject);

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(type, name, args)] = m;
        }

        // Calls a message by name (with one argument when given); true when the target has it.
        internal static bool Send(Object target, string name, object arg)
        {
            MethodInfo m = arg != null ? FindMethod(target.GetType(), name, 1) ?? FindMethod(target.GetType(), name, 0) : FindMethod(target.GetType(), name, 0);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                // Any message whose method returns an IEnumerator is run as a coroutine here,
                // including Awake, OnEnable and Update. Unity accepts the coroutine form only for
                // some messages, such as Start.
                if (r is IEnumerator e && target is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (mb.woken || mb.destroyed) return;
            mb.woken = true;
            behaviours.Add(mb);
            Send(mb, "Awake", null);
            if (!mb.destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
        }
        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.running) return;
            mb.running = true;
            Send(mb, "OnEnable", null);
        }
        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.running) return;
            mb.running = false;
            Send(mb, "OnDisable", null);
        }

        // The object has just become active in the hierarchy: wake what never woke, enable the rest.
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (!mb.woken) Wake(mb); else Enable(mb);
                }
            }
            foreach (var t in go.transform.children.ToArray())
                if (t.gameObject.activeSelf && go.activeInHierarchy) Activate(t.gameObject);
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    mb.StopAllCoroutines();
                }
            foreach (var t in go.transform.children.ToArray())
                if (t.gameObject.activeSelf) Deactivate(t.gameObject);
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is GameObject go)
            {
                if (go.live && go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                if (go.transform._parent != null) RemoveRef(go.transform._parent.children, go.transform); else RemoveRef(roots, go);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    mb.StopAllCoroutines();
                    if (mb.woken) Send(mb, "OnDestroy", null);
                }
                c.destroyed = true;
                RemoveRef(c.gameObject.components, c);
            }
            else
            {
                if (o is ScriptableObject) Send(o, "OnDestroy", null);
                o.destroyed = true;
            }
        }
        static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.woken && !mb.destroyed) Send(mb, "OnDestroy", null);
                c.destroyed = true;
            }
            go.destroyed = true;
            foreach (var t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            var co = new Coroutine { owner = mb, routine = routine };
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        static void Resume(Coroutine co)
        {
            if (co.done || co.owner.destroyed) { co.done = true; return; }
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more)
            {
                co.done = true;
                var w = co.waiter;
                co.waiter = null;
                if (w != null && !w.done) Resume(w);
                return;
            }
            object cur = co.routine.Current;
            co.frame = frame;
            co.wait = cur;
            if (cur is WaitForSeconds ws) co.until = Time.time + ws.seconds;
            else if (cur is Coroutine c) { if (c.done) co.wait = null; else c.waiter = co; }
            else if (cur is IEnumerator e)
            {
                var child = new Coroutine { owner = co.owner, routine = e, waiter = co };
                co.wait = child;
                coroutines.Add(child);
                Resume(child);
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.frame >= frame) return false;
            switch (co.wait)
            {
                case WaitForSeconds _: return Time.time >= co.until;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case AsyncOperation op: return op.isDone;
                case Coroutine _: return false;
                case WaitForEndOfFrame _: return false;
                default: return true;
            }
        }

        /// <summary>
        /// Runs one step of the player loop. It never sends FixedUpdate, OnGUI or physics messages,
        /// unlike Unity's player loop. Objects passed to a delayed Destroy are removed only after
        /// the end-of-frame coroutines have run. In Unity they are gone before rendering, so a
        /// WaitForEndOfFrame coroutine there no longer sees them.
        /// </summary>
        internal static void Frame()
        {
            frame++;
            Time.Advance();
            Input.BeginFrame();
            behaviours.RemoveAll(b => b.destroyed);
            for (int i = 0; i < behaviours.Count; i++)
            {
                var b = behaviours[i];
                if (!b.destroyed && b.running && !b.started)
                {
                    b.started = true;
                    Send(b, "Start", null);
                }
            }
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.running && b.started) Send(b, "Update", null);
            foreach (var co in coroutines.ToArray())
                if (!co.done && Ready(co)) Resume(co);
            coroutines.RemoveAll(c => c.done);
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.running && b.started) Send(b, "LateUpdate", null);
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.wait is WaitForEndOfFrame) Resume(co);
            for (int n = 0; n < 100; n++)
            {
                var due = destroyQueue.Where(d => d.at <= Time.time).ToList();
                if (due.Count == 0) break;
                destroyQueue.RemoveAll(d => d.at <= Time.time);
                foreach (var d in due) DestroyNow(d.obj);
            }
            if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                foreach (var r in roots.ToArray()) if (!r.keep) DestroyNow(r);
                SceneManager.Build(s);
            }
        }

        internal static void Reset()
        {
            // OnDestroy may make new objects (a singleton asked for again): destroy until none is left.
            for (int pass = 0; pass < 5 && roots.Count > 0; pass++) foreach (var r in roots.ToArray()) DestroyNow(r);
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            frame = 0;
            tapFrame = -1;
            pendingScene = null;
        }

        internal static void MakeLive(GameObject go)
        {
            foreach (var t in go.transform.Walk(true)) t.gameObject.live = true;
            roots.Add(go);
            if (go.activeInHierarchy) Activate(go);
        }
    }

    // Instantiate: deep copy of a hierarchy (or of an asset), serialized fields copied, references into the copy remapped.
    internal static class Cloner
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly Stubs = typeof(Object).Assembly;

        internal static Object Instantiate(Object original)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Type ot = original.GetType();
                var o = (Object)(ot.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(ot, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(ot));
                CopyFields(original, o, new Dictionary<Object, Object>());
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy(src, map);
            copy.name = src.name + "(Clone)";
            Transform t = copy.transform;
            t.position = src.transform.position;
            t.rotation = src.transform.rotation;
            Engine.MakeLive(copy);
            return map[original];
        }

        internal static GameObject Copy(GameObject src, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component, Component)>();
            GameObject dst = CopyTree(src, map, pairs);
            foreach (var (a, b) in pairs) CopyFields(a, b, map);
            return dst;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name, false, src.transform is RectTransform) { layer = src.layer, tag = src.tag, hideFlags = src.hideFlags };
            dst._active = src.activeSelf;
            map[src] = dst;
            foreach (var c in src.components)
            {
                Component n = c is Transform ? dst.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform)) { n.gameObject = dst; dst.components.Add(n); }
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ct in src.transform.children)
            {
                var cc = CopyTree(ct.gameObject, map, pairs);
                cc.transform._parent = dst.transform;
                dst.transform.children.Add(cc.transform);
            }
            return dst;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(All))
                {
                    if (f.IsNotSerialized || f.IsLiteral) continue;
                    bool engine = t.Assembly == Stubs;
                    if (!engine && !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !engine && !Serializable(f.FieldType)) continue;
                    f.SetValue(dst, Value(f.GetValue(src), map, depth));
                }
        }

        internal static bool Serializable(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || t.IsArray && Serializable(t.GetElementType())
            || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0])
            || t.IsClass && !t.IsArray && !t.IsGenericType && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t);

        static object Value(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                // A null field is copied as null. Unity's serializer cannot hold null for a
                // serializable class, an array or a List field: its clone gets a fresh default
                // instance or an empty collection instead.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var r) ? r : o;
                case string _: return v;
                case UnityEngine.Events.UnityEventBase ev: return ev.Clone(map);
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Value(a.GetValue(i), map, depth), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(Value(e, map, depth));
                    return nl;
            }
            Type t = v.GetType();
            if (t.IsValueType || depth > 7 || !t.IsSerializable || t.IsGenericType) return v;
            object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            if (t.GetConstructor(Type.EmptyTypes) != null) n = Activator.CreateInstance(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }
}
