/// <summary>
/// Event with one argument. LANVANIAEventDebug logs it when T is one of its debugging types.
/// </summary>
public class LANVANIAEvent<T> : LANVANIAEventBase<LANVANIAEvent<T>.EventHandler>
{
	public delegate void EventHandler(T arg);

	public void Invoke(T arg)
	{
		LANVANIAEventDebug.EventLog(typeof(T), "Invoke");
		EventHandler[] handlers = GetInvokeList();
		for (int i = 0; i < handlers.Length; ++i)
		{
			handlers[i](arg);
		}
	}
}
