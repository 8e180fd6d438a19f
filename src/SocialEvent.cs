using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// A timed live event. It runs from its start to its end time (UTC seconds, read against the
/// server time of the gs runtime) for players past its minimum level. SocialEventsManager switches
/// it on and off as the clock crosses those times and asks it for its dialogs.
/// </summary>
[Serializable]
public abstract class SocialEvent
{
	public string EventId;

	[SerializeField]
	[JsonInclude]
	protected long _startTime;
	[SerializeField]
	[JsonInclude]
	protected long _endTime;
	[SerializeField]
	[JsonInclude]
	protected int _minLevel;

	// The state last given to SetActive; the manager compares it with IsActive each tick.
	private bool _active;

	private const string INTRO_SHOWN_KEY = "event_intro_";

	[JsonIgnore]
	public virtual string Name
	{
		get { return EventId; }
	}

	public abstract void Init();

	public long GetStartTime()
	{
		return _startTime;
	}

	public void SetStartTime(long time)
	{
		_startTime = time;
	}

	public long GetEndTime()
	{
		return _endTime;
	}

	public void SetEndTime(long time)
	{
		_endTime = time;
	}

	public virtual bool IsActive()
	{
		long now = Util.GetUTCSeconds();
		return now >= _startTime && now < _endTime && PlayerState.MaxLevelCompleted >= _minLevel;
	}

	public virtual void SetActive(bool flag)
	{
		_active = flag;
		Log.Info(typeof(SocialEvent), Name + (flag ? " started" : " ended"));
	}

	public bool CheckChangeToActive()
	{
		return !_active && IsActive();
	}

	public bool CheckChangeToInactive()
	{
		return _active && !IsActive();
	}

	public virtual bool IsComplete()
	{
		return Util.GetUTCSeconds() >= _endTime;
	}

	/// <summary>
	/// Zero once the end has passed.
	/// </summary>
	public TimeSpan TimeLeft()
	{
		return TimeSpan.FromSeconds(Math.Max(0L, _endTime - Util.GetUTCSeconds()));
	}

	public TimeSpan TimeToStart()
	{
		return TimeSpan.FromSeconds(Math.Max(0L, _startTime - Util.GetUTCSeconds()));
	}

	/// <summary>
	/// With a valid server clock, brings the on/off state in line with the current time at once
	/// instead of waiting for the next tick.
	/// </summary>
	public void ValidateClock()
	{
		if (ServiceManager.M3AClient.IsClockValid)
		{
			if (CheckChangeToActive())
			{
				SetActive(true);
			}
			else if (CheckChangeToInactive())
			{
				SetActive(false);
			}
		}
	}

	public virtual void PrintEventStatus()
	{
		Log.Debug(typeof(SocialEvent), Name + " is " + (IsActive() ? "ON" : "OFF"));
	}

	/// <summary>
	/// The intro shows once per event id.
	/// </summary>
	public virtual bool CanShowIntroDialog()
	{
		return IsActive() && !PlayerState.GetBool(INTRO_SHOWN_KEY + EventId);
	}

	public virtual void ShowIntroDialog()
	{
		PlayerState.SetValue(INTRO_SHOWN_KEY + EventId, true);
	}

	public virtual bool CanShowRewardDialog()
	{
		return false;
	}

	public virtual void ShowRewardDialog()
	{
	}

	public virtual bool ShouldWarnOnGameEnd()
	{
		return false;
	}

	public virtual void ShowWarningOnGameEnd(Action acceptCallback, Action declineCallback)
	{
		acceptCallback();
	}

	/// <summary>
	/// A debug event running from now until end.
	/// </summary>
	public virtual void SetFakeEvent(long end)
	{
		EventId = "FAKE";
		_startTime = Util.GetUTCSeconds();
		_endTime = end;
		_minLevel = 0;
		Init();
	}

	public virtual void TurnOff()
	{
		_endTime = Util.GetUTCSeconds();
	}

	public virtual void CompleteLevel(bool win, int levelNum)
	{
	}

	public virtual Sprite GetIcon()
	{
		return null;
	}

	/// <summary>
	/// The start that keys the event's saved progress, so a new run of an event id starts afresh.
	/// </summary>
	public virtual long GetPersistedStartTimestamp()
	{
		return _startTime;
	}

	public virtual void SavePersistedData()
	{
	}

	public virtual void LoadPersistedData()
	{
	}

	public virtual string GetEventTrackingName()
	{
		return EventId;
	}

	public virtual int GetEvenTrackingPercentCompletion()
	{
		return 0;
	}

	public void GiveRewards(List<RedeemableItem> rewards)
	{
		PlayerState.AddGameBonus(rewards, Name);
	}

	public void GiveReward(RedeemableItem item)
	{
		PlayerState.AddGameBonus(item, Name);
	}

	/// <summary>
	/// The goal a broken block counts for: a coloured piece ("red_rocket") counts for its colour,
	/// any other block for its own name.
	/// </summary>
	public static string GoalNameFromBlockName(string blockName)
	{
		string result = blockName;
		if (!string.IsNullOrEmpty(blockName))
		{
			int split = blockName.IndexOf('_');
			BlockColors color;
			if (split > 0 && Enum.TryParse(blockName.Substring(0, split), true, out color))
			{
				result = blockName.Substring(0, split);
			}
		}
		return result;
	}
}
