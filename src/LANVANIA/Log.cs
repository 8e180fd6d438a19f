namespace LANVANIA
{
	/// <summary>
	/// The game's log as seen from the LANVANIA namespaces; it writes through the global Log.
	/// </summary>
	public static class Log
	{
		public static void Debug(object context, string message)
		{
			global::Log.Debug(context, message);
		}

		public static void Debug(object context, string format, params object[] args)
		{
			global::Log.Debug(context, string.Format(format, args));
		}

		public static void Info(object context, string message)
		{
			global::Log.Info(context, message);
		}

		public static void Warning(object context, string message)
		{
			global::Log.Warning(context, message);
		}

		public static void Error(object context, string message)
		{
			global::Log.Error(context, message);
		}
	}
}
