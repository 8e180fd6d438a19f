namespace gs.persist
{
	/// <summary>
	/// Marks a persistence that must be present.
	/// </summary>
	public interface MandatoryPersistence
	{
	}
}
