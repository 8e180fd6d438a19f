using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Chests placed along the level track: each tier's chest opens when the player beats the level
/// it sits on, counted from the level the player had when the event began. What was collected is
/// saved per event run.
/// </summary>
[Serializable]
public class ProgressionEvent : SocialEvent
{
	public List<PETier> Tiers = new List<PETier>();

	private const string INTRO_MENU = "EventProgressionIntroMenu";

	[JsonIgnore]
	public override string Name
	{
		get { return "Progression Event"; }
	}

	public override void Init()
	{
		LoadPersistedData();
	}

	/// <summary>
	/// The first activation fixes the start level the chests are counted from.
	/// </summary>
	public override void SetActive(bool flag)
	{
		base.SetActive(flag);
		if (flag && !PlayerState.HasValue(persistKey() + "_start"))
		{
			PlayerState.SetValue(persistKey() + "_start", PlayerState.MaxLevelCompleted);
			LoadPersistedData();
		}
		WorldEventManager.TriggerEvent(WorldEventType.PROGRESSION_EVENT_CHANGED, flag);
	}

	public override bool IsComplete()
	{
		return base.IsComplete() || Tiers.TrueForAll(t => t.Collected);
	}

	public override void CompleteLevel(bool win, int levelNum)
	{
		if (win && Tiers.Exists(t => t.IsComplete && !t.Collected))
		{
			WorldEventManager.TriggerEvent(WorldEventType.PROGRESSION_EVENT_CHANGED, true);
		}
	}

	public override void ShowIntroDialog()
	{
		base.ShowIntroDialog();
		ShowIntro(true);
	}

	/// <summary>
	/// Chained after the dialogs already queued, or opened at once.
	/// </summary>
	public void ShowIntro(bool chain)
	{
		if (chain)
		{
			MenuManager.ChainMenuState(new ActionMenu(INTRO_MENU, GameStateGroup.WORLD));
		}
		else
		{
			MenuManager.PushMenu(INTRO_MENU);
		}
	}

	public void ShowChestInfoDialog(int level)
	{
		PETier tier = Tiers.Find(t => t.CalculatedLevel == level);
		if (tier != null)
		{
			MenuManager.ChainMenuState(new ActionProgressionRewardPreviewMenu(tier));
			GameManager.ActionFSM.PushChainLast();
		}
	}

	public override void SavePersistedData()
	{
		foreach (PETier tier in Tiers)
		{
			PlayerState.SetValue(persistKey() + "_" + tier.Tier, tier.Collected);
		}
	}

	public override void LoadPersistedData()
	{
		int start = PlayerState.HasValue(persistKey() + "_start") ? PlayerState.GetInt(persistKey() + "_start") : PlayerState.MaxLevelCompleted;
		foreach (PETier tier in Tiers)
		{
			tier.CalculatedLevel = start + tier.Levels;
			tier.Collected = PlayerState.GetBool(persistKey() + "_" + tier.Tier);
		}
	}

	public override string GetEventTrackingName()
	{
		return "progression_" + EventId;
	}

	private string persistKey()
	{
		return "progression_" + EventId + "_" + GetPersistedStartTimestamp();
	}
}
