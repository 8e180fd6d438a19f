namespace gs.util
{
	public static class PlatformUtils
	{
		/// <summary>
		/// The platform the game was built for, or null when it is none of the mobile ones.
		/// </summary>
		public static string GetPlatform()
		{
#if UNITY_ANDROID
			return "android";
#elif UNITY_IPHONE
			return "ios";
#else
			return null;
#endif
		}
	}
}
