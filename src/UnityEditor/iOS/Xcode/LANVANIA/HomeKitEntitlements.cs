/*
 * Holds the Apple HomeKit entitlement key as a static string; instances carry no state.
 */
using UnityEditor.iOS.Xcode;

namespace UnityEditor.iOS.Xcode.LANVANIA
{
	internal class HomeKitEntitlements
	{
		internal static readonly string Key = "com.apple.developer.homekit";

		public HomeKitEntitlements()
		{
		}
	}

}
