/*
 * The APIError that mapErrorCode returns for the server code ALREADY_CONNECTED.
 */
namespace gs.clan
{
	public class AlreadyConnectedError : APIError
	{
		public AlreadyConnectedError(string message) : base(message)
		{
		}
	}
}
