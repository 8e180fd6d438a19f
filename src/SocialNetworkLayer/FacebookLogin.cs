/*
 * Wraps the Facebook SDK's sign-in, sign-out and feed share behind ISocialLogin, turning each SDK
 * success flag into ResponseCode.Ok or Failed. A PlayerPrefs flag set on a successful sign-in and
 * cleared on sign-out lets ShouldRelogin tell a player whose session was lost from one who never
 * signed in. LoginStatusChangedEvent is created in Awake, so Login and Logout must not run before
 * the component wakes.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace SocialNetworkLayer
{
	/// <summary>
	/// Sign-in through the Facebook SDK. A successful sign-in is remembered, so a later start
	/// without one asks the player to reconnect.
	/// </summary>
	public class FacebookLogin : MonoBehaviour, ISocialLogin
	{
		private const string WAS_LOGGED_IN_KEY = "facebook_was_logged_in";
		private static readonly List<string> PERMISSIONS = new List<string> { "public_profile", "user_friends" };

		public LANVANIAEvent LoginStatusChangedEvent { get; private set; }

		public bool IsLoggedIn
		{
			get { return FB.IsLoggedIn; }
		}

		public bool ShouldRelogin
		{
			// The default of 0 means a fresh install never asks to reconnect, and a failed sign-in
			// leaves the flag as it was.
			get { return PlayerPrefs.GetInt(WAS_LOGGED_IN_KEY, 0) == 1 && !IsLoggedIn; }
		}

		private void Awake()
		{
			LoginStatusChangedEvent = new LANVANIAEvent();
		}

		public void Login(Action<ResponseCode> callback)
		{
			FB.LogIn(PERMISSIONS, (bool success) =>
			{
				Log.Info(typeof(FacebookLogin), "Facebook sign-in " + (success ? "succeeded" : "failed"));
				if (success)
				{
					PlayerPrefs.SetInt(WAS_LOGGED_IN_KEY, 1);
				}
				// Raised on failure too, so listeners re-read IsLoggedIn rather than assume a
				// change.
				LoginStatusChangedEvent.Invoke();
				Util.SafeInvoke(callback, success ? ResponseCode.Ok : ResponseCode.Failed);
			});
		}

		public void Logout(Action<ResponseCode> callback)
		{
			FB.LogOut();
			PlayerPrefs.SetInt(WAS_LOGGED_IN_KEY, 0);
			LoginStatusChangedEvent.Invoke();
			Util.SafeInvoke(callback, ResponseCode.Ok);
		}

		public void Share(string story, Action<ResponseCode> callback)
		{
			FB.FeedShare(story, (bool success) =>
			{
				Log.Info(typeof(FacebookLogin), "Facebook share of " + story + (success ? " posted" : " not posted"));
				Util.SafeInvoke(callback, success ? ResponseCode.Ok : ResponseCode.Failed);
			});
		}
	}
}
