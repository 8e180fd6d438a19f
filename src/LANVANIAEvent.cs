/// <summary>
/// Event without arguments.
/// </summary>
public class LANVANIAEvent : LANVANIAEventBase<LANVANIAEvent.EventHandler>
{
	public delegate void EventHandler();

	public void Invoke()
	{
		LANVANIAEventDebug.EventLog("Invoke");
		EventHandler[] handlers = GetInvokeList();
		for (int i = 0; i < handlers.Length; ++i)
		{
			// An exception from one handler ends the loop, so handlers after it don't run.
			handlers[i]();
		}
	}
}
