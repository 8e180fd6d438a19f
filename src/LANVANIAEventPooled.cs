/// <summary>
/// Event without arguments for objects that are pooled and reused: Dispose drops every handler,
/// so the next user of the object starts with none.
/// </summary>
public class LANVANIAEventPooled : LANVANIAEvent
{
	public void Dispose()
	{
		Clear();
	}
}
