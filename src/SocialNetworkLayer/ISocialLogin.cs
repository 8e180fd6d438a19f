using System;

namespace SocialNetworkLayer
{
	/// <summary>
	/// Sign-in to the social network.
	/// </summary>
	public interface ISocialLogin
	{
		/// <summary>
		/// Raised whenever the player signs in or out.
		/// </summary>
		LANVANIAEvent LoginStatusChangedEvent { get; }

		bool IsLoggedIn { get; }

		/// <summary>
		/// The player was signed in before and has lost the sign-in since.
		/// </summary>
		bool ShouldRelogin { get; }

		void Login(Action<ResponseCode> callback);
		void Logout(Action<ResponseCode> callback);

		/// <summary>
		/// Posts a story of the game to the network for the signed-in player.
		/// </summary>
		void Share(string story, Action<ResponseCode> callback);
	}
}
