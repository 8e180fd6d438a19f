using UnityEngine;

namespace LANVANIA
{
	public static class Plugin
	{
		/// <summary>
		/// The build's version, as the application reports it.
		/// </summary>
		public static string GetBuildVersion()
		{
			return Application.version;
		}
	}
}
