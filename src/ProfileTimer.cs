/*
 * Measures named wall-clock intervals. StartTimer records Time.realtimeSinceStartup under a name,
 * and StopTimer logs the elapsed seconds to two decimals and then forgets the name. Stopping an
 * unstarted name does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ProfileTimer
{
	private static Dictionary<string, float> _timers = new Dictionary<string, float>();

	public static void StartTimer(string name)
	{
		if(_timers.ContainsKey(name))
		{
			_timers[name] = Time.realtimeSinceStartup;
		}
		else
		{
			_timers.Add(name, Time.realtimeSinceStartup);
		}
	}

	public static void StopTimer(string name)
	{
		if(_timers.ContainsKey(name))
		{
			float timeTaken = Time.realtimeSinceStartup - _timers[name];
			string msg = "Timer " + name + " @ "+ timeTaken.ToString("N2") +"s";
			Log.Info(typeof(ProfileTimer), msg);

			_timers.Remove(name);
		}
	}
}
