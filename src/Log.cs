using System;

/// <summary>
/// The game's log. The context is the object or type the message is about; its class name heads
/// the line. Warnings and errors go out as Unity warnings and errors.
/// </summary>
public static class Log
{
	public static void Debug(object context, string message)
	{
		write(gs.log.LogLevel.Debug, context, message);
	}

	public static void Info(object context, string message)
	{
		write(gs.log.LogLevel.Info, context, message);
	}

	public static void Info(object context, string format, params object[] args)
	{
		write(gs.log.LogLevel.Info, context, string.Format(format, args));
	}

	public static void Warning(object context, string message)
	{
		write(gs.log.LogLevel.Warn, context, message);
	}

	public static void Error(object context, string message)
	{
		write(gs.log.LogLevel.Error, context, message);
	}

	public static void Error(string message)
	{
		write(gs.log.LogLevel.Error, null, message);
	}

	private static void write(gs.log.LogLevel level, object context, string message)
	{
		string text = "[" + level + "] " + message;
		if (context != null)
		{
			Type type = context as Type ?? context.GetType();
			text = "[" + level + "] " + type.Name + ": " + message;
		}

		if (level == gs.log.LogLevel.Error)
		{
			UnityEngine.Debug.LogError(text);
		}
		else if (level == gs.log.LogLevel.Warn)
		{
			UnityEngine.Debug.LogWarning(text);
		}
		else
		{
			UnityEngine.Debug.Log(text);
		}
	}
}
