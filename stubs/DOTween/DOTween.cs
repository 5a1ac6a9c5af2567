// Stand-in for DOTween (DG.Tweening), not DOTween's code: the tweens the app starts, moved from
// their current value to the target in the frame loop (UnityEngine.Loop.LateTick), with the
// delay, loops, ease and callbacks the callers use. A tween whose target is destroyed stops quietly.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad }
    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal Object target;
        internal float duration, delay, delayLeft, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool active = true, playing = true, started;
        internal Action capture;
        internal Action<float> apply;
        internal TweenCallback onStart, onUpdate, onComplete;
        public object id;

        public bool IsActive() => active;
        public bool IsPlaying() => active && playing;
        public void Pause() => playing = false;
        public void Play() => playing = true;
        public void Restart()
        {
            position = 0;
            delayLeft = delay;
            playing = true;
            if (!active) { active = true; if (!DOTween.tweens.Contains(this)) DOTween.tweens.Add(this); }
            if (started) Apply();
        }
        public void Kill(bool complete = false)
        {
            if (!active) return;
            active = false;
            if (complete) Finish();
        }

        float End => loops < 0 ? float.MaxValue : duration * loops;

        internal void Advance(float dt)
        {
            if (target is object && !target) { active = false; return; }
            if (!playing) return;
            if (delayLeft > 0)
            {
                delayLeft -= dt;
                if (delayLeft > 0) return;
                dt = -delayLeft;
            }
            if (!started) { started = true; capture?.Invoke(); onStart?.Invoke(); }
            position = Math.Min(position + dt, End);
            Apply();
            onUpdate?.Invoke();
            if (position >= End) { active = false; onComplete?.Invoke(); }
        }

        void Finish()
        {
            if (!started) { started = true; capture?.Invoke(); }
            position = loops < 0 ? duration : End;
            Apply();
            onComplete?.Invoke();
        }

        void Apply()
        {
            if (apply == null) return;
            float k = 1;
            if (duration > 0)
            {
                int loop = (int)(position / duration);
                k = position / duration - loop;
                if (loop > 0 && k == 0) { loop--; k = 1; }
                if (loopType == LoopType.Yoyo && loop % 2 == 1) k = 1 - k;
            }
            switch (ease)
            {
                case Ease.InQuad: k = k * k; break;
                case Ease.OutQuad: k = k * (2 - k); break;
                case Ease.InOutQuad: k = k < 0.5f ? 2 * k * k : 1 - 2 * (1 - k) * (1 - k); break;
            }
            apply(k);
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static DOTween() { Loop.LateTick += Update; }

        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                try { if (t.active) t.Advance(Time.deltaTime); }
                catch (Exception e) { t.active = false; Debug.LogException(e); }
            }
            tweens.RemoveAll(t => !t.active);
        }

        /// <summary>Tweens a value of target from its value when the tween starts to end.</summary>
        internal static Tweener To<T>(Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T from = default;
            var t = new Tweener { target = target, duration = duration };
            if (get != null) { t.capture = () => from = get(); t.apply = k => set(lerp(from, end, k)); }
            tweens.Add(t);
            return t;
        }

        /// <summary>A tween that moves nothing: a timer of duration seconds bound to target.</summary>
        internal static Tweener Timer(Object target, float duration) => To<int>(target, null, null, 0, duration, null);
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOColor(this Graphic g, Color end, float duration) =>
            DOTween.To(g, () => g.color, c => g.color = c, end, duration, Color.Lerp);
        public static Tweener DOFade(this Graphic g, float end, float duration) =>
            DOTween.To(g, () => g.color.a, a => g.color.a = a, end, duration, Mathf.Lerp);
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = t.delayLeft = delay;
            return t;
        }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
    }
}
