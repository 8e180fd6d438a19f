using System;

/// <summary>
/// When the park's task menu opens by itself after a level.
/// </summary>
[Serializable]
public class AutoPopupTaskMenuConfig
{
	public int LevelRequirement;
	public int IgnoresAllowed;
	public bool AfterTaskAlways;
	public bool AfterTaskCanUpgrade;
}
