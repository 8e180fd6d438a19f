/*
 * Pairs the Info.plist device-capabilities key with the gamekit value; the key string is the same
 * as the one in HealthInfo.
 */
using UnityEditor.iOS.Xcode;

namespace UnityEditor.iOS.Xcode.LANVANIA
{
	internal class GameCenterInfo
	{
		internal static readonly string Key = "UIRequiredDeviceCapabilities";
		internal static readonly string Value = "gamekit";

		public GameCenterInfo()
		{
		}
	}

}
