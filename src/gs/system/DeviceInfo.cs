namespace gs.system
{
	/// <summary>
	/// Only named in SystemServices' signature.
	/// </summary>
	public class DeviceInfo
	{
	}
}
