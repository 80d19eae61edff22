// Small working replacement for DOTween, which NuGet does not serve: only the tweens that the game's
// scripts call. A tween moves its value linearly from where it is to the end value over its
// duration, as Engine.Frame steps it; DOKill stops a target's tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        readonly object target;
        readonly float duration;
        readonly Action<float> apply;
        float elapsed;

        internal Tween(object target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            running.Add(this);
        }

        /// <summary>
        /// Tweens advance only when Engine.Frame calls Step in this stub, not on an update loop of
        /// their own as in DOTween.
        /// </summary>
        internal static void Step(float seconds)
        {
            foreach (Tween tween in running.ToArray())
            {
                tween.elapsed += seconds;
                // Progress is linear in this stub, unlike DOTween, whose default ease is OutQuad.
                float progress = tween.duration > 0 ? Math.Min(1, tween.elapsed / tween.duration) : 1;
                tween.apply(progress);
                if (progress >= 1)
                {
                    running.Remove(tween);
                }
            }
        }

        internal static int Kill(object target, bool complete)
        {
            List<Tween> killed = running.FindAll(tween => tween.target == target);
            foreach (Tween tween in killed)
            {
                if (complete)
                {
                    tween.apply(1);
                }
                running.Remove(tween);
            }
            return killed.Count;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.position;
            return new Tween(target, duration, progress => target.position = Vector3.Lerp(start, endValue, progress));
        }

        public static Tween DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 start = target.localScale;
            Vector3 end = new Vector3(endValue, endValue, endValue);
            return new Tween(target, duration, progress => target.localScale = Vector3.Lerp(start, end, progress));
        }

        public static int DOKill(this Component target, bool complete = false) => Tween.Kill(target, complete);
    }

    public static class ShortcutExtensions43
    {
        public static Tween DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float start = target.color.a;
            return new Tween(target, duration, progress =>
                target.color = new Color(target.color.r, target.color.g, target.color.b, start + (endValue - start) * progress));
        }
    }
}
