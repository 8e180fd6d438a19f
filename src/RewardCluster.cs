/*
 * Selects one of five prefab layouts by item count (one to five), gathers the RewardView
 * components on that layout's direct children, fills them with the items in child order and
 * activates the layout. A count outside one to five leaves _layout unchanged, so on a fresh
 * instance nothing is shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class RewardCluster : MonoBehaviour
{
	[Header("Reward Layouts")]
	public GameObject SingleLayout;
	public GameObject DoubleLayout;
	public GameObject TripleLayout;
	public GameObject QuadLayout;
	public GameObject PentaLayout;
	private GameObject _layout;
	private List<RewardView> _rewardViews;
	private List<RedeemableItem> _redeemableItems;

	public GameObject ActiveLayout => _layout;

	public List<RewardView> ActiveRewards => _rewardViews;

	public void Init(List<RedeemableItem> redeemableItems)
	{
		_redeemableItems = redeemableItems;
		if (_redeemableItems != null)
		{
			if (_redeemableItems.Count == 1)
			{
				_layout = SingleLayout;
			}
			else if (_redeemableItems.Count == 2)
			{
				_layout = DoubleLayout;
			}
			else if (_redeemableItems.Count == 3)
			{
				_layout = TripleLayout;
			}
			else if (_redeemableItems.Count == 4)
			{
				_layout = QuadLayout;
			}
			else if (_redeemableItems.Count == 5)
			{
				_layout = PentaLayout;
			}
			if ((bool)_layout)
			{
				_rewardViews = getRewardViews(_layout);
				initRewardsForLayout(_rewardViews, _redeemableItems);
				_layout.SetActive(value: true);
			}
		}
	}

	private List<RewardView> getRewardViews(GameObject layout)
	{
		List<RewardView> list = new List<RewardView>();
		// Only direct children are scanned, and children without a RewardView are skipped, so a
		// view's index can differ from its child index.
		for (int i = 0; i < layout.transform.childCount; i++)
		{
			Transform child = layout.transform.GetChild(i);
			if ((bool)child)
			{
				RewardView component = child.GetComponent<RewardView>();
				if ((bool)component)
				{
					list.Add(component);
				}
			}
		}
		return list;
	}

	private void initRewardsForLayout(List<RewardView> rewardViews, List<RedeemableItem> rewards)
	{
		// The views are filled only when their count equals the item count; otherwise an error is
		// logged and no view is filled, though Init still activates the layout.
		if (_rewardViews != null && rewards != null && _rewardViews.Count == rewards.Count)
		{
			for (int i = 0; i < rewards.Count; i++)
			{
				rewardViews[i].InitFromReward(rewards[i]);
			}
		}
		else
		{
			Log.Error(typeof(RewardCluster), "RewardCluster initRewardsForLayout: RewardViews do not match RedeemableItems");
		}
	}
}
