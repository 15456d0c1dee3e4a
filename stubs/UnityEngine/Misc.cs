// Stand-in for the Unity engine: Time, Input, Debug, PlayerPrefs, Screen, yield instructions,
// and placeholder components (camera, light, renderer, audio, particles, collider, navigation).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        static double t;
        public static double timeAsDouble => t;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            t += deltaTime;
        }
        internal static void ResetClock() { t = 0; deltaTime = unscaledDeltaTime = 0; timeScale = 1f; frameCount = 0; }
    }

    public enum KeyCode
    {
        S = 115, W = 119
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    /// <summary>Input state, set by the host from its commands.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static Touch[] _touches = new Touch[0];
        /// <summary>
        /// Unlike Unity, where mousePosition and touches are read-only, this stub lets the host set
        /// them.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        /// <summary>Host: the left button released this frame (cleared at the end of a step).</summary>
        public static bool mouseButtonUp { get; set; }
        public static Touch[] touches { get => _touches; set => _touches = value ?? new Touch[0]; }
        public static int touchCount => _touches.Length;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        /// <summary>
        /// Unlike Unity, where buttons 1 and 2 also report releases, this stub gives true only for
        /// button 0.
        /// </summary>
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseButtonUp;
        /// <summary>Host: presses or releases a key.</summary>
        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown) held.Add(key);
            else held.Remove(key);
        }
        internal static void EndFrame() { mouseButtonUp = false; }
        internal static void ResetState()
        {
            held.Clear(); EndFrame();
            mousePosition = Vector3.zero; _touches = new Touch[0];
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message == null ? "Null" : message.ToString());
        /// <summary>
        /// Unlike Unity, which logs this as an error, this stub writes it to standard output
        /// exactly as Log does.
        /// </summary>
        public static void LogError(object message) => Log(message);
        public static void LogException(Exception exception) => Console.Out.WriteLine(exception.ToString());
    }

    /// <summary>
    /// Preferences kept in a text file (PlayerPrefs.path): read at first use and by Engine.Reset,
    /// written by Save(). One line per key: kind (i/f/s), key, value, tab-separated and escaped.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        public static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") is string p && p != "" ? p : "playerprefs.txt";

        static Dictionary<string, object> D { get { if (data == null) Reload(); return data; } }
        internal static void Reload()
        {
            data = new Dictionary<string, object>();
            if (!File.Exists(path)) return;
            foreach (var line in File.ReadAllLines(path))
            {
                var f = line.Split('\t');
                if (f.Length != 3) continue;
                string key = Unescape(f[1]), v = Unescape(f[2]);
                if (f[0] == "i" && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) data[key] = i;
                else if (f[0] == "f" && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float fl)) data[key] = fl;
                else if (f[0] == "s") data[key] = v;
            }
        }
        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in D)
            {
                string kind = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float fl ? fl.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(kind).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            File.WriteAllText(path, sb.ToString());
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c);
            }
            return sb.ToString();
        }

        public static void SetInt(string key, int value) => D[key] = value;
        public static void SetFloat(string key, float value) => D[key] = value;
        public static void SetString(string key, string value) => D[key] = value ?? "";
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => D.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => D.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => D.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => D.ContainsKey(key);
        public static void DeleteKey(string key) => D.Remove(key);
        public static void DeleteAll() => D.Clear();
    }

    public static class Screen
    {
        /// <summary>
        /// Unlike Unity, where Screen.width and Screen.height are read-only and report the real
        /// display, this stub has settable properties that start at 1920 by 1080.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    // ---------------------------------------------------------------- yield instructions

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal System.Collections.IEnumerator routine;
        internal readonly Stack<System.Collections.IEnumerator> stack = new Stack<System.Collections.IEnumerator>();
        internal bool done;
        internal int waitFrame, eofFrame = -1;
        internal double waitUntil;
        internal Coroutine waitCo;
        internal AsyncOperation waitOp;
    }

    /// <summary>A scene load; isDone once the scene has been built.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    // ---------------------------------------------------------------- assets

    public class Shader : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        /// <summary>Stand-in only: a plain material with no shader.</summary>
        public Material() { }
        public Material(Material source)
        {
            shader = source.shader; color = source.color; name = source.name;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
        }
        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
    }

    /// <summary>A named picture; nothing is drawn.</summary>
    public class Sprite : Object
    {
        public Sprite() { }
    }

    /// <summary>A named sound; nothing is played.</summary>
    public class AudioClip : Object
    {
        public AudioClip() { }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    // ---------------------------------------------------------------- placeholder components

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in Engine.cameras)
                    if (!c.destroyed && c.enabled && c._go.activeInHierarchy && c._go.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary>Orthographic mapping of a screen point onto the ground plane (y = 0) under the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Unlike Unity, where p.z sets the distance from the camera, this stub ignores p.z and
            // always lands on the y = 0 plane. For example, with orthographicSize 5 and a
            // 1080-pixel-high screen, k is about 0.00926, so the screen centre maps to the
            // camera's ground position and a point 108 pixels right of centre lands one unit along
            // the camera's right.
            float k = 2f * orthographicSize / Screen.height;
            Vector3 r = transform.right, u = transform.up, c = transform.position;
            r.y = 0; u.y = 0; c.y = 0;
            if (u.sqrMagnitude < 1e-8f) { u = transform.forward; u.y = 0; }
            return c + r.normalized * ((p.x - Screen.width / 2f) * k) + u.normalized * ((p.y - Screen.height / 2f) * k);
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Canvas : Behaviour { }

    public class Renderer : Component
    {
        /// <summary>
        /// Unlike Unity, whose materials getter gives instances of each material, this stub copies
        /// only the array, so changes to a Material reach every renderer that holds it.
        /// </summary>
        Material[] _materials = new Material[0];
        /// <summary>Get returns a copy of the array; set stores a copy.</summary>
        public Material[] materials { get => (Material[])_materials.Clone(); set => _materials = (Material[])(value ?? new Material[0]).Clone(); }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        float _duration = 5f;
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps._duration; set => ps._duration = value; }
        }
        public MainModule main => new MainModule(this);
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool mute, loop;
        bool playing;
        /// <summary>True from Play until Stop.</summary>
        public bool isPlaying => playing;
        /// <summary>
        /// Unlike Unity, this stub needs no clip and plays nothing, and isPlaying never turns false
        /// by itself when a clip that is not looping would end.
        /// </summary>
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    /// <summary>
    /// A world-aligned box of `size` (scaled by the lossy scale) around the object's point `center`
    /// (local), or a sphere when radius &gt; 0. Used only for trigger checks.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 size = Vector3.one, center;
        public float radius;

        Vector3 Center => transform.TransformPoint(center);
        Vector3 Half { get { var s = transform.lossyScale; return new Vector3(size.x * Math.Abs(s.x), size.y * Math.Abs(s.y), size.z * Math.Abs(s.z)) * 0.5f; } }
        float R { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }

        internal static bool Overlap(Collider a, Collider b)
        {
            Vector3 ca = a.Center, cb = b.Center;
            bool sa = a.radius > 0, sb = b.radius > 0;
            if (sa && sb) return (ca - cb).magnitude <= a.R + b.R;
            if (!sa && !sb)
            {
                Vector3 ha = a.Half, hb = b.Half;
                return Math.Abs(ca.x - cb.x) <= ha.x + hb.x && Math.Abs(ca.y - cb.y) <= ha.y + hb.y && Math.Abs(ca.z - cb.z) <= ha.z + hb.z;
            }
            Collider box = sa ? b : a, sphere = sa ? a : b;
            Vector3 bc = box.Center, h = box.Half, sc = sphere.Center;
            var closest = new Vector3(Mathf.Clamp(sc.x, bc.x - h.x, bc.x + h.x), Mathf.Clamp(sc.y, bc.y - h.y, bc.y + h.y), Mathf.Clamp(sc.z, bc.z - h.z, bc.z + h.z));
            return (closest - sc).magnitude <= sphere.R;
        }
    }
}

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathInvalid }

    public class NavMeshPath
    {
        internal Vector3 target;
        Vector3[] _corners = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public Vector3[] corners { get => (Vector3[])_corners.Clone(); internal set => _corners = value; }
    }

    /// <summary>
    /// Moves its object in a straight line toward the destination at `speed` (the engine moves all
    /// agents once per step, before Update), turning it to face the motion.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, stoppingDistance, angularSpeed = 120f, acceleration = 8f;
        public bool updateRotation = true, isStopped;
        [NonSerialized] internal bool moving;
        [NonSerialized] internal Vector3 dest;
        [NonSerialized] NavMeshPath _path = new NavMeshPath();

        public Vector3 velocity { get; set; }
        public bool hasPath => enabled && moving;
        /// <summary>
        /// Unlike Unity, where a path can take frames to compute, this stub never has a pending
        /// path because CalculatePath finishes at once.
        /// </summary>
        public bool pathPending => false;
        public NavMeshPath path { get => _path; set => SetPath(value); }

        bool Usable(string what)
        {
            if (isActiveAndEnabled) return true;
            Debug.LogError("\"" + what + "\" can only be called on an active agent that has been placed on a NavMesh.");
            return false;
        }
        /// <summary>
        /// Unlike Unity, which searches the NavMesh, this stub always gives a complete two-corner
        /// path with no check of the agent's state or the ground.
        /// </summary>
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath p)
        {
            p.target = targetPosition;
            p.corners = new[] { transform.position, targetPosition };
            p.status = NavMeshPathStatus.PathComplete;
            return true;
        }
        public bool SetDestination(Vector3 target)
        {
            if (!Usable("SetDestination")) return false;
            var p = new NavMeshPath();
            CalculatePath(target, p);
            return SetPath(p);
        }
        public bool SetPath(NavMeshPath p)
        {
            if (!Usable("SetPath") || p == null || p.status == NavMeshPathStatus.PathInvalid) return false;
            _path = new NavMeshPath { target = p.target, corners = p.corners, status = p.status };
            dest = p.target;
            moving = true;
            return true;
        }
        public void ResetPath() { moving = false; velocity = Vector3.zero; }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; ResetPath(); return true; }
        internal override void OnEnabledChanged() { if (!enabled) ResetPath(); }
    }

    public class NavMeshObstacle : Behaviour { }
}
