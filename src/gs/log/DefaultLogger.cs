/*
 * Logger that prefixes each message with its name and sends it to Unity's console, choosing
 * LogError, LogWarning or Log by level. One static Level, shared by every instance, sets the
 * threshold. The format overloads run string.Format before write checks the threshold, so a
 * dropped Debug message is still formatted.
 */
using System;

namespace gs.log
{
	/// <summary>
	/// Writes "[name] message" to the engine's log. Info and above are written, Debug is not.
	/// </summary>
	public class DefaultLogger : Logger
	{
		/// <summary>
		/// Changing it affects every logger at once, including ones already created.
		/// </summary>
		public static LogLevel Level = LogLevel.Info;

		public DefaultLogger(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public bool IsDebugEnabled { get { return IsLevelEnabled(LogLevel.Debug); } }

		public bool IsLevelEnabled(LogLevel level)
		{
			// Compares enum values, so with Level at Info a message is written only when its
			// level's value is at least Info's.
			return level >= Level;
		}

		public void Debug(String message) { write(LogLevel.Debug, message); }
		public void Debug(String fmt, params object[] args) { write(LogLevel.Debug, string.Format(fmt, args)); }
		public void Info(String message) { write(LogLevel.Info, message); }
		public void Info(String fmt, params object[] args) { write(LogLevel.Info, string.Format(fmt, args)); }
		public void Warn(String message) { write(LogLevel.Warn, message); }
		public void Warn(String fmt, params object[] args) { write(LogLevel.Warn, string.Format(fmt, args)); }
		public void Error(String message) { write(LogLevel.Error, message); }
		public void Error(String fmt, params object[] args) { write(LogLevel.Error, string.Format(fmt, args)); }

		private void write(LogLevel level, string message)
		{
			if (!IsLevelEnabled(level))
			{
				return;
			}
			string line = "[" + Name + "] " + message;
			// Any level above Error also goes to LogError.
			if (level >= LogLevel.Error)
			{
				UnityEngine.Debug.LogError(line);
			}
			else if (level == LogLevel.Warn)
			{
				UnityEngine.Debug.LogWarning(line);
			}
			else
			{
				UnityEngine.Debug.Log(line);
			}
		}
	}
}
