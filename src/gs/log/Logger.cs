/*
 * Declares log levels, a manager that checks and logs by logger name and level, and a named logger
 * with a plain and a formatted call for each level.
 */
using System;

namespace gs.log
{
	public enum LogLevel
	{
		Debug=0,
		Info=1,
		Warn=2,
		Error=3,
		/// <summary>
		/// Levels rise from Debug at 0 to Error at 3, and Max at 4 is above every real level.
		/// </summary>
		Max=4
	}


	public interface LogManager
	{
		bool IsLogEnabled(string name, LogLevel level);

		/// <summary>
		/// args is passed as an array here, while the logger's formatted calls take params.
		/// </summary>
		void Log(LogLevel level, string name, string umsg, object[] args);
	}

	public interface Logger
	{
		string Name { get; }
		/// <summary>
		/// IsDebugEnabled is a shortcut for one level check.
		/// </summary>
		bool IsDebugEnabled {get;}

		bool IsLevelEnabled(LogLevel level);

		void Debug(String message);
		void Debug(String fmt, params object[] args);
	
		void Info(String message);
		void Info(String fmt, params object[] args);
	
		void Warn(String message);
		void Warn(String fmt, params object[] args);
		
		void Error(String message);
		void Error(String fmt, params object[] args);
	}
}
