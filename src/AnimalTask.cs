/*
 * Shows one upgrade task row in the multi-task menu and handles buying it. Init fills the
 * description, icon and cost from the stage and its exchange, then picks one of three entry
 * states. A just-purchased task appears checked, then after 0.8 s shrinks and destroys itself. A
 * newly unlocked task pops in after a delay staggered by its index. Any other task simply appears.
 * Pressing upgrade records the purchase, advances the tutorial and clears the menu's click
 * listeners. It then pops all actions and pushes a chained sequence that upgrades the park and
 * either moves on to the next world or returns to the owning park.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimalTask : MonoBehaviour
{
	public RectTransform ThisRect;
	public LayoutElement ThisLayout;
	public Text Description;
	public RawImage Icon;
	public Text Cost;
	public GameObject Checkmark;
	public Button UpgradeButton;
	public Transform UpgradeButtonIcon;
	[HideInInspector]
	public bool NeedsToBeShifted;
	[HideInInspector]
	public bool IsJustPurchasedTask;
	[HideInInspector]
	public bool IsNewTask;

	private InventoryExchange _exchange;
	private SafariNodeStageData _stage;
	private SafariNodeData _node;
	private MultiTaskMenu _multiTaskMenu;
	private string _parkName;
	private int _indexOrder;
	private bool _isPlayingTutorial = false;
	private bool _isGateTask;

	private const float _delayInital = 0.8f;
	private const float _delayBetween = 0.1f;
	private const float _delayShowNext = 0.2f;

	public void Init(MultiTaskMenu menu, SafariNodeData node, SafariNodeStageData stage, string parkName, int index, bool newAnimalUnlock, bool gateTask = false)
	{
		_multiTaskMenu = menu;
		_stage = stage;
		_parkName = parkName;
		_indexOrder = index;
		_node = node;
		_isGateTask = gateTask;
		if (_stage != null && _multiTaskMenu != null)
		{
			// The row starts at zero scale; each branch below either sets the final scale or
			// animates up to it.
			transform.localScale = Vector3.zero;
			_exchange = SafariManager.GetExchangeForStage(_stage);
			if (Cost != null && _exchange != null)
			{
				Cost.text = _exchange.Cost.ToString();
			}

			if (UpgradeButton != null)
			{
				// Each Init call adds another listener; RemoveClick takes it off again.
				UpgradeButton.onClick.AddListener(onUpgradePressed);
			}
			if (ParkController.instance != null)
			{
				// Compares this stage with the one ParkController recorded as just purchased. Only
				// rows that are not that stage are checked for being newly unlocked.
				IsJustPurchasedTask = ParkController.instance.JustPurchasedStage == _stage;
				if (!IsJustPurchasedTask)
				{
					IsNewTask = ParkController.instance.IsTaskJustUnlocked(_stage);
				}
			}
			// When a new animal has been unlocked, the pop-in is suppressed and the task simply
			// appears at full size.
			if (newAnimalUnlock)
            {
				IsNewTask = false;
            }
			if (IsJustPurchasedTask)
			{
				if (Description != null)
				{
					Description.text = Localizer.Key(_stage.DescriptionLocKey);
				}
				if (Icon != null)
				{
					Icon.texture = TrackManager.GetTaskIcon(_stage.IconName);
				}
				if (Checkmark != null)
				{
					Checkmark.SetActive(true);
				}
				if (UpgradeButton != null)
				{
					UpgradeButton.gameObject.SetActive(false);
				}
				transform.localScale = Vector3.one;

				// The row stays fully visible for 0.8 s before AnimateOutJustPurchasedTask shrinks
				// and destroys it. OnDestroy cancels this pending call.
				Util.Invoke(this, AnimateOutJustPurchasedTask, _delayInital);
			}
            else
			{
				if (IsNewTask)
				{
					DelayIntroAnimation();
                }
                else
				{
					transform.localScale = Vector3.one;
				}
				if (Description != null)
				{
					Description.text = Localizer.Key(_stage.DescriptionLocKey);
				}
				if (Icon != null)
				{
					Icon.texture = TrackManager.GetTaskIcon(_stage.IconName);
				}
			}
		}
	}

	public void DelayIntroAnimation()
	{
		LeanTween.cancel(gameObject);
		// The delay is (index + 1) * 0.1 + 0.8 s, so index 2 waits 1.1 s. The sound uses the same
		// delay so it lands on the pop.
		SoundManager.PlaySFX("next_task", ((_indexOrder + 1) * _delayBetween + _delayInital));
		// The row grows to 1.05, then settles back to 1 with easeOutBack. Each half takes 0.2 s.
		LeanTween.scale(gameObject, Vector3.one * 1.05f, _delayShowNext).setDelay((_indexOrder + 1) * _delayBetween + _delayInital).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
		{
			LeanTween.scale(gameObject, Vector3.one, _delayShowNext).setEase(LeanTweenType.easeOutBack);
		});
	}

	private void AnimateOutJustPurchasedTask()
	{
		if (_stage != null)
		{
			LeanTween.scale(gameObject, Vector3.zero, _delayShowNext).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
			{
				Destroy(gameObject);
			});
		}
	}

	public void UpdateLayoutHeight(float height)
	{
		if (ThisLayout != null)
		{
			ThisLayout.minHeight = height;
		}
	}

	public void RemoveClick()
	{
		if (UpgradeButton != null)
		{
			UpgradeButton.onClick.RemoveListener(onUpgradePressed);
		}
	}

	private void onUpgradePressed()
	{
		// Presses are ignored while this row is tweening, such as during its intro or outro.
		if (UpgradeButton != null && _stage != null && !LeanTween.isTweening(gameObject))
		{
			if (ParkController.instance != null && transform.parent != null)
			{
				ParkController.instance.JustPurchasedAnyTask (_node, _stage, _indexOrder);
			}
			SoundManager.PlaySFX("button_press");
			SoundManager.PlaySFX("popup_close");

			if (TutorialManager.IsPlayingTutorial() && TutorialManager.instance != null)
			{
				_isPlayingTutorial = true;

				// Marks only the first of these three tutorial steps that is not yet completed, so
				// each press advances one step.
				if (!PlayerState.IsTutorialCompleted("GameIntro-4"))
				{
					PlayerState.TutorialCompleted("GameIntro-4");
				}
				else if (!PlayerState.IsTutorialCompleted("GameIntro-12"))
				{
					PlayerState.TutorialCompleted("GameIntro-12");
				}
				else if (!PlayerState.IsTutorialCompleted("GameIntro-12-2"))
				{
					PlayerState.TutorialCompleted("GameIntro-12-2");
				}

				TutorialManager.instance.ContinueSafariTutorial();
			}

			if (_multiTaskMenu != null && _multiTaskMenu.TaskListContent != null)
			{
				var content = _multiTaskMenu.TaskListContent.GetComponent<TaskListContent>();
				if (content != null)
				{
					content.RemoveClickListeners();
				}
			}

			// Clears every queued action so that the chain built below runs by itself.
			GameManager.ActionFSM.PopAll();

			if (_isGateTask)
			{
				ServiceManager.Analytics.TaskUpgradeButtonPressed(SafariManager.GetWorldIndex(_parkName), _stage.ExchangeId, string.Empty, _indexOrder);
				// A gate task opens the world after the current park. That world is loaded between
				// the door-in and door-out transitions.
				int nextIndex = SafariManager.GetWorldIndex(SafariManager.CurrentData.Name) + 1;
				GameManager.ActionFSM.Chain(new ActionUpgradePark(_stage, _exchange, true));
				GameManager.ActionFSM.Chain(new ActionQueueGateDialogs(true));
				GameManager.ActionFSM.Chain(new ActionShowLevelNodes());
				GameManager.ActionFSM.Chain(new ActionDoorIn(nextIndex));
				GameManager.ActionFSM.Chain(new ActionLoadWorld(nextIndex));
				GameManager.ActionFSM.Chain(new ActionWaitLoading());
				GameManager.ActionFSM.Chain(new ActionDoorOut(true));
				GameManager.ActionFSM.Chain(new ActionParkText());
				// The unlock reward popup is inserted only when the game mode enables it.
				if (GameConfig.instance.Mode.RewardForParkUnlock)
				{
					GameManager.ActionFSM.Chain(new ActionMenu("ParkUnlockRewardPopup", GameStateGroup.NONE));
				}
				GameManager.ActionFSM.Chain(new ActionCheckProgressionEvent());
				GameManager.ActionFSM.Chain(new ActionQueueSafariDialogs(true));
				GameManager.ActionFSM.Chain(new ActionSetGameState(GameState.WORLD));
				GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
				GameManager.ActionFSM.Chain(new ActionParkNotifyCheck());
				GameManager.ActionFSM.Chain(new ActionMapReady());
				GameManager.ActionFSM.Chain(new ActionMapSale());
				GameManager.ActionFSM.Chain(new ActionRateApp());
				GameManager.ActionFSM.PushChain(true);
			}
			else
			{
				ServiceManager.Analytics.TaskUpgradeButtonPressed(SafariManager.GetWorldIndex(_parkName), _stage.ExchangeId, _node.AnimalName, _indexOrder);
				// A task belonging to another park first loads that park behind a leaves
				// transition, then runs the upgrade.
				if (_parkName != SafariManager.CurrentData.Name)
				{
					GameManager.ActionFSM.Chain(new ActionLeavesIn());
					GameManager.ActionFSM.Chain(new ActionLoadWorld(SafariManager.GetWorldIndex(_parkName)));
					GameManager.ActionFSM.Chain(new ActionLeavesOut());
				}
				GameManager.ActionFSM.Chain(new ActionUpgradePark(_stage, _exchange));
				GameManager.ActionFSM.Chain(new ActionQueueSafariDialogs(true));
				GameManager.ActionFSM.Chain(new ActionShowLevelNodes());
				GameManager.ActionFSM.Chain(new ActionParkNotifyCheck());
				GameManager.ActionFSM.PushNext(new ActionLoadNewPlayerAnimal(PlayerManager.LocalPlayer));

				// _isPlayingTutorial is set above only during a tutorial. In that case the FTUE
				// action replaces reopening the menu and resetting the world and HUD state.
				if (_isPlayingTutorial)
				{
					GameManager.ActionFSM.Chain(new ActionAfterParkUpgradeFTUE());
				}
				else
				{
					if (autoPopupTaskMenuAfterUpgrade())
					{
						GameManager.ActionFSM.Chain(new ActionMultiTaskMenu(MultiTaskMenu.ContentType.TASKS, false));
					}
					GameManager.ActionFSM.Chain(new ActionSetGameState(GameState.WORLD));
					GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
				}
				GameManager.ActionFSM.Chain(new ActionMapReady());
				GameManager.ActionFSM.Chain(new ActionMapSale());

				GameManager.ActionFSM.PushChain(true);
			}

			if (_multiTaskMenu != null && ThisRect != null && UpgradeButton != null)
			{
				_multiTaskMenu.PurchasedClose(this, _exchange.Cost, transform.localPosition.y);
			}
		}
	}

	public void UpdateIconSize()
	{
		if (ThisRect != null && Icon != null)
		{
			// The icon is a square 10 units shorter than the row. For example, a 90-high row gives
			// an 80x80 icon.
			float result = ThisRect.sizeDelta.y - 10;
			Icon.rectTransform.sizeDelta = new Vector2(result, result);
		}
	}

	private bool autoPopupTaskMenuAfterUpgrade()
	{
		bool afterTaskAlways = GameConfig.instance.AutoPopupTaskMenuConfig.AfterTaskAlways;

		// Either config flag can trigger the popup. The second flag also needs the status menu to
		// report that a task notice can be shown.
		bool canUpgradeAnotherTask = GameConfig.instance.AutoPopupTaskMenuConfig.AfterTaskCanUpgrade && StatusMenu.instance.CanShowTaskNotice();
		
		return (afterTaskAlways || canUpgradeAnotherTask);
	}

	private void OnDestroy()
	{
		// Stops the tweens and the pending outro so that no callbacks run on this destroyed row.
		LeanTween.cancel(gameObject);
		Util.CancelInvoke(this, AnimateOutJustPurchasedTask);
	}
}
