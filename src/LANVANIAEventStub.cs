/// <summary>
/// Stands where an event is declared but never raised: registering and unregistering do nothing.
/// </summary>
public class LANVANIAEventStub<T>
{
	public void Register(LANVANIAEvent<T>.EventHandler handler)
	{
	}

	public void UnRegister(LANVANIAEvent<T>.EventHandler handler)
	{
	}
}
