using System;
using UnityEngine;

namespace SocialNetworkLayer
{
	/// <summary>
	/// A player's profile picture from its URL. Pictures are not fetched over the network here: a
	/// load reports an error, and the views keep their placeholder.
	/// </summary>
	public class SocialPictureLoader : ILoader<Texture2D>
	{
		private string _url;

		public SocialPictureLoader(string url)
		{
			_url = url;
			LoadCompletedEvent = new LANVANIAEvent<bool, ILoader<Texture2D>>();
		}

		public string LocationKey { get { return _url; } }
		public Texture2D LoadedObject { get; private set; }
		public bool IsError { get; private set; }
		public LANVANIAEvent<bool, ILoader<Texture2D>> LoadCompletedEvent { get; private set; }

		public void LoadObject()
		{
			LoadObject(null);
		}

		public void LoadObject(Action<LoadResult<Texture2D>> callback)
		{
			IsError = true;
			Util.SafeInvoke(callback, new LoadResult<Texture2D>(this, false));
			LoadCompletedEvent.Invoke(false, this);
		}

		public void ReleaseLoadedObject()
		{
			LoadedObject = null;
		}
	}
}
