namespace gs.backend
{
	/// <summary>
	/// A request for the backend; only named in Backend's signature.
	/// </summary>
	public class Request
	{
	}
}
