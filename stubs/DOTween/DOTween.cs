// Stand-in for DOTween (DG.Tweening): tweens that move a value over the simulated game time with
// the named ease and end exactly on their end value, sequences, ids, loops and delayed calls.
// The engine stand-in advances every playing tween once a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {

    public delegate void TweenCallback();

    public enum Ease { Linear, InOutSine, OutQuad, InOutQuad, OutBack, OutBounce }

    public enum RotateMode { Fast, LocalAxisAdd }

    public abstract class Tween {
        internal object id;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal float duration, elapsed;
        internal bool paused, complete, killed;
        internal TweenCallback onComplete;

        /// <summary>Sets the value at an eased progress; 1 is the exact end.</summary>
        internal abstract void Goto(float progress);
        internal abstract bool TargetGone { get; }

        internal void Advance(float dt) {
            elapsed += dt;
            if (loops >= 0 && elapsed >= duration * Math.Max(loops, 1)) {
                Finish();
                return;
            }
            float t = duration > 0 ? elapsed % duration / duration : 1f;
            Goto(Easing.Evaluate(ease, t));
        }

        internal void Finish() {
            Goto(1f);
            complete = true;
            DOTween.active.Remove(this);
            if (onComplete != null) DOTween.Invoke(onComplete);
        }
    }

    public class Tweener : Tween {
        internal UnityEngine.Object target;
        internal Func<Action<float>> begin;
        Action<float> set;

        internal override bool TargetGone => !(target is null) && !target;

        // The start value is read when the tween first runs, as DOTween does.
        internal override void Goto(float progress) {
            set = set ?? begin();
            set(progress);
        }
    }

    public class Sequence : Tween {
        internal readonly List<Tween> items = new List<Tween>();

        internal Sequence() { ease = Ease.Linear; }

        internal override bool TargetGone => items.Any(t => t.TargetGone);

        // The sequence's ease maps its whole timeline; each tween keeps its own ease inside.
        internal override void Goto(float progress) {
            float at = progress * duration, start = 0f;
            foreach (var t in items) {
                if (t.complete) { start += t.duration; continue; }
                if (progress >= 1f || at >= start + t.duration) t.Finish();
                else {
                    if (at >= start) t.Goto(Easing.Evaluate(t.ease, t.duration > 0 ? (at - start) / t.duration : 1f));
                    break;
                }
                start += t.duration;
            }
        }
    }

    public static class DOTween {
        internal static readonly List<Tween> active = new List<Tween>();

        public static Sequence Sequence() => Add(new Sequence());

        /// <summary>Stops the tweens with this id without completing them.</summary>
        public static int Kill(object id) => Kill(t => Equals(t.id, id));

        internal static int Kill(Func<Tween, bool> which) {
            var found = active.Where(which).ToList();
            foreach (var t in found) { t.killed = true; active.Remove(t); }
            return found.Count;
        }

        internal static T Add<T>(T tween) where T : Tween {
            active.Add(tween);
            return tween;
        }

        internal static void KillAll() {
            foreach (var t in active) t.killed = true;
            active.Clear();
        }

        internal static void Tick(float dt) {
            foreach (var t in active.ToList()) {
                if (t.killed || t.complete || t.paused) continue;
                if (t.TargetGone) { t.killed = true; active.Remove(t); continue; }
                t.Advance(dt);
            }
        }

        internal static void Invoke(TweenCallback callback) {
            try { callback(); }
            catch (Exception e) { Engine.Error(e); }
        }

        internal static Tweener To(UnityEngine.Object target, float duration, Func<Action<float>> begin) =>
            Add(new Tweener { target = target, duration = duration, begin = begin });
    }

    public static class DOVirtual {
        /// <summary>
        /// ignoreTimeScale is ignored here; the delay counts down only by the frame steps that
        /// DOTween.Tick hands every tween, whereas DOTween uses unscaled time when it is true.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) {
            var t = DOTween.To(null, delay, () => p => { });
            t.onComplete = callback;
            return t;
        }
    }

    public static class TweenSettingsExtensions {
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        /// <summary>Plays the tween this many times (-1: for ever).</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) {
            DOTween.active.Remove(t);
            s.items.Add(t);
            s.duration += t.duration;
            return s;
        }
    }

    public static class TweenExtensions {
        public static T Play<T>(this T t) where T : Tween { t.paused = false; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.paused = true; return t; }
        public static bool IsPlaying(this Tween t) => !t.paused && !t.complete && !t.killed;
        public static bool IsComplete(this Tween t) => t.complete;
    }

    public static class ShortcutExtensions {
        static float L(float a, float b, float p) => p == 1f ? b : a + (b - a) * p;
        static Vector3 L(Vector3 a, Vector3 b, float p) => new Vector3(L(a.x, b.x, p), L(a.y, b.y, p), L(a.z, b.z, p));

        /// <summary>
        /// snapping is ignored by this and by the other shortcuts below; DOTween rounds the tweened
        /// values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float duration, bool snapping = false) =>
            DOTween.To(t, duration, () => { var s = t.position; return p => t.position = L(s, end, p); });

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration, bool snapping = false) =>
            DOTween.To(t, duration, () => { var s = t.localPosition; return p => t.localPosition = L(s, end, p); });

        public static Tweener DOScale(this Transform t, float end, float duration) =>
            DOTween.To(t, duration, () => { var s = t.localScale; return p => t.localScale = L(s, Vector3.one * end, p); });

        public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.To(t, duration, () => {
                // With RotateMode.Fast each Euler angle is lerped straight from start to end, so
                // 350 to 10 turns 340 degrees the long way round, where DOTween's Fast mode takes
                // the shorter 20 degrees.
                var s = t.eulerAngles;
                var e = mode == RotateMode.LocalAxisAdd ? s + end : end;
                return p => t.eulerAngles = L(s, e, p);
            });

        /// <summary>Swings towards the punch and back, settling where it started.</summary>
        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false) =>
            Linear(DOTween.To(t, duration, () => {
                var s = t.localPosition;
                // elasticity and snapping are ignored: each swing goes as far past the start as
                // towards the punch, as DOTween does only with an elasticity of 1.
                return p => t.localPosition = p == 1f ? s : s + punch * (Mathf.Sin(p * Mathf.PI * (vibrato + 1)) * (1f - p));
            }));

        /// <summary>Shakes at random within the strength, fading out where it started.</summary>
        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true) =>
            Linear(DOTween.To(t, duration, () => {
                var s = t.localPosition;
                // vibrato, randomness and fadeOut are ignored: the offset is drawn afresh on every
                // frame and always shrinks towards the start, while in DOTween vibrato sets how
                // often it moves and fadeOut false keeps the full strength.
                return p => t.localPosition = p == 1f ? s : s + new Vector3(strength.x * UnityEngine.Random.Range(-1f, 1f), strength.y * UnityEngine.Random.Range(-1f, 1f), strength.z * UnityEngine.Random.Range(-1f, 1f)) * (1f - p);
            }));

        static Tweener Linear(Tweener t) => t.SetEase(Ease.Linear);

        /// <summary>Stops this object's tweens without completing them.</summary>
        public static int DOKill(this Component target) => DOTween.Kill(t => t is Tweener w && ReferenceEquals(w.target, target));

        public static Tweener DOAnchorPosX(this RectTransform t, float end, float duration, bool snapping = false) =>
            DOTween.To(t, duration, () => { var s = t.anchoredPosition.x; return p => t.anchoredPosition = new Vector2(L(s, end, p), t.anchoredPosition.y); });

        public static Tweener DOAnchorPosY(this RectTransform t, float end, float duration, bool snapping = false) =>
            DOTween.To(t, duration, () => { var s = t.anchoredPosition.y; return p => t.anchoredPosition = new Vector2(t.anchoredPosition.x, L(s, end, p)); });

        public static Tweener DOFade(this CanvasGroup g, float end, float duration) =>
            DOTween.To(g, duration, () => { var s = g.alpha; return p => g.alpha = L(s, end, p); });

        public static Tweener DOFade(this Graphic g, float end, float duration) =>
            DOTween.To(g, duration, () => { var s = g.color.a; return p => g.color = new Color(g.color.r, g.color.g, g.color.b, L(s, end, p)); });

        public static Tweener DOOrthoSize(this Camera c, float end, float duration) =>
            DOTween.To(c, duration, () => { var s = c.orthographicSize; return p => c.orthographicSize = L(s, end, p); });
    }

    static class Easing {
        public static float Evaluate(Ease ease, float t) {
            if (t >= 1f) return 1f;
            switch (ease) {
                case Ease.Linear: return t;
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
                case Ease.OutBack: return 1f + 2.70158f * (t - 1f) * (t - 1f) * (t - 1f) + 1.70158f * (t - 1f) * (t - 1f);
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                default: return 1f - (1f - t) * (1f - t);
            }
        }
    }
}

namespace DG.Tweening.Core {
    // Empty in use: the game only names this namespace.
    internal class Unused { }
}

namespace DG.Tweening.Plugins.Options {
    // Empty in use: the game only names this namespace.
    internal class Unused { }
}
