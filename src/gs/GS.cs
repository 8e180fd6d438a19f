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

		private static ClientRunner _runner;

		/// <summary>
		/// Calls success once the runtime is ready, then asks the server for the player's clan; failure
		/// is not called, as nothing remote is waited for. The server's answers are handed on a frame
		/// later by a hidden runner object.
		/// </summary>
		public static void Init(IDictionary<string, object> descriptor, Action success, Action<APIError> failure)
		{
			Api = new Client(descriptor);
			if (_runner == null)
			{
				// First use, or the engine's objects are gone with a new start.
				UnityEngine.GameObject host = new UnityEngine.GameObject("~gs");
				UnityEngine.Object.DontDestroyOnLoad(host);
				_runner = host.AddComponent<ClientRunner>();
			}
			if (success != null)
			{
				success();
			}
			// The player's clan is known once the game listens (a clan it starts in is connected to, as one joined).
			Api.ClanManager.syncUser();
		}
	}
}
