// Stands in for DOTween (DG.Tweening): tweens, sequences and the DO… shortcuts the game calls, run on the player loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
}

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, InOutSine, InOutQuad, InOutQuart, InOutQuint, InBack, OutBack }
    public enum LoopType { Restart, Yoyo }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D }
    public delegate void TweenCallback();

    /// <summary>A timed change: waits its delay, then plays its loops; a sequence owns the tweens put in it.</summary>
    public abstract class Tween
    {
        static readonly List<Tween> _active = new List<Tween>();
        internal object _target;
        internal float _delay, _duration, _position;
        internal int _loops = 1, _loop = -1;
        internal LoopType _loopType;
        internal bool _killed, _complete, _nested;
        internal TweenCallback _onComplete, _onUpdate;

        static Tween()
        {
            PlayerLoop.OnFrame += UpdateAll;
            PlayerLoop.OnReset += () => _active.Clear();
        }

        protected Tween() { _active.Add(this); }

        static void UpdateAll()
        {
            foreach (var t in _active.ToArray())
                if (!t._killed && !t._nested) t.Advance(Time.deltaTime);
            _active.RemoveAll(t => t._killed || t._nested);
        }

        internal float FullDuration { get { return _loops < 0 ? float.PositiveInfinity : _delay + _duration * _loops; } }

        void Advance(float dt)
        {
            if (TargetGone()) { _killed = true; return; }
            _position = Math.Min(_position + dt, FullDuration);
            Render(_position);
            _onUpdate?.Invoke();
            if (_position >= FullDuration) Finish();
        }

        void Finish()
        {
            _complete = _killed = true;
            _onComplete?.Invoke();
        }

        internal bool TargetGone() { return _target is UnityEngine.Object o && o == null; }

        /// <summary>Shows the tween at a time on its own timeline, counted from before its delay.</summary>
        internal void Render(float time)
        {
            if (time < _delay) return;
            float p = time - _delay;
            int loop = _duration <= 0f ? Math.Max(0, _loops - 1) : (int)(p / _duration);
            if (_loops > 0 && loop >= _loops) loop = _loops - 1;
            float local = _duration <= 0f ? 0f : Math.Min(p - loop * _duration, _duration);
            if (_duration <= 0f || time >= FullDuration) local = _duration;
            if (_loop >= 0 && loop > _loop) ApplyCycle(_loopType == LoopType.Yoyo && _loop % 2 == 1 ? 0f : _duration, false);
            bool newLoop = loop != _loop;
            _loop = loop;
            ApplyCycle(_loopType == LoopType.Yoyo && loop % 2 == 1 ? _duration - local : local, newLoop);
        }

        /// <summary>Shows one cycle at a local time; newLoop is set when the cycle has just begun.</summary>
        internal abstract void ApplyCycle(float local, bool newLoop);

        public void Kill(bool complete = false)
        {
            if (_killed) return;
            if (complete) { _position = FullDuration < float.PositiveInfinity ? FullDuration : _position; Render(_position); Finish(); }
            _killed = true;
        }

        public bool IsPlaying() { return !_killed && !_complete; }
        public bool IsActive() { return !_killed; }

        internal static void KillTarget(object target)
        {
            foreach (var t in _active) if (!t._nested && Equals(t._target, target)) t._killed = true;
        }
    }

    /// <summary>A tween of one value from where it stands at its start to an end value.</summary>
    public abstract class Tweener : Tween
    {
        internal Ease _ease = Ease.OutQuad;
        internal bool _started;

        internal override void ApplyCycle(float local, bool newLoop)
        {
            if (TargetGone()) return;
            if (!_started) { _started = true; Begin(); }
            Apply(_duration <= 0f ? 1f : Eval(_ease, local / _duration));
        }

        internal abstract void Begin();
        internal abstract void Apply(float t);

        static float Eval(Ease e, float t)
        {
            const float s = 1.70158f;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * (float)Math.Pow(1f - t, 4);
                case Ease.InOutQuint: return t < 0.5f ? 16f * (float)Math.Pow(t, 5) : 1f - 16f * (float)Math.Pow(1f - t, 5);
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                default: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
            }
        }
    }

    sealed class Tweener<T> : Tweener
    {
        readonly Func<T> _get;
        readonly Action<T> _set;
        readonly Func<T, T, float, T> _lerp;
        readonly T _end;
        T _start;

        public Tweener(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            _target = target; _get = get; _set = set; _end = end; _duration = duration; _lerp = lerp;
        }

        internal override void Begin() { _start = _get(); }
        internal override void Apply(float t) { _set(_lerp(_start, _end, t)); }
    }

    /// <summary>Tweens, intervals and callbacks laid out on one timeline.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item { public float At; public Tween Tween; public TweenCallback Callback; }
        readonly List<Item> _items = new List<Item>();
        float _lastAt, _prev = -1f;

        Sequence Add(float at, Tween t, TweenCallback cb)
        {
            if (t != null) { t._nested = true; if (t._loops < 0) t._loops = 1; }
            _items.Add(new Item { At = at, Tween = t, Callback = cb });
            _lastAt = at;
            _duration = Math.Max(_duration, at + (t != null ? t.FullDuration : 0f));
            return this;
        }

        public Sequence Append(Tween t) { return Add(_duration, t, null); }
        public Sequence Join(Tween t) { return Add(_lastAt, t, null); }
        public Sequence Insert(float atPosition, Tween t) { return Add(atPosition, t, null); }
        public Sequence AppendInterval(float interval) { _duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) { return Add(_duration, null, callback); }
        public Sequence PrependInterval(float interval)
        {
            foreach (var i in _items) i.At += interval;
            _duration += interval;
            _lastAt += interval;
            return this;
        }

        internal override void ApplyCycle(float local, bool newLoop)
        {
            if (newLoop)
            {
                _prev = -1f;
                foreach (var i in _items) if (i.Tween != null) i.Tween._loop = -1;
            }
            foreach (var i in _items)
            {
                if (i.Callback != null)
                {
                    if (_prev < i.At && local >= i.At) i.Callback();
                }
                else if (local >= i.At || i.Tween._loop >= 0)
                {
                    i.Tween.Render(Math.Max(0f, Math.Min(local - i.At, i.Tween.FullDuration)));
                }
            }
            _prev = local;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }
        /// <summary>
        /// Marks killed only tweens, not nested in a sequence, whose target equals the argument,
        /// and returns nothing; DOTween's Kill also matches ids, takes a complete flag and returns
        /// the number killed.
        /// </summary>
        public static void Kill(object targetOrId) { Tween.KillTarget(targetOrId); }
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return new Tweener<Vector2>(null, () => getter(), v => setter(v), endValue, duration, (a, b, t) => a + (b - a) * t);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tweener { t._ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t._loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t._loopType = loopType; return t.SetLoops(loops); }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t._delay = delay; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t._target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t._onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t._onUpdate = action; return t; }
    }

    /// <summary>The DO… shortcuts on engine objects.</summary>
    public static class ShortcutExtensions
    {
        static Tweener<float> F(object target, Func<float> get, Action<float> set, float end, float d)
        {
            return new Tweener<float>(target, get, set, end, d, (a, b, t) => a + (b - a) * t);
        }
        static Tweener<Vector3> V(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float d, bool snap = false)
        {
            return new Tweener<Vector3>(target, get, set, end, d, (a, b, t) =>
            {
                var v = a + (b - a) * t;
                return snap ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
            });
        }

        /// <summary>
        /// Returns nothing and has no complete flag, unlike DOTween's DOKill, which returns the
        /// number of tweens killed and can complete them first.
        /// </summary>
        public static void DOKill(this Component target) { DOTween.Kill(target); }
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) { return V(t, () => t.localScale, v => t.localScale = v, endValue, duration); }
        public static Tweener DOScale(this Transform t, float endValue, float duration) { return t.DOScale(new Vector3(endValue, endValue, endValue), duration); }
        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
        {
            return F(t, () => t.localScale.x, x => { var s = t.localScale; s.x = x; t.localScale = s; }, endValue, duration);
        }
        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            return F(t, () => t.localScale.y, y => { var s = t.localScale; s.y = y; t.localScale = s; }, endValue, duration);
        }
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) { return V(t, () => t.position, v => t.position = v, endValue, duration, snapping); }
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) { return V(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, snapping); }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return F(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, duration);
        }
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration)
        {
            return F(t, () => t.anchoredPosition.y, y => { var p = t.anchoredPosition; p.y = y; t.anchoredPosition = p; }, endValue, duration);
        }
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
        {
            var end = Quaternion.Euler(endValue);
            return new Tweener<Quaternion>(t, () => t.rotation, q => t.rotation = q, end, duration, (a, b, k) => k >= 1f ? b : Quaternion.Slerp(a, b, k));
        }

        /// <summary>Moves along a Catmull-Rom curve (or straight lines) from the current position through the way points.</summary>
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            Vector3[] pts = null;
            // Each way point gets an equal share of the time (see PathPoint), so a long leg is run
            // faster than a short one, unlike DOTween, which moves at constant speed along the
            // measured path; resolution, pathMode and gizmoColor are never read here.
            return new Tweener<float>(t, () => { pts = new Vector3[path.Length + 1]; pts[0] = t.position; path.CopyTo(pts, 1); return 0f; },
                k => t.position = PathPoint(pts, k, pathType), 1f, duration, (a, b, k) => a + (b - a) * k);
        }

        static Vector3 PathPoint(Vector3[] p, float k, PathType type)
        {
            int n = p.Length - 1;
            if (n < 1) return p[0];
            float f = Mathf.Clamp(k, 0f, 1f) * n;
            int i = Math.Min((int)f, n - 1);
            float u = f - i;
            if (type == PathType.Linear) return p[i] + (p[i + 1] - p[i]) * u;
            Vector3 p0 = p[Math.Max(i - 1, 0)], p1 = p[i], p2 = p[i + 1], p3 = p[Math.Min(i + 2, n)];
            return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
        }

        public static Tweener DOOrthoSize(this Camera c, float endValue, float duration) { return F(c, () => c.orthographicSize, v => c.orthographicSize = v, endValue, duration); }
        public static Tweener DOFloat(this Material m, float endValue, string property, float duration) { return F(m, () => m.GetFloat(property), v => m.SetFloat(property, v), endValue, duration); }
        public static Tweener DOValue(this Slider s, float endValue, float duration) { return F(s, () => s.value, v => s.value = v, endValue, duration); }
        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) { return F(g, () => g.alpha, v => g.alpha = v, endValue, duration); }
        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return F(g, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration);
        }
        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
        {
            return new Tweener<Color>(g, () => g.color, c => g.color = c, endValue, duration, (a, b, t) => a + (b - a) * t);
        }
    }
}
