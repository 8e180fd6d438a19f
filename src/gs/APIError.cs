namespace gs
{
	/// <summary>
	/// A failed call to the game's server, with the server's message.
	/// </summary>
	public class APIError
	{
		public APIError(string message)
		{
			Message = message;
		}

		public string Message { get; private set; }
	}
}
