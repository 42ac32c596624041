/*
 * Wraps a callback together with a MonoBehaviour owner, so the call is skipped once that owner is
 * destroyed. The owner is either given explicitly or taken from the delegate's target, and Call
 * invokes the listener late-bound with the given arguments.
 */
using UnityEngine;
using System;

public class HDelegateReference {
    private MonoBehaviour _owner;
    private Delegate _listener;

    public HDelegateReference(Delegate listener, MonoBehaviour owner) {
        _owner = owner == null ? listener.Target as MonoBehaviour : owner;
        _listener = listener;
    }

    public void Call(params object[] data) {
        // Unity's overloaded null check makes a destroyed owner compare equal to null, so its
        // listener is skipped. With no owner at all, the listener is never called.
        if (_listener != null && _owner != null) {
            _listener.DynamicInvoke(data);
        }
    }

    /// <summary>
    /// The cast uses as, so a T that is not a delegate gives a null listener.
    /// </summary>
    public static HDelegateReference Build<T>(T listener, MonoBehaviour owner = null) {
        return new HDelegateReference(listener as Delegate, owner);
    }

    public static HDelegateReference Build(Action listener, MonoBehaviour owner = null) {
        return new HDelegateReference(listener, owner);
    }

    public static HDelegateReference Build<T>(Action<T> listener, MonoBehaviour owner = null) {
        return new HDelegateReference(listener, owner);
    }

    public static HDelegateReference Build<T, U>(Action<T, U> listener, MonoBehaviour owner = null) {
        return new HDelegateReference(listener, owner);
    }

    public static HDelegateReference Build<T, U, V>(Action<T, U, V> listener, MonoBehaviour owner = null) {
        return new HDelegateReference(listener, owner);
    }
}
