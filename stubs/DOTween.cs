// Replacement for DOTween (DG.Tweening), which can't be had here: tweens run on scaled time in
// StandIn.Engine's frames and end exactly on their end values. Only the members the scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, OutCubic, OutBack }

    public abstract class Tween
    {
        internal object target;
        internal Ease ease = Ease.OutQuad; // DOTween's default ease
        internal float duration, elapsed;
        internal bool killed, done;

        /// <summary>Sets the tween to where it is this many seconds after its start.</summary>
        internal abstract void Goto(float time);

        internal virtual IEnumerable<Tween> WithNested() { yield return this; }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> startup;
        Action<float> apply;

        /// <summary>startup reads the start value when the tween first runs and returns the setter
        /// of the eased progress.</summary>
        internal Tweener(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            DOTween.active.Add(this);
        }

        internal override void Goto(float time)
        {
            if (target is UnityEngine.Object unityObject && unityObject == null)
            {
                killed = true;
                return;
            }
            elapsed = Math.Min(time, duration);
            done = elapsed >= duration;
            apply ??= startup();
            apply(done ? 1f : Eased(elapsed / duration));
        }

        float Eased(float t) => ease switch
        {
            Ease.OutQuad => 1 - (1 - t) * (1 - t),
            Ease.OutCubic => 1 - (1 - t) * (1 - t) * (1 - t),
            Ease.OutBack => 1 + 2.70158f * (t - 1) * (t - 1) * (t - 1) + 1.70158f * (t - 1) * (t - 1),
            _ => t,
        };
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        float lastStart;

        internal Sequence() { DOTween.active.Add(this); }

        public Sequence Append(Tween tween) => Insert(duration, tween);
        public Sequence Join(Tween tween) => Insert(lastStart, tween);

        Sequence Insert(float at, Tween tween)
        {
            DOTween.active.Remove(tween);
            items.Add((at, tween));
            lastStart = at;
            duration = Math.Max(duration, at + tween.duration);
            return this;
        }

        internal override void Goto(float time)
        {
            elapsed = Math.Min(time, duration);
            done = elapsed >= duration;
            foreach (var (at, tween) in items.Where(item => item.at <= elapsed))
            {
                if (!tween.killed && !tween.done) { tween.Goto(elapsed - at); }
            }
        }

        internal override IEnumerable<Tween> WithNested() => base.WithNested().Concat(items.SelectMany(item => item.tween.WithNested()));
    }

    public static class DOTween
    {
        /// <summary>Playing tweens; a tween put into a sequence plays as part of it instead.</summary>
        internal static readonly List<Tween> active = new List<Tween>();

        public static Tweener To(Func<int> getter, Action<int> setter, int endValue, float duration) =>
            new Tweener(null, duration, () =>
            {
                int start = getter();
                return progress => setter(start + Mathf.RoundToInt((endValue - start) * progress));
            });

        public static Sequence Sequence() => new Sequence();

        public static int TotalPlayingTweens() => active.Count(tween => !tween.killed);

        internal static void Step(float deltaTime)
        {
            foreach (var tween in active.ToList())
            {
                if (!tween.killed) { tween.Goto(tween.elapsed + deltaTime); }
                if (tween.killed || tween.done) { active.Remove(tween); }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween { tween.ease = ease; return tween; }
        public static T SetTarget<T>(this T tween, object target) where T : Tween { tween.target = target; return tween; }
        /// <summary>Tweens play as soon as they are made, so this only hands the tween back.</summary>
        public static T Play<T>(this T tween) where T : Tween => tween;
    }

    public static class ShortcutExtensions
    {
        /// <summary>Kills the component's running tweens, also inside sequences; complete first sets
        /// them to their end.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            var running = DOTween.active.SelectMany(tween => tween.WithNested())
                .Where(tween => !tween.killed && !tween.done && ReferenceEquals(tween.target, target)).ToList();
            foreach (var tween in running)
            {
                if (complete) { tween.Goto(tween.duration); }
                tween.killed = true;
            }
            return running.Count;
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                var start = target.color;
                return progress => target.color = Color.LerpUnclamped(start, endValue, progress);
            });

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                var start = target.localScale;
                return progress => target.localScale = Vector3.LerpUnclamped(start, endValue, progress);
            });

        /// <summary>Shakes the scale by punch, vibrato times, backswings cut by elasticity, fading
        /// out to the scale it started from.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity) =>
            new Tweener(target, duration, () =>
            {
                var start = target.localScale;
                return progress =>
                {
                    float wave = Mathf.Sin(progress * Mathf.PI * vibrato);
                    target.localScale = start + punch * ((1 - progress) * (wave < 0 ? wave * elasticity : wave));
                };
            });
    }
}
