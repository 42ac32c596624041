// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners and the calls a scene bound.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        readonly List<Delegate> _calls = new List<Delegate>();
        // Calls the scene bound in the editor: a target object and its method's name. RemoveAllListeners leaves them, as in Unity.
        readonly List<KeyValuePair<Object, string>> _persistent = new List<KeyValuePair<Object, string>>();
        public void RemoveAllListeners() { _calls.Clear(); }
        public int GetPersistentEventCount() { return _persistent.Count; }
        public Object GetPersistentTarget(int index) { return _persistent[index].Key; }
        public string GetPersistentMethodName(int index) { return _persistent[index].Value; }
        internal void AddPersistent(Object target, string method) { _persistent.Add(new KeyValuePair<Object, string>(target, method)); }
        /// <summary>An Instantiate copy's bound calls: targets inside the copied tree point at their copies.</summary>
        internal void CopyPersistent(UnityEventBase from, Func<Object, Object> map) { _persistent.AddRange(from._persistent.Select(p => new KeyValuePair<Object, string>(map(p.Key), p.Value))); }
        // The bound calls run before the runtime listeners.
        protected void InvokePersistent()
        {
            foreach (var p in _persistent.ToArray())
                try { p.Key.GetType().GetMethod(p.Value, Type.EmptyTypes).Invoke(p.Key, null); }
                catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
        protected void Add(Delegate d) { if (d != null) _calls.Add(d); }
        protected void Remove(Delegate d) { _calls.Remove(d); }
        // Listeners added or removed while invoking take effect on the next call, as in Unity.
        protected Delegate[] Calls() { return _calls.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { InvokePersistent(); foreach (UnityAction c in Calls()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in Calls()) c(arg0); }
    }
}
