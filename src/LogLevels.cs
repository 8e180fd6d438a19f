/*
 * Serializable entries that assign a log level either to one class name or to a named group of
 * class names.
 */
using System.Collections.Generic;

[System.Serializable]
public class ClassLevel
{
	public string      className;
	public LogLevel    level;
}

[System.Serializable]
public class GroupLevel
{
	public string            groupName;
	public LogLevel          level;
	public List<string>		classes = new List<string>();
}
