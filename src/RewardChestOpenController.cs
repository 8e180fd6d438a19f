/*
 * Runs a modal chest-opening sequence: Init stores the chest type and rewards, closes any piggy
 * bank menu, locks the camera, pops in the open button and asynchronously spawns the chest prefab.
 * When the chest arrives it is parented under ChestParent on the UI layer and then either opens
 * itself after 0.2 s, when the config auto-opens chests, or idles until OpenChest is called.
 * OpenChest plays the open animation and, 1.8 s later, ShowRewards spawns one reward item per
 * reward that flies from the chest to a locator chosen by reward count. DismissPanel plays the
 * claim animations and, 2 s later, dismisses the rewards, unlocks the camera, pops the action
 * state and closes the menu. OnDestroy cancels pending invokes and tweens so no delayed callback
 * runs on destroyed objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardChestOpenController : MonoBehaviour
{
	public Animator AnimController;
	public Canvas MainCanvas;
	public GameObject RewardItemPrefab;
	public Transform RewardParent;
	public Transform ChestParent;
	public GameObject OpenButton;
	public GameObject CollectButton;
	public Transform[] Rewards1Locators;
	public Transform[] Rewards2Locators;
	public Transform[] Rewards3Locators;
	private Animator _chestAnim;
	/// <summary>
	/// Set once OpenChest runs so repeated taps or the auto-open call cannot replay the open
	/// sequence.
	/// </summary>
	private bool _chestOpened;
	private GameObject _currentChest;
	private List<RedeemableItem> _rewards = new List<RedeemableItem>();
	private ChestType _chestType;
	private bool _hasIntroAnim;
	private const string _animIntro = "RewardChestOpen";
	private const string ANIM_NAME_OUTRO = "Outro";
	private List<ChestRewardController> _loadedRewards = new List<ChestRewardController>();
	/// <summary>
	/// Blocks repeat DismissPanel calls during its 2 s wait and is cleared when that wait ends.
	/// </summary>
	private bool _claimRewardsPressed;
	private const float CHEST_OPEN_START_DELAY = 0.2f;
	private const float SHOW_REWARDS_INTERVAL = 0.4f;
	private const float SHOW_REWARDS_START_DELAY = 1.8f;

	public void Init(ChestType chestType, List<RedeemableItem> rewards, bool introAnim = false)
	{
		_chestType = chestType;
		_rewards = rewards;
		_hasIntroAnim = introAnim;
		if ((bool)MenuManager.GetMenu("PiggyBankMenu"))
		{
			MenuManager.PopMenu("PiggyBankMenu", 0.25f);
		}
		CameraManager.Lock(locked: true);
		if ((bool)MainCanvas)
		{
			MainCanvas.worldCamera = CameraManager.GetUICamera();
		}
		if (_hasIntroAnim && (bool)AnimController)
		{
			AnimController.Play("RewardChestOpen");
		}
		if ((bool)OpenButton && (bool)CollectButton)
		{
			// The open button is shown only when chests do not auto-open, and it scales from zero
			// to half size with an overshoot ease.
			OpenButton.SetActive(!GameConfig.instance.StarChest.AutoOpenChest);
			CollectButton.SetActive(value: false);
			OpenButton.transform.localScale = Vector3.zero;
			LeanTween.scale(OpenButton, Vector3.one * 0.5f, 0.3f).setEase(LeanTweenType.easeOutBack);
		}
		SoundManager.PlaySFX("open_chest_menu");
		WorldEventManager.TriggerEvent(WorldEventType.CHEST_MENU_OPENED, null);
		InitChest();
	}

	private void InitChest()
	{
		_chestOpened = false;
		loadChest();
	}

	private void loadChest()
	{
		if ((bool)_currentChest)
		{
			AssetLoader.Despawn(base.gameObject, _currentChest.gameObject);
			_currentChest = null;
		}
		if (!_currentChest)
		{
			string prefabForType = ChestConfig.GetPrefabForType(_chestType);
			AssetLoader.Spawn<AssetLoader>(base.gameObject, prefabForType, delegate(GameObject chestObj)
			{
				// The spawn callback can arrive after this controller is destroyed; Unity's
				// overloaded comparison treats a destroyed object as null, so nothing is touched
				// then.
				if (chestObj != null && this != null)
				{
					_currentChest = chestObj;
					Util.SetLayerAll(_currentChest, LayerMask.NameToLayer("UI"));
					_currentChest.transform.SetParent(ChestParent);
					_currentChest.transform.localPosition = Vector3.zero;
					_currentChest.transform.localRotation = Quaternion.identity;
					_currentChest.transform.localScale = Vector3.one * 2.6f;
					_chestAnim = _currentChest.GetComponentInChildren<Animator>();
					// With the intro animation the idle effect is held back 0.25 s behind the
					// stone-break sound; without it the effect starts at once.
					if (_hasIntroAnim)
					{
						SoundManager.PlaySFX("break_stone_layer", 0.1f);
						LeanTween.delayedCall(base.gameObject, 0.25f, (Action)delegate
						{
							if ((bool)_currentChest)
							{
								CardChestController component = _currentChest.GetComponent<CardChestController>();
								if ((bool)component)
								{
									component.PlayChestIdleEffect();
								}
							}
						});
					}
					else if ((bool)_currentChest)
					{
						CardChestController component2 = _currentChest.GetComponent<CardChestController>();
						if ((bool)component2)
						{
							component2.PlayChestIdleEffect();
						}
					}
					if (GameConfig.instance.StarChest.AutoOpenChest)
					{
						Util.Invoke(this, OpenChest, 0.2f);
					}
					else
					{
						PlayChestAnimation("Chest_Idle");
					}
				}
			});
		}
	}

	public void OpenChest()
	{
		if (!_chestOpened)
		{
			_chestOpened = true;
			if ((bool)OpenButton)
			{
				OpenButton.SetActive(value: false);
			}
			SoundManager.PlaySFX("tap_chest");
			playSFXForChest(_chestType);
			PlayChestAnimation("Chest_Open");
			Util.Invoke(this, ShowRewards, 1.8f);
		}
	}

	private void ShowRewards()
	{
		if (_rewards != null && RewardParent != null && RewardItemPrefab != null)
		{
			// Locators are chosen by reward count; a count of 0 or more than 3 logs an error and
			// leaves this array empty, so each reward then logs a mismatch and is kept without
			// being animated.
			Transform[] array = new Transform[0];
			int count = _rewards.Count;
			switch (count)
			{
			case 1:
				array = Rewards1Locators;
				break;
			case 2:
				array = Rewards2Locators;
				break;
			case 3:
				array = Rewards3Locators;
				break;
			default:
				Log.Error(this, "Invalid number of rewards");
				break;
			}
			_loadedRewards.Clear();
			for (int i = 0; i < _rewards.Count; i++)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(RewardItemPrefab);
				if ((bool)gameObject)
				{
					gameObject.transform.SetParent(RewardParent);
					Util.ResetTransformLocal(gameObject);
					ChestRewardController component = gameObject.GetComponent<ChestRewardController>();
					if ((bool)component)
					{
						component.Init(_rewards[i], i);
						// Rewards are staggered 0.4 s apart, e.g. the third reward (i = 2) starts
						// 0.8 s after the first.
						float delay = (float)i * 0.4f;
						if (i < array.Length)
						{
							if ((bool)array[i])
							{
								// Rewards start from the chest's world position, or from the world
								// origin if the chest is gone.
								Vector3 chestAnimPos = Vector3.zero;
								if ((bool)_currentChest)
								{
									chestAnimPos = _currentChest.transform.position;
								}
								component.transform.localRotation = Quaternion.identity;
								Vector3 localScale = array[i].localScale;
								Vector3 position = array[i].position;
								// The item starts at zero scale; its target world position and
								// scale are taken from the locator.
								component.transform.localScale = Vector3.zero;
								component.AnimateReward(chestAnimPos, position, localScale, delay);
							}
						}
						else
						{
							Log.Error(this, "Locator array length doesn't match rewards count");
						}
						_loadedRewards.Add(component);
					}
				}
			}
			if ((bool)CollectButton)
			{
				CollectButton.SetActive(value: true);
				CollectButton.transform.localScale = Vector3.zero;
				// The collect button pops in 1 s after the rewards begin.
				LeanTween.scale(CollectButton, Vector3.one * 0.5f, 0.3f).setDelay(1f).setEase(LeanTweenType.easeOutBack);
			}
		}
	}

	private void playSFXForChest(ChestType chestType)
	{
		// Any chest type other than high or medium tier uses the common open sound.
		if (chestType == ChestType.ChestHighTier)
		{
			SoundManager.PlaySFX("chest_open_rare");
		}
		else if (chestType == ChestType.ChestMediumTier)
		{
			SoundManager.PlaySFX("chest_open_special");
		}
		else
		{
			SoundManager.PlaySFX("chest_open_common");
		}
	}

	private void PlayChestAnimation(string animName)
	{
		// Does nothing until the spawned chest's animator is found, and checks that the state
		// exists on base layer 0 before playing, warning otherwise.
		if ((bool)_chestAnim)
		{
			if (_chestAnim.HasState(0, Animator.StringToHash(animName)))
			{
				_chestAnim.Play(animName);
			}
			else
			{
				Log.Warning(this, "Animation stat not found " + animName + " for " + _chestAnim.name);
			}
		}
	}

	private float GetChestEffectsScale()
	{
		float result = 0f;
		// Low-tier and reward chests map to 0.7, medium tier to 0.8 and high tier to 1; unlisted
		// types warn and return 0.
		switch (_chestType)
		{
		case ChestType.ChestAdReward:
		case ChestType.ChestStoryReward:
		case ChestType.ChestFTUE:
		case ChestType.ChestLowTier:
			result = 0.7f;
			break;
		case ChestType.ChestMediumTier:
			result = 0.8f;
			break;
		case ChestType.ChestHighTier:
			result = 1f;
			break;
		default:
			Log.Warning(this, "Unsupported chest type " + _chestType);
			break;
		}
		return result;
	}

	private void PlayCollectionAnimation(float delay = 0f, float cascade = 0f)
	{
		if (_loadedRewards == null)
		{
			return;
		}
		// Each reward's claim delay grows by cascade, e.g. delay 0.5 with cascade 0.2 gives 0.5,
		// 0.7 and 0.9; a null entry still advances the delay.
		foreach (ChestRewardController loadedReward in _loadedRewards)
		{
			if ((bool)loadedReward)
			{
				loadedReward.ClaimReward(delay);
			}
			delay += cascade;
		}
	}

	public void DismissPanel()
	{
		if (_claimRewardsPressed)
		{
			return;
		}
		_claimRewardsPressed = true;
		// Passing 0 with the default cascade of 0 claims every reward at the same moment.
		PlayCollectionAnimation(0f);
		PlayChestAnimation("Chest_Close_Quick");
		// The delayed call is registered on this game object, so OnDestroy's cancel stops it if
		// the panel is destroyed first.
		LeanTween.delayedCall(base.gameObject, 2f, (Action)delegate
		{
			_claimRewardsPressed = false;
			if ((bool)AnimController)
			{
				AnimController.Play("Outro");
			}
			DismissRewards();
			CameraManager.Lock(locked: false);
			if (GameManager.ActionFSM != null)
			{
				// The action state is popped by the ActionRewardChestOpen type name.
				GameManager.ActionFSM.PopState(typeof(ActionRewardChestOpen).Name);
			}
			WorldEventManager.TriggerEvent(WorldEventType.CHEST_MENU_CLOSED, null);
			MenuManager.PopMenu(base.gameObject, 0.1f);
		});
	}

	private void AnimateChestBounce()
	{
		if ((bool)_currentChest)
		{
			// The scale is captured once so the squash (x1.3, y0.7) and stretch (x0.7, y1.3)
			// steps, 0.2 s each, return to the starting scale; each step rechecks that the chest
			// still exists.
			Vector3 originalScale = _currentChest.transform.localScale;
			LeanTween.scale(_currentChest, new Vector3(originalScale.x * 1.3f, originalScale.y * 0.7f, originalScale.z * 1f), 0.2f).setEase(LeanTweenType.easeInOutQuad).setOnComplete((Action)delegate
			{
				if ((bool)_currentChest)
				{
					LeanTween.scale(_currentChest, new Vector3(originalScale.x * 0.7f, originalScale.y * 1.3f, originalScale.z * 1f), 0.2f).setEase(LeanTweenType.easeInOutQuad).setOnComplete((Action)delegate
					{
						if ((bool)_currentChest)
						{
							LeanTween.scale(_currentChest, originalScale, 0.2f).setEase(LeanTweenType.easeInOutQuad);
						}
					});
				}
			});
		}
	}

	private void DismissRewards()
	{
		if (_loadedRewards != null)
		{
			for (int i = 0; i < _loadedRewards.Count; i++)
			{
				_loadedRewards[i].DismissReward();
			}
			// Clearing the list makes a second call a no-op.
			_loadedRewards.Clear();
		}
	}

	private void OnDestroy()
	{
		// Cancels MonoBehaviour invokes and all tweens and delayed calls on the objects this
		// controller animates.
		CancelInvoke();
		LeanTween.cancel(base.gameObject);
		if ((bool)OpenButton)
		{
			LeanTween.cancel(OpenButton);
		}
		if ((bool)CollectButton)
		{
			LeanTween.cancel(CollectButton);
		}
		if ((bool)_currentChest)
		{
			LeanTween.cancel(_currentChest);
		}
		if ((bool)_chestAnim)
		{
			LeanTween.cancel(_chestAnim.gameObject);
		}
	}
}
