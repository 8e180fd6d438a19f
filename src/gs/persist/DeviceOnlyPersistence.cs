namespace gs.persist
{
	/// <summary>
	/// Marks a persistence that keeps its data on the device.
	/// </summary>
	public interface DeviceOnlyPersistence
	{
	}
}
