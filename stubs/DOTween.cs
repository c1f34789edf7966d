// Stand-in for the DOTween library (DG.Tweening), which NuGet does not serve: tweens of a transform's
// scale, rotation and local y and of a RectTransform's size, eased, advanced by the engine stand-in's
// frames. A tween ends exactly on its target, then calls OnComplete; one whose object was destroyed
// stops without calling it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { OutQuad, InBack, OutBack, OutElastic }

    public class Tweener
    {
        internal static readonly List<Tweener> running = new List<Tweener>();

        readonly Component target;
        readonly float duration;
        readonly Action<float> apply;
        float elapsed;
        Ease ease = Ease.OutQuad;
        Action onComplete;

        internal Tweener(Component target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            running.Add(this);
        }

        public Tweener SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tweener OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        internal static void UpdateAll(float deltaTime)
        {
            foreach (Tweener tween in running.ToArray())
            {
                if (tween.target == null)
                {
                    running.Remove(tween);
                    continue;
                }
                tween.elapsed += deltaTime;
                if (tween.elapsed < tween.duration)
                {
                    tween.apply(tween.Eased(tween.elapsed / tween.duration));
                    continue;
                }
                running.Remove(tween);
                tween.apply(1);
                if (tween.onComplete != null)
                {
                    tween.onComplete();
                }
            }
        }

        float Eased(float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.InBack:
                    return t * t * ((s + 1) * t - s);
                case Ease.OutBack:
                    t -= 1;
                    return t * t * ((s + 1) * t + s) + 1;
                case Ease.OutElastic:
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3) + 1);
                default:
                    return t * (2 - t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        // Exact at t = 1, so a tween ends on its target.
        static Vector3 Lerp(Vector3 from, Vector3 to, float t)
        {
            return from * (1 - t) + to * t;
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localScale;
            return new Tweener(target, duration, t => target.localScale = Lerp(from, endValue, t));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            // Each Euler angle is lerped straight from start to end, so 0 to 270 turns through 270
            // degrees; DOTween's default rotate mode takes the shorter way, here -90.
            Vector3 from = target.localRotation.eulerAngles;
            return new Tweener(target, duration, t => target.localRotation = Quaternion.Euler(Lerp(from, endValue, t)));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float from = target.localPosition.y;
            return new Tweener(target, duration, t => target.localPosition = new Vector3(target.localPosition.x, from * (1 - t) + endValue * t, target.localPosition.z));
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector3 from = target.sizeDelta;
            return new Tweener(target, duration, t => target.sizeDelta = Lerp(from, endValue, t));
        }
    }
}
