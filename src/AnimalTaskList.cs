/*
 * Builds one animal's task panel in a safari park: it sets the description and silhouette, then
 * creates one AnimalTask row for each stage that is available to purchase and has an exchange.
 * Rows are stacked downward inside ContentTransform. The panel's height grows with the number of
 * rows, and a bar shows the share of stages that are complete. Callers such as a scrolling list
 * can read back the final height through GetHeight after Init.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AnimalTaskList : MonoBehaviour
{
	public Image AnimalSilhouetteIcon;

	public Text AnimalDescription;

	public Image RewardIcon;

	public Text RewardAmount;

	public GameObject AnimalTaskPrefab;

	public Transform ContentTransform;

	public Image ProgressBar;

	private List<AnimalTask> _tasks;

	private string _animalName;

	private SafariNodeData _node;

	private const float HEADER_HEIGHT = 70f;

	private const float TASK_HEIGHT = 30f;

	private const float BOTTOM_MARGIN = 5f;

	/// <summary>
	/// Counts only the rows actually created, so skipped stages leave no gaps in the stacking or in
	/// the height.
	/// </summary>
	private int _taskCount;

	private RectTransform _rectTransform;

	private MultiTaskMenu _multiTaskMenu;

	private string _parkName;

	public void Init(MultiTaskMenu menu, SafariNodeData node, string parkName)
	{
		_multiTaskMenu = menu;
		_node = node;
		_animalName = _node.AnimalName;
		_parkName = parkName;
		_rectTransform = GetComponent<RectTransform>();
		if (_node != null && AnimalDescription != null)
		{
			AnimalDescription.text = Localizer.Key(_node.FlavorTextKey);
		}
		if (AnimalSilhouetteIcon != null)
		{
			AnimalSilhouetteIcon.sprite = GameResourceManager.instance.LoadSprite(AnimalConfig.instance.GetIconName(_animalName));
		}
		_taskCount = 0;
		for (int i = 0; i < _node.Stages.Count; i++)
		{
			SafariNodeStageData stageData = _node.Stages[i];
			if (SafariData.IsStageAvailableToPurchase(_node, stageData))
			{
				InventoryExchange exchangeForStage = SafariManager.GetExchangeForStage(stageData);
				GameObject gameObject = Object.Instantiate(AnimalTaskPrefab);
				if (gameObject != null && exchangeForStage != null)
				{
					gameObject.SetActive(value: true);
					gameObject.transform.SetParent(ContentTransform, worldPositionStays: false);
					RectTransform component = gameObject.GetComponent<RectTransform>();
					if (component != null)
					{
						// Row n sits 30 units below the top, so the third row gets y = -60.
						component.anchoredPosition = new Vector2(component.anchoredPosition.x, -30f * (float)_taskCount);
					}
					AnimalTask component2 = gameObject.GetComponent<AnimalTask>();
					if (component2 != null)
					{
						// Passes the stage index i rather than the row count, and marks only the
						// node's first stage as first, even when that stage made no row.
						component2.Init(_multiTaskMenu, _node, stageData, _parkName, i, i == 0, false);
					}
					_taskCount++;
				}
			}
		}
		setHeight();
		updateProgress();
	}

	private void updateProgress()
	{
		if (_node != null)
		{
			// The fill is the share of all stages, not only the listed ones; 2 of 5 complete gives
			// 0.4. When every stage is complete the fill is left unchanged.
			int num = _node.Stages.Count((SafariNodeStageData s) => PlayerState.IsParkStepComplete(s.StageId));
			if (num < _node.Stages.Count && ProgressBar != null)
			{
				float num2 = (float)num / (float)_node.Stages.Count;
				ProgressBar.fillAmount = num2;
			}
		}
	}

	private void updateRewardIcon()
	{
		ParkReward parkReward = new ParkReward(_animalName);
		RewardContainer reward = RewardContainer.GetReward(_animalName);
		if (reward != null && parkReward != null && RewardIcon != null)
		{
			RedeemableItem redeemableItem = RedeemableItem.Create(reward.Items[0]);
			if (redeemableItem != null)
			{
				Sprite rewardSprite = redeemableItem.GetRewardSprite();
				RewardIcon.sprite = rewardSprite;
			}
		}
	}

	private void setHeight()
	{
		if (_rectTransform != null)
		{
			// Header plus rows plus margin: 3 rows give 70 + 90 + 5 = 165.
			_rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, 70f + 30f * (float)_taskCount + 5f);
		}
	}

	public float GetHeight()
	{
		// Valid only after Init has cached the RectTransform.
		return _rectTransform.sizeDelta.y;
	}
}
