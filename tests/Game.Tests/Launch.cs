namespace Game.Tests
{
	using System.IO;
	using System.Reflection;
	using UnityEngine;

	/// <summary>
	/// The set-up the test classes share: a new start of the program, as far as a test needs it.
	/// </summary>
	internal static class Launch
	{
		/// <summary>
		/// The engine stand-in emptied and a new, empty data folder, as on a first start.
		/// </summary>
		public static string NewInstall()
		{
			EngineHost.Reset();
			string folder = Directory.CreateTempSubdirectory().FullName;
			Application.persistentDataPath = folder;
			return folder;
		}

		/// <summary>
		/// A new start over a new data folder, or again over the given one, with the services
		/// started as SplashController starts them.
		/// </summary>
		public static string WithServices(string folder = null)
		{
			if (folder == null)
			{
				folder = NewInstall();
			}
			else
			{
				EngineHost.Reset();
				Application.persistentDataPath = folder;
			}
			EmptyServices();
			ServiceManager.M3AClient.InitService(null);
			return folder;
		}

		/// <summary>
		/// ServiceManager keeps each service in a static field for the life of the program, and the
		/// game has no way to empty them (their setters' hotswap does nothing): they are emptied
		/// here, as a new program starts with them.
		/// </summary>
		public static void EmptyServices()
		{
			foreach (FieldInfo service in typeof(ServiceManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			{
				service.SetValue(null, null);
			}
		}

		/// <summary>
		/// Runs frames until the server's answer has come (at a later frame than its request, as a
		/// network's), at most ten.
		/// </summary>
		public static void Answered(System.Func<bool> answered)
		{
			Xunit.Assert.True(EngineHost.RunUntil(answered, 10), "no answer from the server");
		}
	}
}
