using System;
using System.Collections.Generic;

namespace gs
{
	/// <summary>
	/// Entry point of the services layer: Init builds the runtime from the game's descriptor and
	/// Api is that runtime. Each Init starts a new runtime over what is kept on disk.
	/// </summary>
	public static class GS
	{
		public static Client Api { get; private set; }

		/// <summary>
		/// Calls success once the runtime is ready, then asks the server for the player's clan; failure
		/// is not called, as nothing remote is waited for.
		/// </summary>
		public static void Init(IDictionary<string, object> descriptor, Action success, Action<APIError> failure)
		{
			Api = new Client(descriptor);
			if (success != null)
			{
				success();
			}
			// The player's clan is known once the game listens (a clan it starts in is connected to, as one joined).
			Api.ClanManager.syncUser();
		}
	}
}
