/*
 * Turns the cheat console's log entries into one text block for reports. Each entry's message is
 * followed by its stack trace, with headed, newline-wrapped framing, and "empty" is written when
 * there are none.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class LANVANIAHockeyUtil
{
	public static string GetConsoleOutput(string log)
	{
		string console;
		try
		{
			// Get the console logs here.
			IEnumerable<LogInfo> logs = CheatConsole.Logs;
			StringBuilder sb = new StringBuilder();
				
			foreach (LogInfo info in logs)
			{
				sb.Append(info.Condition).AppendLine().AppendLine(info.StackTrace);
			}
				
			if (sb.Length == 0)
			{
				sb.Append("empty");
			}
			console = sb.ToString();			
		}
		catch (Exception cex)
		{
			// An exception while reading the logs becomes text in the result instead of
			// propagating to the caller.
			console = "Unable to get console information. Exception: \n" + cex;
		}
		
		return "\nConsole:\n" + console + "\n";
	}
}
