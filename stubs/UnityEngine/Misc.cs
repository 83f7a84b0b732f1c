// Stands in for the Unity engine's physics, camera, animation, audio, rendering assets, Android bridge and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public class Collider : Component
    {
        /// <summary>
        /// Every collider type but BoxCollider reports no hit here, so Physics.Raycast in this stub
        /// can only hit boxes, unlike Unity, which also hits sphere, capsule, mesh and other
        /// colliders.
        /// </summary>
        internal virtual bool Cast(Vector3 o, Vector3 d, out float t) { t = 0; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        // Slab test in the box's local space (the object's transform, rotation and scale included).
        internal override bool Cast(Vector3 o, Vector3 d, out float t)
        {
            Vector3 lo = transform.InverseTransformPoint(o) - center, ld = transform.InverseTransformPoint(o + d) - center - lo;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            t = 0;
            for (int i = 0; i < 3; i++)
            {
                float h = Math.Abs(size[i]) / 2;
                if (Math.Abs(ld[i]) < 1e-9f) { if (lo[i] < -h || lo[i] > h) return false; continue; }
                float a = (-h - lo[i]) / ld[i], b = (h - lo[i]) / ld[i];
                if (a > b) (a, b) = (b, a);
                if (a > near) near = a;
                far = Math.Min(far, b);
                if (near > far) return false;
            }
            if (far < 0) return false;
            // An origin inside the box gives a hit at distance 0 in this stub, unlike Unity, whose
            // raycasts do not detect colliders the ray starts inside.
            t = Math.Max(near, 0);
            return true;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public static bool Raycast(Vector3 origin, Vector3 dir, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hit = default;
            Vector3 d = dir.normalized;
            if (d == Vector3.zero) return false;
            bool found = false;
            foreach (var go in Engine.AllLive())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.components.OfType<Collider>())
                    if (!c.destroyed && c.Cast(origin, d, out float t) && t <= maxDistance && (!found || t < hit.distance))
                    {
                        hit = new RaycastHit { point = origin + d * t, distance = t, collider = c };
                        found = true;
                    }
            }
            return found;
        }
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public static Camera main =>
            Engine.AllLive().Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public sealed class Animator : Behaviour
    {
        /// <summary>
        /// SetBool and both Play overloads do nothing in this stub, unlike Unity, which sets the
        /// parameter or switches the animator state.
        /// </summary>
        public void SetBool(string name, bool v) { }
        public void Play(string name, int layer = -1, float normalizedTime = 0) { }
        public void Play(int hash, int layer = -1, float normalizedTime = 0) { }
    }

    public class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] bool m_Playing;
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        /// <summary>
        /// No sound plays in this stub, so isPlaying stays true after Play until Stop or
        /// deactivation; in Unity it turns false when a non-looping clip ends.
        /// </summary>
        public bool isPlaying => m_Playing && gameObject.activeInHierarchy;
        static string Name(AudioClip c) => c != null ? c.name : "null";
        public void Play() { m_Playing = clip != null; Host.Emit($"[audio] play {Name(clip)} on {name}{(loop ? " loop" : "")} volume {volume:0.##}"); }
        public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1);
        public void PlayOneShot(AudioClip c, float scale) => Host.Emit($"[audio] oneshot {Name(c)} on {name} volume {volume * scale:0.##}");
        public void Stop() { if (m_Playing) Host.Emit($"[audio] stop {Name(clip)} on {name}"); m_Playing = false; }
    }

    public class Sprite : Object { }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader in this stub, unlike Unity, which returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        Material() { }
    }

    public class Mesh : Object
    {
        public int subMeshCount = 1;
        public void CombineMeshes(CombineInstance[] items, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            // Only subMeshCount changes in this stub; no geometry is merged, unlike Unity.
            subMeshCount = mergeSubMeshes ? 1 : items.Length;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material[] sharedMaterials { get => m_Materials; set => m_Materials = value ?? new Material[0]; }
        /// <summary>
        /// materials hands back the same array as sharedMaterials in this stub, unlike Unity, which
        /// gives instanced copies for this renderer.
        /// </summary>
        public Material[] materials { get => m_Materials; set => m_Materials = value ?? new Material[0]; }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
    }

    public class EllipsoidParticleEmitter : Component { }

    // The Android Java side: every call is printed; billing answers unpaid.
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        static string Args(object[] a) => string.Join(", ", a.Select(x => x is AndroidJavaObject j ? j.className : Convert.ToString(x, System.Globalization.CultureInfo.InvariantCulture)));
        internal static void Print(string m, object[] a) => Host.Emit($"[android] {m}({Args(a)})");
        public void CallStatic(string method, params object[] args)
        {
            Print(method, args);
            if (method == "pay" && args.Length > 0) GameObject.Find("sdkmanager")?.SendMessage("OnPayFailed", Convert.ToString(args[0], System.Globalization.CultureInfo.InvariantCulture));
        }
        public T GetStatic<T>(string field) { Print(field, new object[0]); return Default<T>(); }
        static T Default<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("currentActivity") : default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value ?? ""));
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
    }

    // Requests run synchronously in the constructor (5 s timeout), so isDone is true at once.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public bool isDone => true;
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
        public override bool keepWaiting => false;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    var msg = form == null ? new HttpRequestMessage(HttpMethod.Get, url)
                        : new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(form.data) };
                    if (form != null) msg.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    using (var r = http.Send(msg))
                    {
                        using (var ms = new MemoryStream()) { r.Content.ReadAsStream().CopyTo(ms); bytes = ms.ToArray(); }
                        foreach (var h in r.Headers.Concat(r.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                        if (!r.IsSuccessStatusCode) error = $"{(int)r.StatusCode} {r.ReasonPhrase}";
                    }
                }
                else
                {
                    string path = url.StartsWith("file://") ? url.Substring(7) : url;
                    bytes = File.ReadAllBytes(path);
                }
            }
            catch (Exception e)
            {
                error = e is System.Threading.Tasks.TaskCanceledException ? "Request timeout" : e.InnerException?.Message ?? e.Message;
                bytes = new byte[0];
            }
        }
        public void Dispose() { }
    }
}

// Namespaces the game imports; nothing in them is used.
namespace UnityEngine.SocialPlatforms { public interface ILocalUser { } }
namespace UnityEngine.Rendering { public enum ShadowCastingMode { } }
