using System.Collections.Generic;

/// <summary>
/// Handler list shared by the LANVANIAEvent classes. A handler registered twice is called twice
/// and needs two UnRegisters. Invoke works on a copy, so handlers may register or unregister while
/// the event runs; the change counts from the next Invoke.
/// </summary>
public abstract class LANVANIAEventBase<THandler> where THandler : class
{
	private List<THandler> _handlers = new List<THandler>();
	// Copy handed to Invoke, rebuilt after a change.
	private THandler[] _invokeList;

	public int Count
	{
		get { return _handlers.Count; }
	}

	public void Register(THandler handler)
	{
		_handlers.Add(handler);
		_invokeList = null;
	}

	public void UnRegister(THandler handler)
	{
		if (_handlers.Remove(handler))
		{
			_invokeList = null;
		}
	}

	public void Clear()
	{
		_handlers.Clear();
		_invokeList = null;
	}

	protected THandler[] GetInvokeList()
	{
		if (_invokeList == null)
		{
			_invokeList = _handlers.ToArray();
		}
		return _invokeList;
	}
}
