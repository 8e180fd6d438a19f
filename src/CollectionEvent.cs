using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Collect pieces of one block over the levels played: each tier's goal is worked through in turn,
/// and reaching it gives that tier's rewards once. Progress is saved per event run.
/// </summary>
[Serializable]
public class CollectionEvent : BaseCollectionEvent
{
	public List<CollectionTier> Tiers = new List<CollectionTier>();
	public List<SerializedRedeemableItem> UpsellRewards = new List<SerializedRedeemableItem>();
	public string UpsellSku;

	// The tier whose reward dialog is still to show.
	private CollectionTier _rewardTier;

	[JsonIgnore]
	public override string Name
	{
		get { return "Collection Event"; }
	}

	[JsonIgnore]
	public StoreProduct StoreProduct
	{
		get { return string.IsNullOrEmpty(UpsellSku) ? null : new StoreProduct(UpsellSku, null); }
	}

	[JsonIgnore]
	public bool Upsold
	{
		get { return PlayerState.GetBool(persistKey() + "_upsold"); }
		set { PlayerState.SetValue(persistKey() + "_upsold", value); }
	}

	[JsonIgnore]
	public int LevelProgress
	{
		get { return _levelProgress; }
	}

	public static CollectionEvent Get()
	{
		return ServiceManager.SocialEventsManager.GetActiveEvent<CollectionEvent>();
	}

	public override void Init()
	{
		for (int i = 0; i < Tiers.Count; i++)
		{
			Tiers[i].Index = i;
		}
		LoadPersistedData();
	}

	/// <summary>
	/// The first tier not yet reached; null once all are.
	/// </summary>
	public CollectionTier GetActiveTier()
	{
		return Tiers.Find(t => !t.IsComplete);
	}

	public CollectionGoal GetActiveGoal()
	{
		CollectionTier tier = GetActiveTier();
		return tier != null ? tier.Goal : null;
	}

	public override bool IsComplete()
	{
		return GetActiveTier() == null;
	}

	public override void SetActive(bool flag)
	{
		base.SetActive(flag);
		WorldEventManager.TriggerEvent(WorldEventType.COLLECTION_EVENT_CHANGED, flag);
	}

	public override void Collect(string blockName)
	{
		CollectionGoal goal = GetActiveGoal();
		if (canCollect() && goal != null && goal.Name == GoalNameFromBlockName(blockName))
		{
			_levelProgress++;
			_collectedForFeedbackCount++;
		}
	}

	public override void ResetCollectedForFeedback()
	{
		CollectionGoal goal = GetActiveGoal();
		if (_collectedForFeedbackCount > 0 && goal != null)
		{
			SendFeedbackEvent(goal.Name, _collectedForFeedbackCount);
		}
		_collectedForFeedbackCount = 0;
	}

	/// <summary>
	/// A won level hands its pieces to the active goal. Reaching the goal gives the tier's rewards
	/// and queues its reward dialog; the next tier starts from nothing.
	/// </summary>
	public override void CompleteLevel(bool win, int levelNum)
	{
		CollectionTier tier = GetActiveTier();
		if (win && canCollect() && tier != null && _levelProgress > 0)
		{
			tier.Goal.Progress = Math.Min(tier.Goal.Amount, tier.Goal.Progress + _levelProgress);
			if (tier.IsComplete)
			{
				Log.Info(typeof(CollectionEvent), "Collection tier " + tier.Index + " complete");
				GiveRewards(tier.Rewards);
				_rewardTier = tier;
			}
			SavePersistedData();
		}
		_levelProgress = 0;
		_collectedForFeedbackCount = 0;
	}

	public override bool CanShowIntroDialog()
	{
		return base.CanShowIntroDialog() && GetActiveTier() != null;
	}

	public override void ShowIntroDialog()
	{
		base.ShowIntroDialog();
		GameManager.ActionFSM.Chain(new ActionCollectionEventIntro(GetActiveTier()));
	}

	public override bool CanShowRewardDialog()
	{
		return _rewardTier != null;
	}

	public override void ShowRewardDialog()
	{
		GameManager.ActionFSM.Chain(new ActionCollectionEventRewards(_rewardTier, _rewardTier.Index));
		_rewardTier = null;
	}

	public override void SavePersistedData()
	{
		for (int i = 0; i < Tiers.Count; i++)
		{
			PlayerState.SetValue(persistKey() + "_" + i, Tiers[i].Goal.Progress);
		}
	}

	public override void LoadPersistedData()
	{
		for (int i = 0; i < Tiers.Count; i++)
		{
			Tiers[i].Goal.Progress = PlayerState.GetInt(persistKey() + "_" + i);
		}
	}

	public override string GetEventTrackingName()
	{
		return "collection_" + EventId;
	}

	public override int GetEvenTrackingPercentCompletion()
	{
		CollectionTier tier = GetActiveTier();
		return Tiers.Count == 0 ? 0 : 100 * (tier == null ? Tiers.Count : tier.Index) / Tiers.Count;
	}

	private string persistKey()
	{
		return "collection_" + EventId + "_" + GetPersistedStartTimestamp();
	}
}
