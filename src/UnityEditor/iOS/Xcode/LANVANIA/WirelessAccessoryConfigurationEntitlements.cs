/*
 * Holds the wireless accessory configuration entitlement key as a static readonly string; the
 * empty constructor adds no state to instances.
 */
using UnityEditor.iOS.Xcode;

namespace UnityEditor.iOS.Xcode.LANVANIA
{
	internal class WirelessAccessoryConfigurationEntitlements
	{
		internal static readonly string Key = "com.apple.external-accessory.wireless-configuration";

		public WirelessAccessoryConfigurationEntitlements()
		{
		}
	}

}
