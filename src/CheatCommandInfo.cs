/*
 * Holds one console command's display name, sort priority, group label and the callback that runs
 * it from a typed command string.
 */
using System;

[Serializable]
public struct CheatCommandInfo {
	public string ElementName;
	public int Priority;
	public System.Action<string> Action;
	public string GroupName;
	public CheatCommandInfo (string elementName, int priority ,Action<string> action, string groupName)
	{
		this.ElementName = elementName;
		this.Priority = priority;
		this.Action = action;
		this.GroupName = groupName;
	}
}
