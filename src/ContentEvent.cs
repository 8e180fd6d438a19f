using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// A map of extra levels played in order: Progress is the number of the level to play next,
/// counted from 1, and moves on with each one won. It is saved per event run.
/// </summary>
[Serializable]
public class ContentEvent : SocialEvent
{
	public List<string> Levels = new List<string>();

	// Set while one of the event's own levels is being played.
	private bool _playing;

	[JsonIgnore]
	public override string Name
	{
		get { return "Content Event"; }
	}

	[JsonIgnore]
	public int Progress
	{
		get { return Math.Max(1, PlayerState.GetInt(persistKey())); }
		private set { PlayerState.SetValue(persistKey(), value); }
	}

	public override void Init()
	{
		_playing = false;
	}

	public override bool IsComplete()
	{
		return base.IsComplete() || Progress > Levels.Count;
	}

	public override void SetActive(bool flag)
	{
		base.SetActive(flag);
		WorldEventManager.TriggerEvent(WorldEventType.CONTENT_EVENT_CHANGED, flag);
	}

	public void StartLevel()
	{
		_playing = true;
	}

	public override void CompleteLevel(bool win, int levelNum)
	{
		if (_playing && win && IsActive() && !IsComplete())
		{
			Progress = Progress + 1;
		}
		_playing = false;
	}

	public void GoToEventMap()
	{
		GameManager.State = GameState.CONTENT_EVENT;
		MenuManager.PushMenu("ContentEventMenu");
	}

	public override bool CanShowIntroDialog()
	{
		return base.CanShowIntroDialog() && !IsComplete();
	}

	public override void ShowIntroDialog()
	{
		base.ShowIntroDialog();
		MenuManager.ChainMenuState(new ActionMenu("EventContentIntroMenu", GameStateGroup.WORLD));
	}

	public override string GetEventTrackingName()
	{
		return "content_" + EventId;
	}

	public override int GetEvenTrackingPercentCompletion()
	{
		return Levels.Count == 0 ? 0 : 100 * Math.Min(Levels.Count, Progress - 1) / Levels.Count;
	}

	private string persistKey()
	{
		return "content_" + EventId + "_" + GetPersistedStartTimestamp();
	}
}
