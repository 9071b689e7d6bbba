// Stands in for DOTween (DG.Tweening): a small replacement whose tweens move their value each frame over scaled time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only two eases exist here, while DOTween offers many; Step treats every ease but Linear as
    /// OutQuad, k*(2-k).
    /// </summary>
    public enum Ease { Linear, OutQuad }

    public abstract class Tween
    {
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
    }

    public class Tweener : Tween
    {
        static readonly List<Tweener> running = new List<Tweener>();
        static Tweener() { Engine.FrameTick += () => { foreach (Tweener t in running.ToArray()) t.Step(); }; }

        readonly float duration;
        readonly Func<Action<float>> startup;
        Action<float> apply;
        float elapsed;

        // startup reads the start value when the tween starts and gives the setter for an eased 0..1 fraction.
        internal Tweener(float duration, Func<Action<float>> startup)
        {
            this.duration = duration;
            this.startup = startup;
            running.Add(this);
        }

        void Step()
        {
            if (apply == null) apply = startup();
            elapsed += Time.deltaTime;
            float k = duration <= 0f ? 1f : Math.Min(1f, elapsed / duration);
            apply(ease == Ease.Linear ? k : k * (2f - k));
            if (k < 1f) return;
            running.Remove(this);
            if (onComplete != null) onComplete();
        }

        internal static float Lerp(float from, float to, float k) { return k >= 1f ? to : from + (to - from) * k; }
    }

    public static class DOTween
    {
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return new Tweener(duration, () => {
                Color from = getter();
                return k => { Color c = getter(); c.a = Tweener.Lerp(from.a, endValue, k); setter(c); };
            });
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return new Tweener(duration, () => {
                float from = target.position.x;
                return k => { Vector3 p = target.position; p.x = Tweener.Lerp(from, endValue, k); target.position = p; };
            });
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return new Tweener(duration, () => {
                float from = target.volume;
                return k => target.volume = Tweener.Lerp(from, endValue, k);
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
