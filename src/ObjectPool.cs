using System;
using System.Collections.Generic;

/// <summary>
/// Reuses released objects: Get hands back a released one when there is one, else a new one.
/// </summary>
public class ObjectPool<T> where T : new()
{
    private readonly Stack<T> _stack = new Stack<T>();
    private readonly Action<T> _actionOnGet;
    private readonly Action<T> _actionOnRelease;

    public ObjectPool(Action<T> actionOnGet, Action<T> actionOnRelease)
    {
        _actionOnGet = actionOnGet;
        _actionOnRelease = actionOnRelease;
    }

    public T Get()
    {
        T element = _stack.Count > 0 ? _stack.Pop() : new T();
        if (_actionOnGet != null)
        {
            _actionOnGet(element);
        }
        return element;
    }

    public void Release(T element)
    {
        if (_actionOnRelease != null)
        {
            _actionOnRelease(element);
        }
        _stack.Push(element);
    }
}
