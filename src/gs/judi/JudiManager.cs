namespace gs.judi
{
	/// <summary>
	/// The device's unique id (JUDI) as analytics and attribution report it.
	/// </summary>
	public static class JudiManager
	{
		public static string GetJUDI()
		{
			return UnityEngine.SystemInfo.deviceUniqueIdentifier;
		}
	}
}
