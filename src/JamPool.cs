using System.Collections.Generic;

/// <summary>
/// A pool of reusable objects: Get hands out an idle one or makes a new one (when the pool may
/// grow), Free takes one back.
/// </summary>
public class JamPool<T> where T : class, new()
{
    protected Stack<T> _available;
    protected int _initialSize;
    private bool _allowGrow;

    public JamPool(int initialSize, bool allowGrow)
    {
        _initialSize = initialSize;
        _allowGrow = allowGrow;
        _available = new Stack<T>(initialSize);
    }

    /// <summary>
    /// Idle objects held by the pool.
    /// </summary>
    public int Count
    {
        get { return _available.Count; }
    }

    /// <summary>
    /// Null when the pool is empty and may not grow.
    /// </summary>
    public T Get()
    {
        if (_available.Count > 0)
        {
            return _available.Pop();
        }
        return _allowGrow ? Allocate() : null;
    }

    public void Free(T obj)
    {
        _available.Push(obj);
    }

    public virtual void Clear()
    {
        _available.Clear();
    }

    protected virtual T Allocate()
    {
        return new T();
    }
}
