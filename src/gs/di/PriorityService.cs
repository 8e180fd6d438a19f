namespace gs.di
{
	/// <summary>
	/// Marks a service the injector loads with the priority singletons.
	/// </summary>
	public interface PriorityService
	{
	}
}
