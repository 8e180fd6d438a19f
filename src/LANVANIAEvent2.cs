/// <summary>
/// Event with two arguments. LANVANIAEventDebug logs it when T1 is one of its debugging types.
/// </summary>
public class LANVANIAEvent<T1, T2> : LANVANIAEventBase<LANVANIAEvent<T1, T2>.EventHandler>
{
	public delegate void EventHandler(T1 arg1, T2 arg2);

	public void Invoke(T1 arg1, T2 arg2)
	{
		LANVANIAEventDebug.EventLog(typeof(T1), "Invoke");
		EventHandler[] handlers = GetInvokeList();
		for (int i = 0; i < handlers.Length; ++i)
		{
			handlers[i](arg1, arg2);
		}
	}
}
