/*
 * Reports whether the clock is valid and raises OnServerTimeUpdate as a plain event.
 */
namespace gs.servertime
{
	public interface ServerTime
	{
		bool IsClockValid();

		event System.EventHandler OnServerTimeUpdate;
	}
}
