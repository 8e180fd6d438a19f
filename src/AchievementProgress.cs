/*
 * Read-only pairing of an achievement requirement with an integer progress count, both set by the
 * constructor.
 */
using System;

public struct AchievementProgress
{
	public AchievementProgress(AchievementRequirement requirement, int progress)
	{
		_requirement = requirement;
		_progress = progress;
	}
	
	public AchievementRequirement Requirement
	{
		get { return _requirement; }
	}

	public int Progress
	{
		get { return _progress; }
	}
	
	private AchievementRequirement _requirement;
	private int _progress;
}
