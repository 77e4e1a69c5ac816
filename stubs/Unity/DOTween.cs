// Stand-in for DOTween (DG.Tweening): a small working tween engine, updated each frame by a component
// on a DontDestroyOnLoad object. A tween goes from the value at its start (after its delay) to the end
// value over its duration; shake and punch end where they began; a tween whose target was destroyed,
// or that DOKill stops, ends without calling back.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear,
        OutQuad
    }

    public class Tween
    {
        internal Object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool started, done;
        internal Action begin;
        internal Action<float> apply;
        internal Action<object> changeStart;
    }

    public class TweenRunner : MonoBehaviour
    {
        void Update() => DOTween.Run(Time.deltaTime);
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static TweenRunner runner;

        internal static void Clear()
        {
            tweens.Clear();
            runner = null;
        }

        internal static Tween Add(Object target, float duration, Action begin, Action<float> apply, Action<object> changeStart = null)
        {
            if (!runner)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            var t = new Tween { target = target, duration = duration, begin = begin, apply = apply, changeStart = changeStart };
            tweens.Add(t);
            return t;
        }

        internal static Tween To<T>(Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            bool startSet = false;
            return Add(target, duration,
                () => { if (!startSet) start = get(); },
                t => set(lerp(start, end, t)),
                v => { start = v is T same ? same : (T)Convert.ChangeType(v, typeof(T)); startSet = true; });
        }

        internal static void Run(float deltaTime)
        {
            foreach (Tween t in tweens.ToList())
            {
                if (t.done)
                    continue;
                if (!t.target)
                {
                    Kill(t);
                    continue;
                }
                t.elapsed += deltaTime;
                if (t.elapsed < t.delay)
                    continue;
                if (!t.started)
                {
                    t.started = true;
                    t.begin();
                }
                float p = t.duration > 0 ? Math.Min(1, (t.elapsed - t.delay) / t.duration) : 1;
                t.apply(t.ease == Ease.Linear ? p : p * (2 - p));
                if (p >= 1)
                {
                    Kill(t);
                    t.onComplete?.Invoke();
                }
            }
        }

        static void Kill(Tween t)
        {
            t.done = true;
            tweens.Remove(t);
        }

        internal static int Kill(Object target)
        {
            List<Tween> killed = tweens.Where(t => ReferenceEquals(t.target, target)).ToList();
            killed.ForEach(Kill);
            return killed.Count;
        }
    }

    public class TweenWait : CustomYieldInstruction
    {
        readonly Tween tween;

        internal TweenWait(Tween tween) => this.tween = tween;

        public override bool keepWaiting => !tween.done;
    }

    public static class TweenSettingsExtensions
    {
        public static Tween SetEase(this Tween t, Ease ease)
        {
            t.ease = ease;
            return t;
        }

        public static Tween SetDelay(this Tween t, float delay)
        {
            t.delay = delay;
            return t;
        }

        public static Tween OnComplete(this Tween t, TweenCallback action)
        {
            t.onComplete = action;
            return t;
        }

        public static Tween ChangeStartValue(this Tween t, object newStartValue)
        {
            t.changeStart(newStartValue);
            return t;
        }

        public static TweenWait WaitForCompletion(this Tween t) => new TweenWait(t);
    }

    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float t) => a + (b - a) * t;

        static Tween Move(Transform tr, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
            => DOTween.To(tr, get, set, end, duration, Vector3.Lerp);

        public static Tween DOMove(this Transform t, Vector3 endValue, float duration)
            => Move(t, () => t.position, v => t.position = v, endValue, duration);

        public static Tween DOMoveY(this Transform t, float endValue, float duration)
            => DOTween.To(t, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), endValue, duration, Lerp);

        public static Tween DOLocalMove(this Transform t, Vector3 endValue, float duration)
            => Move(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);

        public static Tween DOLocalMoveY(this Transform t, float endValue, float duration)
            => DOTween.To(t, () => t.localPosition.y, y => t.localPosition.y = y, endValue, duration, Lerp);

        public static Tween DOLocalMoveZ(this Transform t, float endValue, float duration)
            => DOTween.To(t, () => t.localPosition.z, z => t.localPosition.z = z, endValue, duration, Lerp);

        public static Tween DOLocalRotate(this Transform t, Vector3 endValue, float duration)
            => Move(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration);

        public static Tween DOScale(this Transform t, Vector3 endValue, float duration)
            => Move(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        /// <summary>
        /// The stub ignores vibrato, randomness and snapping and picks a fresh random offset each
        /// frame. DOTween uses these arguments to shape the shake.
        /// </summary>
        public static Tween DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = default;
            return DOTween.Add(t, duration, () => start = t.localPosition, p =>
            {
                float fade = fadeOut ? 1 - p : 1;
                var shake = new Vector3(strength.x * (UnityEngine.Random.value * 2 - 1), strength.y * (UnityEngine.Random.value * 2 - 1),
                    strength.z * (UnityEngine.Random.value * 2 - 1));
                t.localPosition = p >= 1 ? start : start + shake * fade;
            });
        }

        /// <summary>
        /// The stub ignores elasticity, unlike DOTween, where it sets how far the punch springs
        /// back past its start.
        /// </summary>
        public static Tween DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 start = default;
            return DOTween.Add(t, duration, () => start = t.localScale,
                p => t.localScale = p >= 1 ? start : start + punch * ((float)Math.Sin(p * Math.PI * vibrato) * (1 - p)));
        }

        /// <summary>
        /// The stub ignores complete. DOTween jumps each tween to its end before killing it when
        /// complete is true, whereas here the tweens always stop where they are.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target);

        public static Tween DOFade(this Image target, float endValue, float duration)
            => DOTween.To(target, () => target.color.a, a => target.color.a = a, endValue, duration, Lerp);

        public static Tween DOFade(this Text target, float endValue, float duration)
            => DOTween.To(target, () => target.color.a, a => target.color.a = a, endValue, duration, Lerp);

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
            => DOTween.To(target, () => target.alpha, a => target.alpha = a, endValue, duration, Lerp);

        public static Tween DOValue(this Slider target, float endValue, float duration)
            => DOTween.To(target, () => target.value, v => target.value = v, endValue, duration, Lerp);

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration)
            => DOTween.To(target, () => target.anchoredPosition.y, y => target.anchoredPosition.y = y, endValue, duration, Lerp);

        public static Tween DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
            => DOTween.To(target, () => target.sizeDelta,
                v => target.sizeDelta = v, endValue, duration, (a, b, p) => new Vector2(Lerp(a.x, b.x, p), Lerp(a.y, b.y, p)));
    }
}
