/*
 * Returned for NOT_CONNECTED server errors and for every NullClanManager request.
 */
namespace gs.clan
{
	public class NotConnectedError : APIError
	{
		public NotConnectedError(string message) : base(message)
		{
		}
	}
}
