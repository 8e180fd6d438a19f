/*
 * Pairs the Info.plist device-capabilities key with the healthkit value; the key string is the
 * same as the one in GameCenterInfo.
 */
using UnityEditor.iOS.Xcode;

namespace UnityEditor.iOS.Xcode.LANVANIA
{
	internal class HealthInfo
	{
		internal static readonly string Key = "UIRequiredDeviceCapabilities";
		internal static readonly string Value = "healthkit";

		public HealthInfo()
		{
		}
	}

}
