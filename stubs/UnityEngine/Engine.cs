// Stand-in for the Unity engine: the frame loop, object lifecycle, Instantiate, coroutines,
// triggers, navigation movement and scene loading. The host drives it through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The host's handle on the engine (not a Unity API).</summary>
    public static class Engine
    {
        internal sealed class SceneData { public int handle, buildIndex; public string name; }

        static readonly Dictionary<int, (string name, Action build)> registry = new Dictionary<int, (string, Action)>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData active;
        static SceneData building;
        static int nextHandle = 1;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();
        static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        static readonly List<(AsyncOperation op, int index, LoadSceneMode mode)> loads = new List<(AsyncOperation, int, LoadSceneMode)>();
        static HashSet<long> touching = new HashSet<long>();
        static int eofDoneFrame = -1;

        // ------------------------------------------------------------------ host API

        /// <summary>Registers a scene: the builder creates its objects when the scene is loaded.</summary>
        public static void RegisterScene(int buildIndex, string name, Action build) => registry[buildIndex] = (name, build);

        /// <summary>Ends what runs as quitting does (OnDisable, OnDestroy), drops everything, resets Time and Input, reloads PlayerPrefs from its file.</summary>
        public static void Reset()
        {
            DestroyNow(objects.Where(g => !g.destroyed && (object)g._transform._parent == null).ToList());
            foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); agents.Clear(); colliders.Clear(); cameras.Clear();
            coroutines.Clear(); destroyQueue.Clear(); loads.Clear(); touching.Clear(); loaded.Clear();
            active = null; building = null; eofDoneFrame = -1;
            Time.ResetClock(); Input.ResetState(); PlayerPrefs.Reload();
        }

        /// <summary>Runs one frame of the given length in real seconds.</summary>
        public static void Step(float seconds)
        {
            Time.Advance(seconds);
            MoveAgents(Time.deltaTime);
            RunStarts();
            foreach (var b in behaviours.ToArray()) if (Ready(b) && b.upd != null) Call(b.upd);
            RunCoroutines(false);
            foreach (var b in behaviours.ToArray()) if (Ready(b) && b.late != null) Call(b.late);
            // Triggers are checked once per frame after LateUpdate. Unity checks them in its
            // fixed-rate physics step, before Update.
            CheckTriggers();
            RunCoroutines(true);
            eofDoneFrame = Time.frameCount;
            ProcessDestroys();
            ProcessLoads();
            Input.EndFrame();
            objects.RemoveAll(g => g.destroyed); behaviours.RemoveAll(b => b.destroyed);
            agents.RemoveAll(a => a.destroyed); colliders.RemoveAll(c => c.destroyed); cameras.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Root objects of the loaded scenes (scene order, then creation order).</summary>
        public static List<GameObject> Roots()
        {
            var list = new List<GameObject>();
            foreach (var s in loaded) list.AddRange(RootsOf(s));
            return list;
        }

        /// <summary>Build indexes of the loaded scenes, in load order.</summary>
        public static int[] LoadedScenes() => loaded.Select(s => s.buildIndex).ToArray();

        // ------------------------------------------------------------------ registration

        internal static GameObject[] RootsOf(SceneData s) =>
            objects.Where(g => !g.destroyed && (object)g._transform._parent == null && g.sceneData == s).ToArray();
        internal static SceneData SceneOf(GameObject go) => go._transform.root.gameObject.sceneData;

        static SceneData ActiveScene()
        {
            if (active == null) { active = new SceneData { handle = nextHandle++, buildIndex = -1, name = "" }; loaded.Add(active); }
            return active;
        }

        internal static void RegisterObject(GameObject go) { objects.Add(go); go.sceneData = building ?? ActiveScene(); }

        internal static void RegisterComponent(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is NavMeshAgent a) agents.Add(a);
            else if (c is Collider col) colliders.Add(col);
            else if (c is Camera cam) cameras.Add(cam);
        }

        internal static IEnumerable<Object> Find(Type t, bool first)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                var go = objects[i];
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (t == typeof(GameObject)) { yield return go; continue; }
                foreach (var c in go.components) if (!c.destroyed && t.IsInstanceOfType(c)) yield return c;
            }
        }

        // ------------------------------------------------------------------ messages and lifecycle

        static readonly Dictionary<(Type, string, bool), MethodInfo> msgCache = new Dictionary<(Type, string, bool), MethodInfo>();

        /// <summary>The message method on the most derived type that declares it, public or not.</summary>
        internal static MethodInfo FindMessage(Type t, string name, bool withArg)
        {
            var key = (t, name, withArg);
            if (!msgCache.TryGetValue(key, out var m))
                msgCache[key] = m = Search(t, name, withArg ? 1 : 0) ?? Search(t, name, withArg ? 0 : 1);
            return m;
        }
        static MethodInfo Search(Type t, string name, int argc)
        {
            for (var x = t; x != null && x != typeof(Behaviour); x = x.BaseType)
                foreach (var m in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) return m;
            return null;
        }

        /// <summary>Calls a message on one behaviour; exceptions are logged, as the engine does.</summary>
        internal static bool Send(MonoBehaviour b, string name, object arg = null, bool hasArg = false)
        {
            var m = FindMessage(b.GetType(), name, hasArg);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (r is IEnumerator e) StartCoroutine(b, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        static void Call(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        static bool Ready(MonoBehaviour b)
        {
            if (b.destroyed || !b.started || !b.enabledSent) return false;
            if (!b.updResolved) { b.updResolved = true; b.upd = Bind(b, "Update"); b.late = Bind(b, "LateUpdate"); }
            return true;
        }
        static Action Bind(MonoBehaviour b, string name)
        {
            var m = FindMessage(b.GetType(), name, false);
            return m != null && m.ReturnType == typeof(void) && m.GetParameters().Length == 0 ? (Action)Delegate.CreateDelegate(typeof(Action), b, m) : null;
        }

        /// <summary>Brings one behaviour's Awake/OnEnable/OnDisable in line with its object's state.</summary>
        internal static void Sync(MonoBehaviour b)
        {
            if (building != null || b.destroyed || b._go.dying) return;
            if (!b._go.activeInHierarchy)
            {
                StopCoroutines(b, null);
                if (b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); }
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
                if (b.destroyed || !b._go.activeInHierarchy) return;
            }
            if (b._enabled && !b.enabledSent) { b.enabledSent = true; Send(b, "OnEnable"); }
            else if (!b._enabled && b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); }
        }

        internal static void Refresh(GameObject go)
        {
            if (building != null || go.destroyed) return;
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb) Sync(mb);
            foreach (var ch in go._transform.children.ToArray()) Refresh(ch.gameObject);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (var b in behaviours.ToArray())
                    if (!b.destroyed && !b.started && b.enabledSent) { b.started = true; any = true; Send(b, "Start"); }
                if (!any) break;
            }
        }

        // ------------------------------------------------------------------ destruction

        internal static void QueueDestroy(Object obj, float t)
        {
            if (!Object.IsNull(obj)) destroyQueue.Add((obj, Time.timeAsDouble + t));
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 10; guard++)
            {
                var due = new List<Object>();
                destroyQueue.RemoveAll(d => { if (d.at <= Time.timeAsDouble + 1e-9) { due.Add(d.obj); return true; } return false; });
                if (due.Count == 0) break;
                foreach (var o in due) DestroyImmediate(o);
            }
        }

        internal static void DestroyImmediate(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is GameObject go) DestroyNow(new List<GameObject> { go });
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    StopCoroutines(b, null);
                    if (b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); }
                    if (b.awoken) Send(b, "OnDestroy");
                }
                c.destroyed = true;
                c._go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        /// <summary>Destroys whole trees: OnDisable for all, then OnDestroy for all.</summary>
        static void DestroyNow(List<GameObject> roots)
        {
            var all = new List<GameObject>();
            foreach (var r in roots) CollectTree(r, all);
            foreach (var go in all) go.dying = true;
            foreach (var go in all)
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour b && !b.destroyed) { StopCoroutines(b, null); if (b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); } }
            foreach (var go in all)
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour b && !b.destroyed && b.awoken) Send(b, "OnDestroy");
            foreach (var go in all) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            foreach (var r in roots)
            {
                var p = r._transform._parent;
                if ((object)p != null && !p.gameObject.dying) p.children.Remove(r._transform);
            }
        }
        static void CollectTree(GameObject go, List<GameObject> all)
        {
            if (go.destroyed || go.dying) return;
            all.Add(go);
            foreach (var ch in go._transform.children) CollectTree(ch.gameObject, all);
        }

        // ------------------------------------------------------------------ Instantiate

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?._go;
            if ((object)src == null) return original.CloneObject();
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = CloneTree(src, map);
            copy.name = src.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map, c.GetType(), 0);
            Transform t = copy._transform, st = src._transform;
            if ((object)parent != null) t.Attach(parent);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            else if ((object)parent == null || worldStays) { t.position = st.position; t.rotation = st.rotation; }
            Refresh(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src._transform is RectTransform);
            go.SetActiveRaw(src.activeSelf); go.tag = src.tag; go.layer = src.layer;
            map[src] = go; map[src._transform] = go._transform;
            Transform s = src._transform, d = go._transform;
            d.lp = s.lp; d.lr = s.lr; d.ls = s.ls;
            if (s is RectTransform rs && d is RectTransform rd) { rd.sizeDelta = rs.sizeDelta; rd.anchorMin = rs.anchorMin; rd.anchorMax = rs.anchorMax; rd.pivot = rs.pivot; }
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = go.AddRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
                map[c] = n;
            }
            foreach (var ch in src._transform.children) CloneTree(ch.gameObject, map)._transform.Attach(go._transform);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Fields an Instantiate copies: for scripts, public and [SerializeField] fields of serializable
        /// types; for the engine's own components, all their fields.
        /// </summary>
        static FieldInfo[] FieldsFor(Type t)
        {
            if (fieldCache.TryGetValue(t, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var x = t; x != null && x != typeof(object) && x != typeof(Object) && x != typeof(Component) && x != typeof(Behaviour) && x != typeof(MonoBehaviour); x = x.BaseType)
            {
                bool engine = x.Assembly == typeof(Object).Assembly && (x.Namespace ?? "").StartsWith("UnityEngine");
                foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))) list.Add(f);
                }
            }
            return fieldCache[t] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsValueType) return (t.Namespace ?? "").StartsWith("UnityEngine") || t.IsDefined(typeof(SerializableAttribute), false);
            return SerializableClass(t);
        }
        static bool SerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, Type t, int depth)
        {
            foreach (var f in FieldsFor(t)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case string _: return v;
                case Delegate _: return v;
                case UnityEventBase e: return e.Clone(map);
                case Array a when a.Rank == 1:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return na;
            }
            var t = v.GetType();
            if (t.IsValueType) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) nl.Add(CopyValue(x, map, depth));
                return nl;
            }
            if (SerializableClass(t))
            {
                if (depth > 10) return null;
                var n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, n, map, t, depth + 1);
                return n;
            }
            return v;
        }

        /// <summary>A listener whose target is inside the copied tree follows to the copy.</summary>
        internal static Delegate Rebind(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate result = null;
            foreach (var one in d.GetInvocationList())
                result = Delegate.Combine(result, one.Target is Object o && map.TryGetValue(o, out var c)
                    ? Delegate.CreateDelegate(one.GetType(), c, one.Method) : one);
            return result;
        }

        // ------------------------------------------------------------------ coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started: routine is null"); return null; }
            if (Object.IsNull(owner) || !owner._go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?._go?.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            // A routine that finished before its first yield leaves no handle behind.
            return c.done ? null : c;
        }

        internal static void StopCoroutines(MonoBehaviour b, IEnumerator routine)
        {
            foreach (var c in coroutines)
                if (ReferenceEquals(c.owner, b) && (routine == null || ReferenceEquals(c.routine, routine))) c.done = true;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!moved) { c.stack.Pop(); if (c.stack.Count == 0) c.done = true; continue; }
                if (top.Current is IEnumerator inner) { c.stack.Push(inner); continue; }
                c.waitFrame = Time.frameCount + 1; c.waitUntil = 0; c.waitCo = null; c.waitOp = null; c.eofFrame = -1;
                switch (top.Current)
                {
                    case WaitForSeconds w: c.waitUntil = Time.timeAsDouble + w.seconds; break;
                    case WaitForEndOfFrame _: c.eofFrame = eofDoneFrame >= Time.frameCount ? Time.frameCount + 1 : Time.frameCount; break;
                    case Coroutine co: c.waitCo = co; break;
                    case AsyncOperation op: c.waitOp = op; break;
                }
                return;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (Object.IsNull(c.owner) || !c.owner._go.activeInHierarchy) { c.done = true; continue; }
                if (endOfFrame)
                {
                    if (c.eofFrame >= 0 && c.eofFrame <= Time.frameCount) { c.eofFrame = -1; Advance(c); }
                    continue;
                }
                if (c.eofFrame >= 0 || Time.frameCount < c.waitFrame || Time.timeAsDouble < c.waitUntil) continue;
                if (c.waitCo != null && !c.waitCo.done) continue;
                if (c.waitOp != null && !c.waitOp.isDone) continue;
                Advance(c);
            }
        }

        // ------------------------------------------------------------------ navigation and triggers

        static void MoveAgents(float dt)
        {
            if (dt <= 0) return;
            foreach (var a in agents.ToArray())
            {
                if (a.destroyed) continue;
                if (!a.isActiveAndEnabled || !a.moving || a.isStopped) { a.velocity = Vector3.zero; continue; }
                // The agent walks a straight line to its destination at full speed from the first
                // frame: no NavMesh path, acceleration or avoidance, as Unity's NavMeshAgent has.
                Vector3 pos = a.transform.position, to = a.dest - pos;
                float dist = to.magnitude;
                if (dist <= a.stoppingDistance + 1e-4f || a.speed <= 0) { a.moving = dist > a.stoppingDistance + 1e-4f; a.velocity = Vector3.zero; continue; }
                Vector3 dir = to / dist;
                float step = Math.Min(a.speed * dt, dist);
                a.transform.position = pos + dir * step;
                a.velocity = dir * a.speed;
                var flat = new Vector3(dir.x, 0, dir.z);
                // Rotation snaps straight to the heading. Unity turns an agent gradually at its
                // angularSpeed.
                if (a.updateRotation && flat.sqrMagnitude > 1e-8f) a.transform.rotation = Quaternion.LookRotation(flat);
                if (dist - step <= a.stoppingDistance + 1e-4f) a.moving = false;
            }
        }

        static void CheckTriggers()
        {
            var cols = colliders.Where(c => !c.destroyed && c.enabled && c._go.activeInHierarchy).ToArray();
            var now = new HashSet<long>();
            var enters = new List<(Collider, Collider)>();
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    // Only one collider of the pair needs isTrigger. No Rigidbody is needed,
                    // unlike Unity, where at least one of the two must have one, and layers are
                    // not filtered.
                    if ((!a.isTrigger && !b.isTrigger) || ReferenceEquals(a._go, b._go) || !Collider.Overlap(a, b)) continue;
                    int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                    long key = ((long)Math.Min(ia, ib) << 32) | (uint)Math.Max(ia, ib);
                    now.Add(key);
                    if (!touching.Contains(key)) enters.Add((a, b));
                }
            touching = now;
            // Only OnTriggerEnter is sent, on the first frame a pair overlaps; this stub has no
            // OnTriggerStay or OnTriggerExit as Unity does. Each side gets the message on its own
            // object.
            foreach (var (a, b) in enters)
            {
                SendTrigger(a, b);
                SendTrigger(b, a);
            }
        }
        static void SendTrigger(Collider to, Collider other)
        {
            if (Object.IsNull(to) || Object.IsNull(other) || !to._go.activeInHierarchy) return;
            foreach (var c in to._go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Send(mb, "OnTriggerEnter", other, true);
        }

        // ------------------------------------------------------------------ scenes

        internal static AsyncOperation QueueLoad(int index, LoadSceneMode mode)
        {
            if (!registry.ContainsKey(index))
            {
                Debug.LogError("Scene with build index: " + index + " couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            loads.Add((op, index, mode));
            return op;
        }

        /// <summary>
        /// A queued load finishes entirely at the end of the frame it was queued in: the scene is
        /// built, Awake and OnEnable run, and progress jumps from 0 to 1. Unity's asynchronous load
        /// spreads over several frames.
        /// </summary>
        static void ProcessLoads()
        {
            if (loads.Count == 0) return;
            var queue = loads.ToArray();
            loads.Clear();
            foreach (var (op, index, mode) in queue)
            {
                if (mode == LoadSceneMode.Single)
                {
                    // A Single load destroys every parentless object, whatever scene it belongs
                    // to.
                    DestroyNow(objects.Where(g => !g.destroyed && (object)g._transform._parent == null).ToList());
                    loaded.Clear();
                    active = null;
                }
                var sd = new SceneData { handle = nextHandle++, buildIndex = index, name = registry[index].name };
                loaded.Add(sd);
                if (active == null) active = sd;
                building = sd;
                int start = objects.Count;
                try { registry[index].build?.Invoke(); }
                finally { building = null; }
                // Awake and OnEnable run once the whole scene exists, in creation order.
                for (int i = start; i < objects.Count; i++)
                    if (!objects[i].destroyed)
                        foreach (var c in objects[i].components.ToArray()) if (c is MonoBehaviour mb) Sync(mb);
                op.isDone = true;
                op.progress = 1f;
            }
        }
    }
}
