// Stand-in for DOTween (DG.Tweening), not DOTween's code: the tweens the app starts, moved from
// their current value to the target in the frame loop (UnityEngine.Loop.LateTick), eased out as
// DOTween eases by default, then the completion callback. A tween whose target is destroyed stops
// quietly.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal Object target;
        internal float duration, position;
        internal bool active = true, playing = true, started;
        internal Action capture;
        internal Action<float> apply;
        internal TweenCallback onComplete;
        public bool IsPlaying() => active && playing;
        public void Pause() => playing = false;
        public void Kill() => active = false;

        internal void Advance(float dt)
        {
            if (target is object && !target) { active = false; return; }
            if (!playing) return;
            if (!started) { started = true; capture?.Invoke(); }
            position = Math.Min(position + dt, duration);
            if (apply != null)
            {
                float k = duration > 0 ? position / duration : 1;
                apply(k * (2 - k));
            }
            if (position >= duration) { active = false; onComplete?.Invoke(); }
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
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
