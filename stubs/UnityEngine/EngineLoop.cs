// The stand-in's frame driver (not a Unity type): a host (the example or a test) steps Unity's
// player loop with a given delta time. Order per frame: Start, FixedUpdate and physics, Start (of
// scripts new since), Update, coroutines, Invoke, LateUpdate, scene loading, end-of-frame
// coroutines, destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class Routine
        {
            public MonoBehaviour owner;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public IEnumerator root;
            public string methodName;
            public object waitingOn;
            public float resumeTime;
            public Coroutine handle;
            public bool done;
        }

        class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
            public bool cancelled;
        }

        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> delayedDestroy = new List<KeyValuePair<float, Object>>();
        internal static readonly List<Action<float>> physicsSteps = new List<Action<float>>();

        /// <summary>Exceptions thrown by scripts' messages during frames, logged as Unity does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static int FrameCount { get; private set; }
        public static bool InFrame { get; private set; }

        /// <summary>Destroys every object, clears scenes, time, input and pending work: a fresh player.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.All.ToArray())
                if (go.transform.parent == null) Object.DestroyNow(go);
            GameObject.All.Clear();
            routines.Clear(); invokes.Clear(); destroyQueue.Clear(); delayedDestroy.Clear();
            Exceptions.Clear();
            FrameCount = 0;
            Time.ResetClock();
            SceneManager.ResetScenes();
            foreach (var reset in resetHooks.ToArray()) reset();
        }

        static readonly List<Action> resetHooks = new List<Action>();
        /// <summary>Lets other stand-ins clear their own state on Reset.</summary>
        public static void OnReset(Action reset) { if (!resetHooks.Contains(reset)) resetHooks.Add(reset); }

        /// <summary>Runs one frame of deltaTime seconds (real time; scaled by Time.timeScale).</summary>
        public static void Step(float deltaTime)
        {
            InFrame = true;
            try
            {
                FrameCount++;
                Time.Advance(deltaTime);
                if (Time.deltaTime > 0f)
                {
                    // A script's Start comes before its first FixedUpdate too.
                    ForEachBehaviour(mb => { if (!mb.started) { mb.started = true; mb.CallMessage("Start"); } });
                    // FixedUpdate and the physics steps run once per frame with the whole scaled
                    // deltaTime, whereas Unity runs zero or more fixed steps of
                    // Time.fixedDeltaTime each frame to keep pace. For example, a 0.1 s frame
                    // gives one 0.1 s step here but about five 0.02 s steps in Unity with its
                    // default fixed step.
                    ForEachBehaviour(mb => mb.CallMessage("FixedUpdate"));
                    foreach (var step in physicsSteps.ToArray()) step(Time.deltaTime);
                    ResumeRoutines(r => r.waitingOn is WaitForFixedUpdate);
                }
                ForEachBehaviour(mb => { if (!mb.started) { mb.started = true; mb.CallMessage("Start"); } });
                ForEachBehaviour(mb => { if (mb.started) mb.CallMessage("Update"); });
                ResumeRoutines(r => !(r.waitingOn is WaitForEndOfFrame) && !(r.waitingOn is WaitForFixedUpdate));
                RunInvokes();
                ForEachBehaviour(mb => { if (mb.started) mb.CallMessage("LateUpdate"); });
                SceneManager.StepLoading();
                ResumeRoutines(r => r.waitingOn is WaitForEndOfFrame);
                for (int i = delayedDestroy.Count - 1; i >= 0; i--)
                    if (delayedDestroy[i].Key <= Time.time) { destroyQueue.Add(delayedDestroy[i].Value); delayedDestroy.RemoveAt(i); }
                FlushDestroyed();
            }
            finally { InFrame = false; }
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Run(int frames, float deltaTime)
        {
            for (int i = 0; i < frames; i++) Step(deltaTime);
        }

        /// <summary>Runs frames of deltaTime until the given real seconds have passed.</summary>
        public static void RunFor(float seconds, float deltaTime)
        {
            int frames = Mathf.CeilToInt(seconds / deltaTime - 0.0001f);
            Run(frames, deltaTime);
        }

        static void ForEachBehaviour(Action<MonoBehaviour> action)
        {
            foreach (var go in GameObject.All.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.ComponentsSnapshot())
                    if (c is MonoBehaviour mb && mb.enabled && mb.awoken && !mb.destroyed && go.activeInHierarchy) action(mb);
            }
        }

        internal static void LogException(Exception e) { Exceptions.Add(e); }

        // ---- destruction ----
        internal static void QueueDestroy(Object obj) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }
        internal static void DestroyLater(Object obj, float t) { delayedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj)); }
        static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var obj in batch) Object.DestroyNow(obj);
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var r = new Routine { owner = owner, root = routine, methodName = methodName };
            r.handle = new Coroutine();
            r.stack.Push(routine);
            routines.Add(r);
            Advance(r);
            return r.handle;
        }

        internal static void StopCoroutine(MonoBehaviour owner, object routine)
        {
            foreach (var r in routines.ToArray()) if (r.owner == owner && (ReferenceEquals(r.root, routine) || ReferenceEquals(r.handle, routine))) Finish(r);
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (var r in routines.ToArray())
                if (ReferenceEquals(r.owner, owner) && (methodName == null || r.methodName == methodName)) Finish(r);
        }

        static void Finish(Routine r)
        {
            r.done = true;
            r.handle.isDone = true;
            routines.Remove(r);
        }

        static bool Ready(Routine r)
        {
            object w = r.waitingOn;
            if (w == null) return true;
            if (w is WaitForSeconds ws) return Time.time >= r.resumeTime;
            if (w is Coroutine c) return c.isDone;
            if (w is AsyncOperation op) return op.isDone;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            return true;
        }

        static void ResumeRoutines(Func<Routine, bool> phase)
        {
            foreach (var r in routines.ToArray())
            {
                if (r.done || !phase(r) || !Ready(r)) continue;
                // A routine whose object was deactivated is ended only when its phase and wait
                // next come due, so its handle stays not done until then. Unity stops an object's
                // coroutines as soon as the object is deactivated.
                if (r.owner == null || !r.owner.gameObject.activeInHierarchy) { Finish(r); continue; }
                Advance(r);
            }
        }

        static void Advance(Routine r)
        {
            while (!r.done)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(r); return; }
                if (r.done) return;
                if (!more)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0) { Finish(r); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
                r.waitingOn = y;
                if (y is WaitForSeconds ws) r.resumeTime = Time.time + ws.seconds;
                else if (y is Coroutine || y is AsyncOperation || y is CustomYieldInstruction) { if (Ready(r)) { r.waitingOn = null; } }
                return;
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (var i in invokes) if (ReferenceEquals(i.owner, owner) && (method == null || i.method == method)) i.cancelled = true;
            invokes.RemoveAll(i => i.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Any(i => !i.cancelled && ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.OrderBy(i => i.time).ToArray())
            {
                if (inv.cancelled || inv.time > Time.time) continue;
                if (inv.owner == null) { inv.cancelled = true; continue; }
                if (inv.repeat > 0f) inv.time += inv.repeat; else inv.cancelled = true;
                if (!inv.owner.CallMessage(inv.method)) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
            }
            invokes.RemoveAll(i => i.cancelled);
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { internal bool isDone; }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        readonly float until;
        /// <summary>
        /// The end time is fixed here at construction on Time.unscaledTime, the stepped game clock,
        /// and later changes to waitTime are ignored. Unity counts real time instead and reads
        /// waitTime when the wait begins.
        /// </summary>
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.unscaledTime + time; }
        public override bool keepWaiting { get { return Time.unscaledTime < until; } }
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
}
