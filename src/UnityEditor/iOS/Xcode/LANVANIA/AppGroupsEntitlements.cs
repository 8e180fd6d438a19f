/*
 * Holds the Apple application-groups entitlement key as a static string; instances carry no state.
 */
using UnityEditor.iOS.Xcode;

namespace UnityEditor.iOS.Xcode.LANVANIA
{
	internal class AppGroupsEntitlements
	{
		internal static readonly string Key = "com.apple.security.application-groups";

		public AppGroupsEntitlements()
		{
		}
	}

}
