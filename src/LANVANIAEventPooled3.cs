/// <summary>
/// Event with three arguments for objects that are pooled and reused: Dispose drops every handler,
/// so the next user of the object starts with none.
/// </summary>
public class LANVANIAEventPooled<T1, T2, T3> : LANVANIAEvent<T1, T2, T3>
{
	public void Dispose()
	{
		Clear();
	}
}
