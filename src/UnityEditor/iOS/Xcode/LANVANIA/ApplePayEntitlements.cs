/*
 * Holds the Apple in-app payments entitlement key as a static string; instances carry no state.
 */
using UnityEditor.iOS.Xcode;

namespace UnityEditor.iOS.Xcode.LANVANIA
{
	internal class ApplePayEntitlements
	{
		internal static readonly string Key = "com.apple.developer.in-app-payments";

		public ApplePayEntitlements()
		{
		}
	}

}
