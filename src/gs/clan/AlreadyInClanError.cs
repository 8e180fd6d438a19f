/*
 * The APIError that mapErrorCode returns for the server code ALREADY_IN_CLAN.
 */
namespace gs.clan
{
	public class AlreadyInClanError : APIError
	{
		public AlreadyInClanError(string message) : base(message)
		{
		}
	}
}
