/*
 * Holds the Apple Siri entitlement key as a static string; instances carry no state.
 */
using UnityEditor.iOS.Xcode;

namespace UnityEditor.iOS.Xcode.LANVANIA
{
	internal class SiriEntitlements
	{
		internal static readonly string Key = "com.apple.developer.siri";

		public SiriEntitlements()
		{
		}
	}

}
