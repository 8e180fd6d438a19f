/*
 * Holds the inter-app audio entitlement key as a static string; instances carry no state.
 */
using UnityEditor.iOS.Xcode;

namespace UnityEditor.iOS.Xcode.LANVANIA
{
	internal class AudioEntitlements
	{
		internal static readonly string Key = "inter-app-audio";

		public AudioEntitlements()
		{
		}
	}

}
