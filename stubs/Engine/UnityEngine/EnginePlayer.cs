// Stand-in for Unity's player loop: runs the frames over simulated time, delivers the messages
// (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy) by
// reflection, steps coroutines and invokes, and ends destroyed objects at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EnginePlayer
    {
        /// <summary>Simulated seconds a frame lasts.</summary>
        public static float FrameTime = 1f / 30f;
        /// <summary>True while the host builds prefabs: objects made then are assets that never run.</summary>
        public static bool BuildingAssets;

        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Scheduled> scheduled = new List<Scheduled>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<Behaviour> deferred = new List<Behaviour>();
        static int deferDepth;
        internal static readonly List<Action> frameStartActions = new List<Action>();
        internal static readonly List<Func<bool>> pendingWork = new List<Func<bool>>();

        class Scheduled { public float at; public float repeat; public Action action; public MonoBehaviour owner; public string method; }

        /// <summary>Objects created inside the returned scope get Awake/OnEnable only when it ends, after their fields are set.</summary>
        public static IDisposable DeferAwake() { deferDepth++; return new Scope(); }
        sealed class Scope : IDisposable
        {
            bool done;
            public void Dispose()
            {
                if (done) return;
                done = true;
                if (--deferDepth > 0) return;
                var list = deferred.ToList();
                deferred.Clear();
                foreach (var b in list) if (!b.destroyed && b.go.Live) Awaken(b);
            }
        }

        /// <summary>Runs a builder of prefabs: what it makes is kept as assets for Instantiate and Resources.</summary>
        public static T BuildAsset<T>(Func<T> build)
        {
            bool was = BuildingAssets;
            BuildingAssets = true;
            try { return build(); } finally { BuildingAssets = was; }
        }

        internal static void Added(Component c)
        {
            if (!(c is Behaviour b) || c.go.isAsset) return;
            if (deferDepth > 0) { deferred.Add(b); return; }
            if (c.go.activeInHierarchy) Awaken(b);
        }

        static void Awaken(Behaviour b)
        {
            if (b.awoken || b.destroyed) return;
            b.awoken = true;
            Message(b, "Awake", null);
            if (b.enabled && !b.destroyed && b.go.activeInHierarchy) Message(b, "OnEnable", null);
        }

        internal static void HierarchyActivated(GameObject go)
        {
            foreach (var b in go.GetComponentsInChildren<Behaviour>(false))
            {
                if (!b.awoken) { if (deferDepth > 0) deferred.Add(b); else Awaken(b); }
                else if (b.enabled) Message(b, "OnEnable", null);
            }
        }

        internal static void HierarchyDeactivated(GameObject go)
        {
            var all = new List<Behaviour>();
            Collect(go, all);
            foreach (var b in all)
            {
                if (b is MonoBehaviour mb) StopCoroutines(mb, c => true);
                if (b.awoken && b.enabled) Message(b, "OnDisable", null);
            }
        }
        static void Collect(GameObject go, List<Behaviour> list)
        {
            list.AddRange(go.components.OfType<Behaviour>());
            foreach (Transform t in go.transform) if (t.gameObject.activeSelf) Collect(t.gameObject, list);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                methods[(type, name)] = m;
                return m;
            }
        }

        /// <summary>Calls the named message on a behaviour if it declares one; exceptions are logged as Unity does.</summary>
        public static bool Message(Behaviour b, string name, object arg)
        {
            var m = FindMethod(b.GetType(), name);
            if (m == null) return false;
            try
            {
                var ps = m.GetParameters();
                var result = m.Invoke(b, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
                if (result is IEnumerator e && b is MonoBehaviour mb && !b.destroyed) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            return true;
        }

        internal static void QueueDestroy(Object o) { destroyQueue.Add(o); }
        internal static void Schedule(float at, Action a) { scheduled.Add(new Scheduled { at = at, repeat = -1f, action = a }); }

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat)
        {
            scheduled.Add(new Scheduled { at = Time.time + delay, repeat = repeat, owner = mb, method = method });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            scheduled.RemoveAll(s => s.owner == (object)mb && (method == null || s.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return scheduled.Any(s => s.owner == (object)mb && (method == null || s.method == method));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, methodName = MethodNameOf(routine) };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }
        static string MethodNameOf(IEnumerator e)
        {
            string n = e.GetType().Name;
            int a = n.IndexOf('<'), b = n.IndexOf('>');
            return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner && match(c)).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitingOn)
            {
                case null: return c.steppedFrame != Time.frameCount;
                case WaitForSeconds _: return Time.time >= c.resumeAt;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= c.resumeAt;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                // WaitForFixedUpdate and WaitForEndOfFrame end up here and act like yield null:
                // they resume on the next frame, after Update. Unity resumes them after the
                // physics step or at the end of the same frame.
                default: return c.steppedFrame != Time.frameCount;
            }
        }

        static void Advance(Coroutine c)
        {
            c.steppedFrame = Time.frameCount;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(c); return; }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                c.waitingOn = y;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                if (y is WaitForSecondsRealtime wr) c.resumeAt = Time.realtimeSinceStartup + wr.waitTime;
                return;
            }
        }
        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

        /// <summary>True while a web request or a scene load is still under way.</summary>
        public static bool Busy { get { return pendingWork.Any(p => p()); } }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            Time.Advance(FrameTime);
            foreach (var a in frameStartActions.ToList())
            {
                try { a(); } catch (Exception ex) { Debug.LogException(ex); }
            }
            var behaviours = new List<Behaviour>();
            foreach (var go in GameObject.all.ToList())
                if (go.Live) behaviours.AddRange(go.components.OfType<Behaviour>());

            foreach (var b in behaviours)
                if (Runs(b) && !b.started) { b.started = true; Message(b, "Start", null); }
            // FixedUpdate runs exactly once per frame here. Unity runs it zero or more times per
            // frame to keep a fixed timestep (Time.fixedDeltaTime).
            foreach (var b in behaviours) if (Runs(b) && b.started) Message(b, "FixedUpdate", null);
            foreach (var b in behaviours) if (Runs(b) && b.started) Message(b, "Update", null);

            foreach (var s in scheduled.Where(s => s.at <= Time.time).OrderBy(s => s.at).ToList())
            {
                if (!scheduled.Contains(s)) continue;
                if (s.repeat > 0f) s.at += s.repeat; else scheduled.Remove(s);
                if (s.action != null) s.action();
                else if (s.owner != null && s.owner.isActiveAndEnabled) Message(s.owner, s.method, null);
                else if (s.owner == null) scheduled.Remove(s);
            }

            foreach (var c in coroutines.ToList())
            {
                if (c.done) continue;
                if (c.owner == null) { Finish(c); continue; }
                if (Ready(c)) Advance(c);
            }

            foreach (var b in behaviours) if (Runs(b) && b.started) Message(b, "LateUpdate", null);
            GUI.BeginFrame();
            // OnGUI is sent once per frame here. Unity sends it several times a frame, once per
            // GUI event such as Layout and Repaint.
            foreach (var b in behaviours) if (Runs(b) && b.started) Message(b, "OnGUI", null);

            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (var o in list) o.DestroyNow();
            }
        }
        static bool Runs(Behaviour b) { return !b.destroyed && b.enabled && b.go.activeInHierarchy; }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void Run(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end) Frame();
        }

        /// <summary>Runs frames until no web request or scene load has been pending for the given simulated seconds.</summary>
        public static void RunUntilIdle(float thenSeconds = 2f, float maxSeconds = 600f)
        {
            float limit = Time.time + maxSeconds, idleSince = Time.time;
            while (Time.time < limit)
            {
                bool busy = Busy;
                if (busy) Networking.UnityWebRequest.WaitForAny(50);
                else if (Time.time - idleSince >= thenSeconds) return;
                Frame();
                if (busy) idleSince = Time.time;
            }
        }

        /// <summary>Sends OnApplicationPause to every running behaviour, as the player does when the app goes to the background and back.</summary>
        public static void Pause(bool paused)
        {
            foreach (var go in GameObject.all.ToList())
                if (go.Live) foreach (var b in go.components.OfType<Behaviour>().ToList()) Message(b, "OnApplicationPause", paused);
        }

        /// <summary>Destroys every object and forgets all state, for a fresh start (tests).</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.all.ToList()) if (!go.destroyed && go.transform.parent == null) go.DestroyNow();
            coroutines.Clear(); scheduled.Clear(); destroyQueue.Clear();
            SceneManagement.SceneManager.Reset();
            Time.Reset();
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float resumeAt;
        internal int steppedFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        /// <summary>
        /// Always false in this stub. In Unity it stays true until the real-time wait has passed.
        /// Here the wait is kept by Ready, which compares realtimeSinceStartup with the resume time
        /// that Advance sets, so it holds only inside coroutines that EnginePlayer runs.
        /// </summary>
        public override bool keepWaiting { get { return false; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone { get { return done; } }
        /// <summary>
        /// Only 0 or 1 here, while Unity reports the fraction done as the operation runs.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        public bool allowSceneActivation = true;
        public int priority;
        Action<AsyncOperation> onCompleted;
        public event Action<AsyncOperation> completed
        {
            add { if (done) value(this); else onCompleted += value; }
            remove { onCompleted -= value; }
        }
        internal void Complete()
        {
            done = true;
            var handlers = onCompleted;
            onCompleted = null;
            if (handlers == null) return;
            foreach (Action<AsyncOperation> h in handlers.GetInvocationList())
            {
                try { h(this); } catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }
}
