// Stand-in for the Unity engine (not Unity's code): the frame loop, Time, coroutines and their
// yield instructions. Loop is the stand-in's own entry: the host and the tests call Step, RunFor
// and RunUntil to run frames.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Loop
    {
        /// <summary>Game seconds of one frame.</summary>
        public static float FrameTime = 1f / 30;
        /// <summary>When set, each frame waits for real time to pass, as on a device (always while a request is under way).</summary>
        public static bool RealTime;
        /// <summary>Work that other threads (HTTP, the host's input) hand to the frame loop.</summary>
        public static readonly ConcurrentQueue<Action> MainThread = new ConcurrentQueue<Action>();
        /// <summary>Called once a frame after LateUpdate (the tween engine hooks in here).</summary>
        public static event Action LateTick;
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<(double at, Action act)> timers = new List<(double, Action)>();
        internal static int pendingIO;
        public static bool Quit { get; set; }
        /// <summary>True while a web request is under way.</summary>
        public static bool Busy => pendingIO > 0;

        internal static void After(float seconds, Action act) => timers.Add((Time.timeAsDouble + seconds, act));

        public static void Step()
        {
            var started = DateTime.UtcNow;
            Time.Advance(FrameTime);
            while (MainThread.TryDequeue(out var a)) Safe(a);
            SceneManager.RunPending();
            var behaviours = Lifecycle.live.ToArray();
            foreach (var b in behaviours)
                if (b && !b.started && b.isActiveAndEnabled) { b.started = true; Lifecycle.Call(b, "Start"); }
            foreach (var b in behaviours) if (b && b.started && b.isActiveAndEnabled) Lifecycle.Call(b, "FixedUpdate");
            foreach (var b in behaviours) if (b && b.started && b.isActiveAndEnabled) Lifecycle.Call(b, "Update");
            foreach (var mb in behaviours.OfType<MonoBehaviour>())
            {
                foreach (var co in mb.coroutines.ToArray()) if (mb) co.Tick(false);
                for (int i = 0; mb && i < mb.invokes.Count; i++)
                {
                    var inv = mb.invokes[i];
                    if (inv.at > Time.timeAsDouble) continue;
                    if (inv.repeat > 0) mb.invokes[i] = (inv.method, inv.at + inv.repeat, inv.repeat);
                    else mb.invokes.RemoveAt(i--);
                    Lifecycle.Call(mb, inv.method);
                }
            }
            foreach (var t in timers.Where(t => t.at <= Time.timeAsDouble).ToArray()) { timers.Remove(t); Safe(t.act); }
            foreach (var b in behaviours) if (b && b.started && b.isActiveAndEnabled) Lifecycle.Call(b, "LateUpdate");
            Safe(() => LateTick?.Invoke());
            foreach (var mb in behaviours.OfType<MonoBehaviour>())
                foreach (var co in mb.coroutines.ToArray()) if (mb) co.Tick(true);
            foreach (var o in pendingDestroy.ToArray()) Object.DestroyImmediate(o);
            pendingDestroy.Clear();
            var wait = TimeSpan.FromSeconds(FrameTime) - (DateTime.UtcNow - started);
            // While a request is under way game time keeps to real time, so the network is no faster
            // than on a device.
            if ((RealTime || pendingIO > 0) && wait > TimeSpan.Zero) Thread.Sleep(wait);
        }

        /// <summary>Runs frames until the condition holds; false when maxSeconds of game time pass first.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 60)
        {
            double end = Time.timeAsDouble + maxSeconds;
            while (!condition())
            {
                if (Time.timeAsDouble >= end || Quit) return false;
                Step();
            }
            return true;
        }

        public static void RunFor(float seconds) => RunUntil(() => false, seconds);

        static void Safe(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static double timeAsDouble { get; private set; }
        public static float time => (float)timeAsDouble;
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt * timeScale;
            timeAsDouble += deltaTime;
            frameCount++;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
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
        public event Action<AsyncOperation> completed;
        internal void Finish() { isDone = true; completed?.Invoke(this); }
    }

    /// <summary>A running coroutine: a stack of nested enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitFor;
        double waitUntil;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        internal void Tick(bool endOfFrame)
        {
            if (done || (waitFor is WaitForEndOfFrame) != endOfFrame) return;
            switch (waitFor)
            {
                case WaitForSeconds _ when Time.timeAsDouble < waitUntil: return;
                case Coroutine c when !c.done: return;
                case AsyncOperation op when !op.isDone: return;
                case CustomYieldInstruction cy when cy.keepWaiting: return;
            }
            Step();
        }

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; stack.Clear(); }
                if (done) return;
                if (!more)
                {
                    if (stack.Count > 0) stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                waitFor = top.Current;
                if (waitFor is WaitForSeconds w) waitUntil = Time.timeAsDouble + w.seconds;
                else if (waitFor is IEnumerator inner && !(waitFor is CustomYieldInstruction)) { stack.Push(inner); continue; }
                return;
            }
        }
    }
}
