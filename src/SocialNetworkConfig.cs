/*
 * Network always returns Facebook; no other value is ever produced.
 */
using UnityEngine;

public static class SocialNetworkConfig
{
	public static SocialNetwork Network
	{
		get
		{
			SocialNetwork network = SocialNetwork.Facebook;

			return network;
		}
	}
}
