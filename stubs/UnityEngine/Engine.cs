// Plain stand-in for the game engine's API (UnityEngine): the frame loop (messages, coroutines, Invokes, destroys, trigger collisions, scene loads), Time, and the host's handle on it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    // The host's API (tests and the start program), not an engine API.
    public static class EngineHost
    {
        public static void Post(Action work) => Engine.posted.Enqueue(work);
        public static void Step(float deltaTime = 1f / 60f) => Engine.Step(deltaTime);
        // Steps until done, or until the limit has passed both in game time and in real time.
        public static bool StepUntil(Func<bool> done, float seconds = 10f, float deltaTime = 1f / 60f)
        {
            var real = System.Diagnostics.Stopwatch.StartNew();
            for (float t = 0; !done() && (t < seconds || real.Elapsed.TotalSeconds < seconds); t += deltaTime)
            {
                Engine.Step(deltaTime);
                Thread.Sleep(2);
            }
            return done();
        }
        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;
        // The prefab is kept out of the running scene (under an inactive holder); Resources.Load<GameObject>(path) serves it.
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            prefab.transform.SetParent(Engine.PrefabHolder, false);
            Engine.prefabs[path] = prefab;
        }
        public static string PlayerPrefsPath { get => PlayerPrefs.path; set => PlayerPrefs.Load(value); }
        public static void Reset() => Engine.Reset();
    }

    public static class Time
    {
        internal static float now, fixedNow, delta;
        internal static bool inFixed;
        public static float time => inFixed ? fixedNow : now;
        public static float deltaTime => inFixed ? fixedDeltaTime : delta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame, phase;
        internal float until;
        internal bool done;
    }

    internal static class Engine
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        internal static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static (string name, AsyncOperation op)? sceneToLoad;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        static int phase;
        const int UpdatePhase = 0, FixedPhase = 1, EndPhase = 2;

        static GameObject holder;
        internal static Transform PrefabHolder
        {
            get
            {
                if (holder == null) holder = new GameObject("Prefabs") { active = false, dontDestroy = true };
                return holder.transform;
            }
        }

        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        // Calls a method by name (private ones too), as the engine's messages, Invoke and StartCoroutine(string) do; errors are logged, as the engine does.
        internal static object Call(MonoBehaviour b, string name, params object[] args)
        {
            var m = Method(b.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
            catch (Exception e) { Debug.LogError(e is TargetInvocationException t ? t.InnerException : e); }
            return null;
        }

        static void Send(MonoBehaviour b, string message, params object[] args)
        {
            if (Call(b, message, args) is IEnumerator e) StartCoroutine(b, e, null);
        }

        internal static void Sync(MonoBehaviour m)
        {
            if (building || m.destroyed || m.go == null) return;
            bool active = m.go.activeInHierarchy;
            if (active && !m.awoken) { m.awoken = true; Send(m, "Awake"); }
            bool live = m.m_Enabled && !m.destroyed && m.go.activeInHierarchy;
            if (live && !m.onEnabled) { m.onEnabled = true; Send(m, "OnEnable"); }
            else if (!live && m.onEnabled) { m.onEnabled = false; Send(m, "OnDisable"); }
            if (!active) StopCoroutines(c => c.owner == m);
        }

        internal static void SyncTree(GameObject g)
        {
            if (g == null) return;
            foreach (var c in g.components.ToArray()) if (c is MonoBehaviour m) Sync(m);
            foreach (Transform child in g.transform) SyncTree(child.gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) { Debug.LogError("Coroutine '" + name + "' couldn't be started!"); return null; }
            if (owner.go != null && !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, name = name };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { Finish(c); return; }
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); Finish(c); return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = top.Current;
                c.frame = Time.frameCount;
                c.phase = phase;
                c.until = c.wait is WaitForSeconds w ? Time.time + w.seconds : 0;
                return;
            }
        }

        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }
        internal static void StopCoroutines(Func<Coroutine, bool> which) { foreach (var c in coroutines.Where(which).ToList()) Finish(c); }

        static bool Ready(Coroutine c)
        {
            bool later = c.frame < Time.frameCount;
            switch (c.wait)
            {
                case WaitForFixedUpdate _: return phase == FixedPhase;
                case WaitForEndOfFrame _: return phase == EndPhase && (later || c.phase != EndPhase);
                case WaitForSeconds _: return phase == UpdatePhase && later && Time.time >= c.until;
                case AsyncOperation op: return phase == UpdatePhase && op.isDone;
                default: return phase == UpdatePhase && later;
            }
        }

        static void RunCoroutines(int p)
        {
            phase = p;
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed) Finish(c);
                else if (Ready(c)) Advance(c);
            }
            phase = UpdatePhase;
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || i.at > Time.time) continue;
                if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
                if (i.owner.destroyed) invokes.Remove(i);
                else Call(i.owner, i.method);
            }
        }

        static void RunStarts()
        {
            foreach (var m in behaviours.ToArray())
                if (m.onEnabled && !m.started && !m.destroyed) { m.started = true; Send(m, "Start"); }
        }

        static void Broadcast(string message)
        {
            foreach (var m in behaviours.ToArray())
                if (m.onEnabled && m.started && !m.destroyed) Send(m, message);
        }

        internal static List<T> Live<T>() where T : Behaviour =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).Where(c => c.enabled).ToList();

        // Trigger collisions: each collider is a box of its size around its object's position.
        static void Collisions()
        {
            // Unlike Unity, a pair needs no Rigidbody or trigger flag, the boxes ignore rotation,
            // and a pair that stops overlapping gets no OnTriggerExit; it only drops out of
            // touching, so a later overlap sends OnTriggerEnter again.
            var cols = Live<Collider>();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (a.go == b.go || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    string message = touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                    Tell(a, message, b);
                    Tell(b, message, a);
                }
            touching = now;
        }

        static void Tell(Collider to, string message, Collider other)
        {
            if (!to.enabled || to.destroyed || other.destroyed) return;
            foreach (var c in to.go.components.ToArray()) if (c is MonoBehaviour m && !m.destroyed) Send(m, message, other);
        }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 d = a.transform.position - b.transform.position, ea = a.Extents, eb = b.Extents;
            return Math.Abs(d.x) < ea.x + eb.x && Math.Abs(d.y) < ea.y + eb.y && Math.Abs(d.z) < ea.z + eb.z;
        }

        internal static void Step(float dt)
        {
            Time.frameCount++;
            Time.delta = dt * Time.timeScale;
            Time.now += Time.delta;
            while (posted.TryDequeue(out var work))
            {
                try { work(); } catch (Exception e) { Debug.LogError(e); }
            }
            RunStarts();
            // Fixed steps are caught up with no cap here, unlike Unity, which limits the catch-up
            // by Time.maximumDeltaTime; for example a Step of 0.1 with fixedDeltaTime 0.02 runs
            // five fixed steps, and a Step of 1 runs fifty.
            while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-5f)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                Time.inFixed = true;
                RunStarts();
                Broadcast("FixedUpdate");
                Collisions();
                RunCoroutines(FixedPhase);
                Time.inFixed = false;
            }
            RunStarts();
            // Step broadcasts only FixedUpdate and Update, with no LateUpdate, whereas Unity's
            // frame calls LateUpdate after Update and its coroutines.
            Broadcast("Update");
            foreach (var agent in Live<AI.NavMeshAgent>()) agent.Move(Time.deltaTime);
            RunCoroutines(UpdatePhase);
            RunInvokes();
            RunCoroutines(EndPhase);
            var due = pendingDestroy.Where(p => p.at <= Time.time).ToList();
            pendingDestroy.RemoveAll(p => p.at <= Time.time);
            foreach (var p in due) DestroyNow(p.obj);
            if (sceneToLoad != null)
            {
                var (name, op) = sceneToLoad.Value;
                sceneToLoad = null;
                LoadScene(name);
                // allowSceneActivation is never read: the scene is swapped and isDone set at the
                // end of the first Step after sceneToLoad is set, while Unity holds a load whose
                // allowSceneActivation is false short of activation.
                op.isDone = true;
            }
        }

        static void LoadScene(string name)
        {
            foreach (var g in objects.ToArray()) if (g.transform.parent == null && !g.dontDestroy) DestroyNow(g);
            if (scenes.TryGetValue(name, out var build))
            {
                building = true;
                try { build(); } catch (Exception e) { Debug.LogError(e); }
                finally { building = false; }
            }
            else Debug.LogWarning("Scene '" + name + "' has no builder: an empty scene.");
            foreach (var g in objects.ToArray()) if (g.transform.parent == null) SyncTree(g);
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.Dead(o) || o is Transform) return;
            var dying = o is GameObject g ? g.GetComponentsInChildren<Component>(true) : o is Component c ? new[] { c } : new Component[0];
            foreach (var m in dying.OfType<MonoBehaviour>())
            {
                if (m.onEnabled) { m.onEnabled = false; Send(m, "OnDisable"); }
                if (m.awoken) Send(m, "OnDestroy");
            }
            foreach (var d in dying)
            {
                d.destroyed = true;
                if (d is MonoBehaviour m)
                {
                    behaviours.Remove(m);
                    invokes.RemoveAll(i => i.owner == m);
                    StopCoroutines(x => x.owner == m);
                }
                if (d is Transform t) { t.gameObject.destroyed = true; objects.Remove(t.gameObject); }
                else if (o is Component) d.go.components.Remove(d);
            }
            if (o is GameObject root) root.transform.parent?.children.Remove(root.transform);
            o.destroyed = true;
        }

        internal static void Reset()
        {
            foreach (var g in objects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
            posted.Clear(); scenes.Clear(); prefabs.Clear(); touching.Clear();
            sceneToLoad = null;
            Time.now = Time.fixedNow = Time.delta = 0; Time.frameCount = 0; Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
            PlayerPrefs.Load(null);
            Input.Reset();
            EventSystem.current = new EventSystem();
        }
    }
}
