// Stand-in for DG.Tweening (DOTween): tweens move their values over their duration in game time
// (Time.deltaTime, stepped by a "[DOTween]" runner object kept across scenes), then run OnComplete;
// sequences run their tweens and callbacks in order. Only the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public abstract class Tween
    {
        internal float duration, position;
        internal int loops = 1, loop;
        internal bool started, killed, nested;
        internal UnityEngine.Object target;
        internal TweenCallback onComplete;

        internal virtual void Startup() { }
        internal abstract void Apply(float pos);
        internal virtual void Restart() { }
        // A tween whose Unity target was destroyed stops, as with DOTween's safe mode.
        internal bool Dead => killed || (!ReferenceEquals(target, null) && target == null);

        internal void Goto(float pos)
        {
            if (Dead) return;
            if (!started) { started = true; Startup(); }
            Apply(Mathf.Clamp(pos, 0, duration));
        }

        /// <summary>Moves the tween on by dt seconds; true when it has finished.</summary>
        internal bool Advance(float dt)
        {
            position += dt;
            while (position >= duration)
            {
                Goto(duration);
                if (loops >= 0 && ++loop >= loops) { onComplete?.Invoke(); return true; }
                position -= duration;
                Restart();
                if (duration <= 0) { position = 0; return false; }
            }
            Goto(position);
            return false;
        }

        /// <summary>Kills the tween; with complete, first sends it to its end (not for infinite loops).</summary>
        internal void KillTween(bool complete)
        {
            if (killed) return;
            if (complete && loops >= 0 && !Dead) { Goto(duration); onComplete?.Invoke(); }
            killed = true;
        }
    }

    public abstract class Tweener : Tween { }

    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        readonly Func<T, T, float, T> lerp;
        readonly T end;
        T start;

        internal ValueTweener(UnityEngine.Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target; this.get = get; this.set = set; this.end = end; this.duration = duration; this.lerp = lerp;
            DOTween.Add(this);
        }

        internal override void Startup() => start = get();
        // DOTween's default ease is OutQuad.
        internal override void Apply(float pos)
        {
            float t = duration > 0 ? pos / duration : 1;
            set(lerp(start, end, t * (2 - t)));
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item { public float at; public Tween tween; public TweenCallback callback; public bool done; }
        readonly List<Item> items = new List<Item>();
        float lastStart;

        internal Sequence() { DOTween.Add(this); }

        void Insert(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].at > item.at) i--;
            items.Insert(i, item);
        }

        Sequence Put(float at, Tween t)
        {
            t.nested = true;
            DOTween.Remove(t);
            Insert(new Item { at = at, tween = t });
            // The sequence's length counts the nested tween's duration only once, and Apply plays
            // it once, whereas DOTween counts a nested tween's finite loops in the sequence's
            // length.
            duration = Mathf.Max(duration, at + t.duration);
            return this;
        }

        public Sequence Append(Tween t) { lastStart = duration; return Put(duration, t); }
        public Sequence Join(Tween t) => Put(lastStart, t);
        public Sequence AppendCallback(TweenCallback callback) { Insert(new Item { at = duration, callback = callback }); return this; }

        internal override void Restart() { foreach (var i in items) i.done = false; }

        internal override void Apply(float pos)
        {
            foreach (var i in items.ToArray())
            {
                if (killed) return;
                if (i.at > pos || i.done) continue;
                if (i.callback != null) { i.done = true; i.callback(); continue; }
                i.tween.Goto(pos - i.at);
                if (pos - i.at >= i.tween.duration) { i.done = true; if (!i.tween.Dead) i.tween.onComplete?.Invoke(); }
            }
        }
    }

    public static class DOTween
    {
        sealed class Runner : MonoBehaviour { void Update() => Step(Time.deltaTime); }

        static readonly List<Tween> active = new List<Tween>();
        static Runner runner;

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                active.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            active.Add(t);
        }

        internal static void Remove(Tween t) => active.Remove(t);

        static void Step(float dt)
        {
            foreach (var t in active.ToArray())
                if (t.Dead || t.nested || t.Advance(dt)) active.Remove(t);
        }

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => new ValueTweener<int>(null, () => getter(), v => setter(v), endValue, duration, (a, b, t) => Mathf.RoundToInt(a + (b - a) * t));
    }

    /// <summary>DOTween's TweenExtensions: Kill is an extension, so a null tween is only reported, not thrown on.</summary>
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null) { Debug.LogWarning("DOTween: this Tween is null, Kill ignored"); return; }
            t.KillTween(complete);
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>-1 loops forever (each loop restarts from the start values).</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Vector3 V3(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        static float F(float a, float b, float t) => a + (b - a) * t;

        /// <summary>
        /// The end value is used as given, whereas DOTween clamps a fill amount's end value to the
        /// range 0 to 1.
        /// </summary>
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
            => new ValueTweener<float>(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration, F);

        public static Tweener DOFade(this Image target, float endValue, float duration)
            => new ValueTweener<float>(target, () => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration, F);

        /// <summary>
        /// The snapping argument is ignored here and in the other move and anchor shortcuts below,
        /// whereas DOTween rounds each value to a whole number when snapping is set.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => new ValueTweener<Vector3>(target, () => target.position, v => target.position = v, endValue, duration, V3);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => new ValueTweener<float>(target, () => target.localPosition.y, v => { var p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration, F);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v, endValue, duration, V3);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => new ValueTweener<Vector2>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => new ValueTweener<float>(target, () => target.anchoredPosition.x, v => { var p = target.anchoredPosition; p.x = v; target.anchoredPosition = p; }, endValue, duration, F);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => new ValueTweener<float>(target, () => target.anchoredPosition.y, v => { var p = target.anchoredPosition; p.y = v; target.anchoredPosition = p; }, endValue, duration, F);

        /// <summary>Shakes the local rotation about z (vibrato swings, fading out) and ends on the start rotation.</summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            var axis = new Vector3(0, 0, strength);
            // Only the z axis swings and randomness is unused, so every shake follows the same
            // sine, whereas DOTween shakes on all three axes for a single strength value and
            // randomises the direction of each swing.
            return new ValueTweener<Quaternion>(target, () => target.localRotation, v => target.localRotation = v, default, duration,
                (a, b, t) => t >= 1 ? a : a * Quaternion.Euler(axis * (Mathf.Sin(t * vibrato * Mathf.PI * 2) * (fadeOut ? 1 - t : 1))));
        }
    }
}
