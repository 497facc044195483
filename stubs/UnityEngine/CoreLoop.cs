// Stand-in for the Unity engine (UnityEngine): the player loop (messages by name, coroutines, Invoke), Time and the yield instructions.
// Engine is the stand-in's own driver, not Unity API: the start and the tests advance the loop with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// A handler added after Finish is never called in this stub, whereas Unity calls a handler
        /// added to an already finished operation at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Finish() { progress = 1f; isDone = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float resumeAt;
        internal int resumeFrame;
        internal bool done;
    }

    public static class Engine
    {
        internal sealed class InvokeEntry { public MonoBehaviour target; public string method; public float time, repeat; }

        public static float FrameTime = 0.02f;
        public static string DataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-data");
        public static bool QuitRequested { get; private set; }
        public static readonly List<string> Logs = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();
        public static event Action Resetting;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        /// Every live GameObject of the loaded scenes, active or not.
        public static IEnumerable<GameObject> SceneObjects => Objects.Where(go => go).ToArray();
        internal static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<GameObject> pendingWake = new List<GameObject>();
        internal static int Suspend, AssetDepth;
        internal static SceneData BuildingScene;
        internal static SceneData TargetScene => BuildingScene ?? SceneManager.ActiveData;

        public static void Log(string line)
        {
            Logs.Add(line);
            Console.WriteLine(line);
        }

        /// Objects made inside this scope are assets (prefabs): no scene, no messages; Instantiate clones them.
        public static IDisposable Assets() { AssetDepth++; return new Scope(() => AssetDepth--); }
        sealed class Scope : IDisposable { readonly Action end; public Scope(Action end) { this.end = end; } public void Dispose() => end(); }

        public static void RegisterScene(string name, Action build) => SceneManager.Registered.Add((name, build));

        public static void Advance(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f && !QuitRequested; t += FrameTime) Frame();
        }

        /// <summary>
        /// Every frame lasts exactly FrameTime, so deltaTime is always FrameTime times timeScale,
        /// whereas Unity measures the real length of each frame.
        /// </summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            SceneManager.Progress();
            foreach (var c in Live()) if (!c.started && c.Running) { c.started = true; Call(c, "Start", null); }
            float dt = Time.deltaTime;
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (var c in Live()) if (c.started && c.Running) Call(c, "FixedUpdate", null);
                Physics.Step();
                Time.deltaTime = dt;
            }
            foreach (var c in Live()) if (c.started && c.Running) Call(c, "Update", null);
            RunInvokes();
            RunCoroutines(false);
            foreach (var c in Live()) if (c.started && c.Running) Call(c, "LateUpdate", null);
            // WaitForEndOfFrame resumes here, after LateUpdate, with no rendering step, whereas
            // Unity resumes it after the frame has been rendered.
            RunCoroutines(true);
            Input.EndFrame();
            foreach (var d in destroyQueue.ToArray())
                if (d.time <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.obj); }
            SceneManager.LoadPending();
        }

        public static void Send(string message, params object[] args)
        {
            foreach (var c in Live()) if (c.Running) Call(c, message, args);
        }

        public static void Quit()
        {
            if (QuitRequested) return;
            Send("OnApplicationQuit");
            QuitRequested = true;
            // Then every object is disabled and destroyed: OnDisable, OnDestroy.
            foreach (var go in Objects.ToArray()) if (go && go.transform.parent == null) DestroyNow(go);
        }

        public static void Reset()
        {
            foreach (var go in Objects.ToArray()) if (go && go.transform.parent == null) DestroyNow(go);
            Objects.Clear(); Invokes.Clear(); coroutines.Clear(); destroyQueue.Clear(); pendingWake.Clear();
            Logs.Clear(); Errors.Clear();
            Suspend = 0; AssetDepth = 0; BuildingScene = null; QuitRequested = false;
            Time.time = Time.fixedTime = Time.unscaledTime = Time.deltaTime = 0; Time.frameCount = 0; Time.timeScale = 1f;
            SceneManager.Reset();
            Resetting?.Invoke();
        }

        static List<Component> Live()
        {
            var list = new List<Component>();
            foreach (var go in Objects.ToArray())
                if (go && go.activeInHierarchy)
                    foreach (var c in go.components.ToArray()) if (c && !(c is Transform)) list.Add(c);
            return list;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        /// Calls a message by name, private ones too, on the most derived class; true when it has one.
        internal static bool Call(Component target, string name, object[] args)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] use = ps.Length == 0 ? null : ps.Select((p, i) => args != null && i < args.Length ? args[i] : (p.HasDefaultValue ? p.DefaultValue : null)).ToArray();
            try
            {
                var result = m.Invoke(target, use);
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine, null);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return true;
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Log("[exception] " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static Component CreateComponent(Type type, GameObject go)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectField = go;
            go.components.Add(c);
            return c;
        }

        // Awake and OnEnable for what has become active; held back while a scene or a clone is being built.
        internal static void Woken(GameObject go)
        {
            pendingWake.Add(go);
            if (Suspend == 0) FlushWake();
        }

        static void Wake(GameObject go)
        {
            if (!go || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
            {
                if (!c || c is Transform) continue;
                if (!c.awoken) { c.awoken = true; Call(c, "Awake", null); }
                if (!c.enabledCalled && c.Running) { c.enabledCalled = true; Call(c, "OnEnable", null); }
            }
            foreach (var ch in go.transform.children.ToArray()) Wake(ch.gameObject);
        }

        internal static void FlushWake()
        {
            var list = pendingWake.ToArray();
            pendingWake.Clear();
            foreach (var g in list) Wake(g);
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now == was) return;
            if (now) Woken(go); else Sleep(go);
        }

        static void Sleep(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c && c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable", null); }
            coroutines.RemoveAll(co => co.owner != null && co.owner.gameObject == go);
            foreach (var ch in go.transform.children.ToArray()) if (ch.gameObject.activeSelf) Sleep(ch.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (Suspend > 0) { pendingWake.Add(b.gameObject); return; }
            if (b.enabled && !b.enabledCalled)
            {
                if (!b.awoken) { b.awoken = true; Call(b, "Awake", null); }
                b.enabledCalled = true; Call(b, "OnEnable", null);
            }
            else if (!b.enabled && b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable", null); }
        }

        internal static void ScheduleDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (var ch in go.transform.children.ToArray()) DestroyNow(ch.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                go.transform.parentField?.children.Remove(go.transform);
                go.destroyed = true;
                Objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) { DestroyComponent(c); c.gameObject.components.Remove(c); }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable", null); }
            if (c.awoken) Call(c, "OnDestroy", null);
            c.destroyed = true;
            coroutines.RemoveAll(co => co.owner == c);
            Invokes.RemoveAll(i => i.target == c);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat) =>
            Invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time, repeat = repeat });

        static void RunInvokes()
        {
            foreach (var i in Invokes.ToArray())
            {
                if (!i.target) { Invokes.Remove(i); continue; }
                if (!Invokes.Contains(i) || i.time > Time.time + 1e-5f) continue;
                if (i.repeat > 0) i.time += Math.Max(i.repeat, FrameTime); else Invokes.Remove(i);
                Call(i.target, i.method, null);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.Where(c => c.owner == owner && which(c)).ToArray()) { co.done = true; coroutines.Remove(co); }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || !coroutines.Contains(co)) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
                if ((co.waitingOn is WaitForEndOfFrame) != endOfFrame || !Ready(co)) continue;
                Step(co);
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitingOn)
            {
                case WaitForSeconds _: return Time.time + 1e-5f >= co.resumeAt;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return Time.frameCount >= co.resumeFrame;
            }
        }

        static void Step(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); more = false; co.stack.Clear(); break; }
                if (!more) { co.stack.Pop(); continue; }
                var y = top.Current;
                co.waitingOn = y;
                co.resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                else if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is Coroutine other && other.done || y is AsyncOperation op && op.isDone) continue;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }
    }
}
