/*
 * Holds the Apple associated-domains entitlement key as a static string for use by other code;
 * instances carry no state.
 */
using UnityEditor.iOS.Xcode;

namespace UnityEditor.iOS.Xcode.LANVANIA
{
	internal class AssociatedDomainsEntitlements
	{
		internal static readonly string Key = "com.apple.developer.associated-domains";

		public AssociatedDomainsEntitlements()
		{
		}
	}

}
