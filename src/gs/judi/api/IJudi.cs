/*
 * Declares a single call that returns an id string.
 */
namespace gs.judi.api
{
	public interface IJudi
	{
		string GetID();
	}
}
