/// <summary>
/// Event with one argument for objects that are pooled and reused: Dispose drops every handler, so
/// the next user of the object starts with none.
/// </summary>
public class LANVANIAEventPooled<T> : LANVANIAEvent<T>
{
	public void Dispose()
	{
		Clear();
	}
}
