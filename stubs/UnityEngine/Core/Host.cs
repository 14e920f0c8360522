// Stand-in of the Unity engine written for this project: frame loop, lifecycle messages, coroutines, Destroy, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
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
        internal IEnumerator routine;
        internal bool finished, endOfFrame;
        internal int readyFrame;
        internal double wakeTime;
        internal Coroutine waitingOn;
        internal List<Coroutine> waiters;
    }

    /// <summary>Drives the engine stand-in: the host calls these instead of the Unity player loop.</summary>
    public static class Host
    {
        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;
        public static void Step() => Engine.Step();
        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Engine.Step(); }
        public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds / Engine.Dt - 1e-4));
        public static void Reset() => Engine.Reset();
        public static List<GameObject> Roots() => Engine.objects.FindAll(g => !g.destroyed && g.tr.par == null);
        public static void Message(GameObject go, string method)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.en && !mb.destroyed) Engine.Send(mb, method);
        }
        public static void KeyDown(KeyCode k) => Input.Press(k, true);
        public static void KeyUp(KeyCode k) => Input.Press(k, false);
        public static void LoadScene(string name) { SceneManagement.SceneManager.LoadScene(name); Engine.Step(); }
    }

    static class Engine
    {
        /// <summary>
        /// Every Step advances time by exactly this amount, so each frame runs exactly one
        /// FixedUpdate pass; in Unity the frame time varies, and a frame may run zero or several
        /// fixed steps.
        /// </summary>
        internal const double Dt = 0.02;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene;
        internal static double time, fixedTime;
        internal static int frame;
        static readonly LoopContext context = new LoopContext();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(GameObject g) => objects.Add(g);

        internal static void Added(MonoBehaviour mb, bool wake)
        {
            behaviours.Add(mb);
            if (wake && mb.go.activeInHierarchy) Awake(mb);
        }

        static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            // Awake is the only activation message the engine loop sends: OnEnable and OnDisable
            // never reach scripts here, whereas Unity sends them whenever a script becomes enabled
            // or disabled.
            Send(mb, "Awake");
        }

        internal static void Wake(GameObject g)
        {
            if (g.destroyed || !g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour mb && g.activeInHierarchy) Awake(mb);
            foreach (var ch in g.tr.children.ToArray()) Wake(ch.go);
        }

        internal static void ActivityChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (now && !was) Wake(g);
            else if (was && !now) StopCoroutines(c => !c.owner.go.activeInHierarchy);
        }

        // The parameterless method of that name, looked up from the most derived class (private ones included), as Unity's messages.
        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                    if (mi.Name == name && !mi.IsAbstract && !mi.ContainsGenericParameters && mi.GetParameters().Length == 0) { m = mi; break; }
            return methods[(type, name)] = m;
        }

        internal static void Send(MonoBehaviour mb, string name)
        {
            var m = Method(mb.GetType(), name);
            if (m == null) return;
            // A message method that returns IEnumerator, such as a coroutine Start, is called
            // without iterating its result, so none of its body runs; Unity starts such a Start as
            // a coroutine.
            try { m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Log(e.InnerException); }
        }

        internal static void Log(Exception e) => Debug.LogError(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e);

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.awoken && b.en && b.go.activeInHierarchy;
        static void EnsureStarted(MonoBehaviour b)
        {
            if (b.started || !Runs(b)) return;
            b.started = true;
            Send(b, "Start");
        }

        internal static void Step()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Input.BeginFrame();
            frame++;
            time += Dt;
            behaviours.RemoveAll(b => b.destroyed);
            foreach (var b in behaviours.ToArray()) EnsureStarted(b);
            while (fixedTime + Dt <= time + 1e-9)
            {
                fixedTime += Dt;
                foreach (var b in behaviours.ToArray())
                    if (Runs(b)) { EnsureStarted(b); if (Runs(b)) Send(b, "FixedUpdate"); }
            }
            foreach (var b in behaviours.ToArray())
                if (Runs(b)) { EnsureStarted(b); if (Runs(b)) Send(b, "Update"); }
            foreach (var c in coroutines.ToArray())
                if (!c.finished && c.waitingOn == null && !c.endOfFrame && frame >= c.readyFrame && time + 1e-6 >= c.wakeTime) Advance(c);
            context.Pump();
            foreach (var c in coroutines.ToArray())
                if (!c.finished && c.endOfFrame) Advance(c);
            FlushDestroys();
            if (pendingScene != null)
            {
                string n = pendingScene;
                pendingScene = null;
                if (!scenes.TryGetValue(n, out var build)) Debug.LogError("No scene named " + n + " is registered; nothing loaded.");
                else
                {
                    // Every object is destroyed on a scene load here, whereas Unity keeps those
                    // marked with DontDestroyOnLoad.
                    foreach (var g in objects.ToArray()) DestroyNow(g);
                    build();
                    FlushDestroys();
                }
            }
            Input.EndFrame();
        }

        internal static void Reset()
        {
            foreach (var g in objects.ToArray()) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear();
            pendingScene = null;
            time = fixedTime = 0; frame = 0;
            Input.Clear();
            context.Clear();
        }

        internal static void Destroy(Object o)
        {
            if (Object.Alive(o) && !destroyQueue.Contains(o)) destroyQueue.Add(o);
        }

        static void FlushDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                var a = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in a) DestroyNow(o);
            }
        }

        /// <summary>
        /// No OnDestroy is sent in this stub; Unity sends it to destroyed scripts whose object had
        /// been active.
        /// </summary>
        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var ch in g.tr.children.ToArray()) DestroyNow(ch.go);
                g.tr.par?.children.Remove(g.tr);
                foreach (var c in g.components) c.destroyed = true;
                g.destroyed = true;
                objects.Remove(g);
            }
            else if (o is Component c)
            {
                // Destroying a Transform is ignored silently here; Unity refuses it with an error.
                if (c is Transform) return;
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
            StopCoroutines(c => c.owner.destroyed);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (mb.destroyed || !mb.go.activeInHierarchy)
            {
                Debug.LogError("No coroutine started on " + mb.name + ": it is inactive or destroyed.");
                return null;
            }
            var c = new Coroutine { owner = mb, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (var c in coroutines) if (which(c)) c.finished = true;
            coroutines.RemoveAll(c => c.finished);
        }

        static void Advance(Coroutine c)
        {
            c.waitingOn = null; c.endOfFrame = false; c.wakeTime = 0; c.readyFrame = frame + 1;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Log(e); more = false; }
            if (c.finished) return;
            if (!more)
            {
                c.finished = true;
                coroutines.Remove(c);
                if (c.waiters != null) foreach (var w in c.waiters.ToArray()) if (!w.finished && w.waitingOn == c) Advance(w);
                return;
            }
            object y = c.routine.Current;
            if (y is IEnumerator nested) y = StartCoroutine(c.owner, nested);
            if (y is WaitForSeconds ws) c.wakeTime = time + ws.seconds;
            else if (y is WaitForEndOfFrame) c.endOfFrame = true;
            else if (y is Coroutine co && !co.finished)
            {
                c.waitingOn = co;
                (co.waiters = co.waiters ?? new List<Coroutine>()).Add(c);
            }
        }
    }

    sealed class LoopContext : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
        int operations;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue) { queue.Enqueue((d, state)); Monitor.PulseAll(queue); }
        }
        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
            lock (queue) Monitor.PulseAll(queue);
        }

        // Runs posted callbacks; while an async void method is still pending, waits (bounded) for its continuation.
        internal void Pump()
        {
            while (true)
            {
                (SendOrPostCallback d, object s) item;
                lock (queue)
                {
                    if (queue.Count == 0)
                    {
                        // Waits up to two seconds at a time for a posted continuation while async
                        // operations count as pending; Unity's own synchronization context never
                        // waits and instead runs posted work once per frame.
                        if (Volatile.Read(ref operations) <= 0 || !Monitor.Wait(queue, 2000)) return;
                        continue;
                    }
                    item = queue.Dequeue();
                }
                try { item.d(item.s); }
                catch (Exception e) { Engine.Log(e); }
            }
        }

        internal void Clear()
        {
            lock (queue) queue.Clear();
            operations = 0;
        }
    }
}
