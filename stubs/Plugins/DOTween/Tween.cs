// Stand-in for the DOTween asset (DG.Tweening): tweens that move a value from its start to an end
// over time, advanced each frame of the engine stand-in's loop by a hidden runner object; delays,
// eases, scaled or unscaled time, start and complete callbacks, Kill and KillAll.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>Shapes of the progress curve; a tween is Linear unless SetEase changes it.</summary>
    public enum Ease { Linear, InOutQuart }

    /// <summary>Fast turns the short way to the end rotation; FastBeyond360 turns through the full difference of the Euler angles.</summary>
    public enum RotateMode { Fast, FastBeyond360 }

    /// <summary>How a path runs through its waypoints (here straight segments between them).</summary>
    public enum PathType { CatmullRom }

    /// <summary>How a path tween orients the target (here in full 3D).</summary>
    public enum PathMode { Full3D }

    /// <summary>A running tween: it waits its delay, then moves its value over its duration and completes.</summary>
    public abstract class Tween
    {
        internal float duration;
        internal float delay;
        internal bool isIndependentUpdate;
        internal Ease ease = Ease.Linear;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal bool active = true;
        internal int bornFrame;

        readonly UnityEngine.Object target;
        readonly bool hasTarget;
        float delayElapsed;
        float elapsed;
        bool started;

        internal Tween(UnityEngine.Object target, float duration)
        {
            this.target = target;
            hasTarget = !ReferenceEquals(target, null);
            this.duration = duration;
            TweenManager.Add(this);
        }

        /// <summary>Stops the tween; with complete it first jumps to the end and runs OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete && !TargetGone())
            {
                if (!Start()) return;
                Apply(1f);
                Finish();
                return;
            }
            active = false;
        }

        /// <summary>True from creation (its delay included) until it completes or is killed.</summary>
        public bool IsPlaying() { return active; }

        // Reads the start values and runs OnStart; false when OnStart killed the tween.
        bool Start()
        {
            if (started) return true;
            started = true;
            Begin();
            if (onStart != null) onStart();
            return active;
        }

        void Finish()
        {
            active = false;
            if (onComplete != null) onComplete();
        }

        bool TargetGone() { return hasTarget && target == null; }

        internal void Advance(float dt)
        {
            if (!active) return;
            if (TargetGone()) { active = false; return; }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            if (!Start()) return;
            elapsed += dt;
            bool done = elapsed >= duration - 1e-5f;
            float t = done || duration <= 0f ? 1f : elapsed / duration;
            Apply(Evaluate(ease, t));
            if (done && active) Finish();
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InOutQuart:
                    if (t < 0.5f) return 8f * t * t * t * t;
                    float u = -2f * t + 2f;
                    return 1f - u * u * u * u / 2f;
                default:
                    return t;
            }
        }

        /// <summary>Reads the start value when the tween starts (after its delay).</summary>
        internal abstract void Begin();
        /// <summary>Sets the value for the eased progress (0 at the start, 1 at the end).</summary>
        internal abstract void Apply(float progress);
    }

    /// <summary>A tween that drives one value through a start reader and a setter.</summary>
    public class Tweener : Tween
    {
        readonly System.Action begin;
        readonly Action<float> apply;
        internal float lookAhead = -1f;

        internal Tweener(UnityEngine.Object target, float duration, System.Action begin, Action<float> apply) : base(target, duration)
        {
            this.begin = begin;
            this.apply = apply;
        }

        internal override void Begin() { if (begin != null) begin(); }
        internal override void Apply(float progress) { if (apply != null) apply(progress); }
    }

    /// <summary>The chain settings; each returns the tween it was called on.</summary>
    public static class TweenSettingsExtensions
    {
        /// <summary>True: the tween runs on unscaled time, so it moves while Time.timeScale is 0.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>On a path tween: the target faces the point lookAhead (a share of the path) further on.</summary>
        public static T SetLookAt<T>(this T t, float lookAhead) where T : Tween
        {
            if (t is Tweener tweener) tweener.lookAhead = lookAhead;
            return t;
        }
    }

    /// <summary>Holds the live tweens and advances them from a hidden runner object each frame.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static TweenRunner runner;

        static TweenManager()
        {
            EngineLoop.OnReset(() => { tweens.Clear(); runner = null; });
        }

        internal static void Add(Tween t)
        {
            t.bornFrame = EngineLoop.FrameCount;
            tweens.Add(t);
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
        }

        // A tween made during a frame starts moving in the next one.
        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.bornFrame >= EngineLoop.FrameCount) continue;
                try { t.Advance(t.isIndependentUpdate ? unscaledDeltaTime : deltaTime); }
                catch (Exception e) { t.active = false; Debug.LogException(e); }
            }
            tweens.RemoveAll(t => !t.active);
        }

        internal static void KillAll(bool complete)
        {
            foreach (var t in tweens.ToArray()) t.Kill(complete);
            tweens.RemoveAll(t => !t.active);
        }
    }

    internal class TweenRunner : MonoBehaviour
    {
        void Update() { TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime); }
    }
}
