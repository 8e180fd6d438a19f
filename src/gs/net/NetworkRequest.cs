namespace gs.net
{
	/// <summary>
	/// Only named in the Network and Authentication signatures.
	/// </summary>
	public class NetworkRequest
	{
	}
}
