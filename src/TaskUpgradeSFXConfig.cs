/*
 * Maps animation names to lists of task upgrade sound effects, held in an asset loaded lazily from
 * Resources. Add skips a set whose AnimationName is already listed, and Play uses the first set
 * whose name matches. Play starts every entry of that set with the entry's own delay. Each entry
 * is named either by its customType string or by a fixed name mapped from its type. The
 * serializable set and entry classes carry this data, and their fields are marked for LitJson.
 */
using System;
using UnityEngine;

public class TaskUpgradeSFXConfig : JamConfig
{
	private static TaskUpgradeSFXConfig _instance;

	public System.Collections.Generic.List<TaskUpgradeSFXSet> TaskSFX = new System.Collections.Generic.List<TaskUpgradeSFXSet>();

	public static TaskUpgradeSFXConfig instance
	{
		get
		{
			// If the asset is missing or of another type, the as-cast leaves null, so every later
			// access tries the load again.
			if (_instance == null)
			{
				_instance = Resources.Load("TaskUpgradeSFXConfig") as TaskUpgradeSFXConfig;
			}
			return _instance;
		}
	}

	public void Add(TaskUpgradeSFXSet newSet)
	{
		bool flag = false;
		for (int i = 0; i < this.TaskSFX.Count; i++)
		{
			TaskUpgradeSFXSet taskUpgradeSFXSet = this.TaskSFX[i];
			if (taskUpgradeSFXSet.AnimationName == newSet.AnimationName)
			{
				flag = true;
				break;
			}
		}
		if (flag)
		{
			Log.Debug(typeof(TaskUpgradeSFXConfig), "SFX List already contains: " + newSet.AnimationName);
		}
		else
		{
			this.TaskSFX.Add(newSet);
		}
	}

	public void Play(string animationName)
	{
		TaskUpgradeSFXSet taskUpgradeSFXSet = null;
		bool flag = false;
		for (int i = 0; i < this.TaskSFX.Count; i++)
		{
			taskUpgradeSFXSet = this.TaskSFX[i];
			if (taskUpgradeSFXSet.AnimationName == animationName)
			{
				flag = true;
				break;
			}
		}
		// The loop leaves taskUpgradeSFXSet at the last item it checked, so flag is what stops an
		// unmatched name from playing that item's sounds.
		if (flag && taskUpgradeSFXSet != null && taskUpgradeSFXSet.SFXList != null && taskUpgradeSFXSet.SFXList.Count > 0)
		{
			for (int j = 0; j < taskUpgradeSFXSet.SFXList.Count; j++)
			{
				TaskUpgradeSFX taskUpgradeSFX = taskUpgradeSFXSet.SFXList[j];
				if (taskUpgradeSFX != null)
				{
					// A CUSTOM entry with an empty customType falls through to the mapping, which
					// has no CUSTOM case, so an empty name is passed.
					if (taskUpgradeSFX.Type == TaskSFXTypes.CUSTOM && !string.IsNullOrEmpty(taskUpgradeSFX.customType))
					{
						SoundManager.PlaySFX(taskUpgradeSFX.customType, taskUpgradeSFX.Delay, null);
					}
					else
					{
						SoundManager.PlaySFX(getSoundForCustomType(taskUpgradeSFX.Type), taskUpgradeSFX.Delay, null);
					}
				}
			}
		}
		else
		{
			Log.Debug(typeof(TaskUpgradeSFXConfig), "Could not find sound for: " + animationName);
		}
	}

	private string getSoundForCustomType(TaskSFXTypes type)
	{
		// A type without a case, such as CUSTOM, returns this empty string.
		string result = string.Empty;
		switch (type)
		{
			case TaskSFXTypes.FIRE:
				result = "task_upgrade_fire";
				break;
			case TaskSFXTypes.WATER:
				result = "task_upgrade_water";
				break;
			case TaskSFXTypes.FAN_OUT:
				result = "task_upgrade_fan";
				break;
			case TaskSFXTypes.LARGE_DROP:
				result = "task_upgrade_large_drop";
				break;
			case TaskSFXTypes.SMALL_DROP:
				result = "task_upgrade_small_drop";
				break;
		}
		return result;
	}
}

[Serializable]
public class TaskUpgradeSFXSet
{
	[LitJson.JsonInclude]
	[HideInInspector]
	public string Name;

	[LitJson.JsonInclude]
	[HideInInspector]
	public string AnimationName;

	[LitJson.JsonInclude]
	public System.Collections.Generic.List<TaskUpgradeSFX> SFXList;
}

[Serializable]
public class TaskUpgradeSFX
{
	[LitJson.JsonInclude]
	public TaskSFXTypes Type;

	[LitJson.JsonInclude]
	public string customType;

	[LitJson.JsonInclude]
	public float Delay;
}
