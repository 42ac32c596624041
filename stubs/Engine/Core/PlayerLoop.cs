// Stand-in for the Unity engine's player loop: frames, Time, coroutines, Invoke, end-of-frame destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's handle on the engine: steps frames and clears the scene between runs.</summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<Object> _toDestroy = new List<Object>();
        static readonly List<Routine> _routines = new List<Routine>();
        static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<float, Action>> _delays = new List<KeyValuePair<float, Action>>();
        static readonly List<Action> _nextFrame = new List<Action>();

        /// <summary>Raised once a frame after LateUpdate, for the engine's own timed parts (tweens and the like).</summary>
        public static event Action OnFrame;
        /// <summary>Raised by Reset, for the engine's own parts to drop their state.</summary>
        public static event Action OnReset;

        internal static void Register(GameObject go) { Objects.Add(go); }

        /// <summary>Runs an action at the start of the next frame.</summary>
        public static void NextFrame(Action a) { lock (_nextFrame) _nextFrame.Add(a); }
        internal static void Delay(float t, Action a) { _delays.Add(new KeyValuePair<float, Action>(Time.time + t, a)); }

        /// <summary>Steps one frame of the given length in seconds.</summary>
        public static void Step(float dt)
        {
            // Loopback replies come in well within a frame; waiting for them keeps stepped time from outrunning the network.
            WWW.WaitInFlight(3000);
            Time.Advance(dt);
            Action[] pending;
            lock (_nextFrame) { pending = _nextFrame.ToArray(); _nextFrame.Clear(); }
            foreach (var a in pending) a();
            foreach (var d in _delays.Where(d => d.Key <= Time.time).ToArray()) { _delays.Remove(d); d.Value(); }

            // Step itself sends no FixedUpdate to any behaviour, unlike Unity, which calls
            // FixedUpdate at steps of Time.fixedDeltaTime between frames.
            var behaviours = LiveBehaviours();
            foreach (var b in behaviours)
                if (!b._started && b.isActiveAndEnabled && !b._destroyed) { b._started = true; Call(b, "Start"); }
            foreach (var b in behaviours)
                if (b._started && b.isActiveAndEnabled && !b._destroyed) Call(b, "Update");
            RunInvokes();
            RunRoutines(false);
            foreach (var b in behaviours)
                if (b._started && b.isActiveAndEnabled && !b._destroyed) Call(b, "LateUpdate");
            OnFrame?.Invoke();
            RunRoutines(true);
            FlushDestroy();
        }

        /// <summary>Steps frames of 1/60 s until the given game time has passed.</summary>
        public static void Run(float seconds, float frame = 1f / 60f)
        {
            for (float t = 0; t < seconds - 1e-5f; t += frame) Step(frame);
        }

        /// <summary>Destroys every object and clears all timers, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in Objects.ToArray())
            {
                go._destroyed = true;
                foreach (var c in go._components) c._destroyed = true;
            }
            Objects.Clear();
            _toDestroy.Clear(); _routines.Clear(); _invokes.Clear(); _delays.Clear();
            lock (_nextFrame) _nextFrame.Clear();
            Time.Reset();
            PlayerPrefs.Reload();
            UnityEngine.SceneManagement.SceneManager.Reset();
            SceneRule.Clear();
            OnReset?.Invoke();
        }

        /// <summary>Sends OnApplicationQuit (or another message) to every live behaviour.</summary>
        public static void Broadcast(string message, object arg = null)
        {
            foreach (var b in LiveBehaviours())
            {
                var m = Reflect.FindMethod(b.GetType(), message, arg == null ? 0 : 1);
                if (m != null && !b._destroyed) Invoke(b, m, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            return Objects.Where(g => !g._destroyed && !g._isAsset).SelectMany(g => g._components.ToArray()).OfType<MonoBehaviour>().ToList();
        }

        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        internal static void Call(object target, string method)
        {
            var key = (target.GetType(), method);
            if (!_methods.TryGetValue(key, out var m))
            {
                m = null;
                for (var t = target.GetType(); t != null && m == null && t.Assembly != typeof(PlayerLoop).Assembly; t = t.BaseType)
                    m = t.GetMethod(method, Reflect.All | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                _methods[key] = m;
            }
            if (m == null) return;
            var result = Invoke(target, m, null);
            if (result is IEnumerator e && target is MonoBehaviour mb && mb.isActiveAndEnabled) mb.StartCoroutine(e);
        }

        static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void MarkDestroy(Object obj) { if (!_toDestroy.Contains(obj)) _toDestroy.Add(obj); }
        static void FlushDestroy()
        {
            while (_toDestroy.Count > 0)
            {
                var list = _toDestroy.ToArray();
                _toDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform._children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go._components.ToArray()) if (!(c is Transform)) DestroyNow(c);
                go.transform._parent?._children.Remove(go.transform);
                go._destroyed = true;
                go.transform._destroyed = true;
                Objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is Behaviour b)
                {
                    if (b._enabledCalled) { b._enabledCalled = false; Call(b, "OnDisable"); }
                    if (b is MonoBehaviour mb) { mb.StopAllCoroutines(); CancelInvoke(mb, null); }
                    if (b._awoken) Call(b, "OnDestroy");
                }
                c._destroyed = true;
                c.gameObject?._components.Remove(c);
            }
            else obj._destroyed = true;
        }

        // Coroutines.
        internal sealed class Routine
        {
            public MonoBehaviour Owner;
            public Coroutine Handle;
            public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            public object Waiting;
            public float Until;
            public IEnumerator Root { get { return Stack.Count > 0 ? Stack.ToArray()[Stack.Count - 1] : null; } }
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator e)
        {
            var r = new Routine { Owner = owner, Handle = new Coroutine() };
            r.Stack.Push(e);
            owner._routines.Add(r);
            Advance(r);
            if (!r.Handle._done) _routines.Add(r);
            return r.Handle;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (var r in _routines.ToArray())
            {
                if (r.Handle._stopped || r.Owner._destroyed || r.Handle._done) { Finish(r); continue; }
                if ((r.Waiting is WaitForEndOfFrame) != endOfFrame) continue;
                if (!Ready(r)) continue;
                Advance(r);
                if (r.Handle._done) Finish(r);
            }
        }

        static void Finish(Routine r)
        {
            r.Handle._done = true;
            _routines.Remove(r);
            r.Owner._routines.Remove(r);
        }

        static bool Ready(Routine r)
        {
            switch (r.Waiting)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= r.Until;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= r.Until;
                case Coroutine c: return c._done || c._stopped;
                case CustomYieldInstruction y: return !y.keepWaiting;
                case AsyncOperation op: return op.isDone;
                // A WaitForFixedUpdate lands here and counts as ready, so the routine resumes in
                // the next frame's pass after Update, whereas Unity resumes it after the fixed
                // update step.
                default: return true;
            }
        }

        static void Advance(Routine r)
        {
            while (r.Stack.Count > 0)
            {
                if (r.Handle._stopped || r.Owner._destroyed) { r.Handle._done = true; return; }
                var e = r.Stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    r.Handle._done = true;
                    return;
                }
                if (!more) { r.Stack.Pop(); r.Waiting = null; continue; }
                var y = e.Current;
                r.Waiting = y;
                if (y is IEnumerator nested) { r.Stack.Push(nested); continue; }
                if (y is WaitForSeconds w) r.Until = Time.time + w._seconds;
                else if (y is WaitForSecondsRealtime wr) r.Until = Time.realtimeSinceStartup + wr._seconds;
                return;
            }
            r.Handle._done = true;
        }

        // Invoke and InvokeRepeating.
        sealed class InvokeEntry
        {
            public MonoBehaviour Owner; public string Method; public float At; public float Repeat;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            _invokes.Add(new InvokeEntry { Owner = owner, Method = method, At = Time.time + time, Repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            _invokes.RemoveAll(i => i.Owner == (object)owner && (method == null || i.Method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return _invokes.Any(i => i.Owner == (object)owner && (method == null || i.Method == method));
        }
        static void RunInvokes()
        {
            foreach (var i in _invokes.ToArray())
            {
                if (i.Owner._destroyed) { _invokes.Remove(i); continue; }
                if (Time.time < i.At || !_invokes.Contains(i)) continue;
                if (i.Repeat > 0f) i.At += i.Repeat; else _invokes.Remove(i);
                if (!i.Owner.isActiveAndEnabled && i.Repeat > 0f) continue;
                Call(i.Owner, i.Method);
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool _done, _stopped;
        internal string _methodName;
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSecondsRealtime(float time) { _seconds = time; }
        float _until = -1f;
        /// <summary>As Unity's: the wait starts at the first check and ends once that much unscaled time has passed.</summary>
        public override bool keepWaiting
        {
            get
            {
                if (_until < 0f) _until = Time.realtimeSinceStartup + _seconds;
                bool wait = Time.realtimeSinceStartup < _until;
                if (!wait) _until = -1f;
                return wait;
            }
        }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return !_predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return _predicate(); } }
    }
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Partial progress is never reported, unlike Unity, which reports fractional progress
        /// while a scene loads. Progress reads only 0 or 1, and an operation made without setting
        /// isDone counts as already finished.
        /// </summary>
        public bool isDone { get; internal set; } = true;
        public float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>
        /// This stub only stores the value, and nothing shown reads it. In Unity, setting it to
        /// false holds an async scene load at progress 0.9 until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get { return time - _levelLoadTime; } }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        static float _levelLoadTime;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            // This clock moves only by the stepped dt, unlike Unity, where realtimeSinceStartup
            // follows the real clock whatever the frames do. WaitForSecondsRealtime therefore
            // counts stepped seconds here, and those seconds are not scaled by timeScale.
            realtimeSinceStartup += dt;
            frameCount++;
        }
        internal static void LevelLoaded() { _levelLoadTime = time; }
        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = _levelLoadTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
