namespace gs
{
	/// <summary>
	/// Only named in SyncOp's signature.
	/// </summary>
	public interface SyncOpServices
	{
	}
}
