/*
 * Holds the Apple HealthKit entitlement key as a static string; instances carry no state.
 */
using UnityEditor.iOS.Xcode;

namespace UnityEditor.iOS.Xcode.LANVANIA
{
	internal class HealthKitEntitlements
	{
		internal static readonly string Key = "com.apple.developer.healthkit";

		public HealthKitEntitlements()
		{
		}
	}

}
