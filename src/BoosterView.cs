/*
 * Drives one booster button that is mirrored in a portrait and a landscape menu object, keeping
 * both in step. Init binds the button to a BoosterGameModel, and refresh redraws lock, count, plus
 * icon, highlights and interactability from that model. Presses toggle selection and raise the
 * selected or deselected event, or open the purchase menu when none are left. Each BOOSTER_CHANGED
 * world event for this booster type either refreshes at once or, while DisableAutoUpdate is set,
 * plays a timed purchase count-up that ends by clearing the flag and refreshing.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BoosterView : MonoBehaviour
{
	public LANVANIAEvent<BoosterGameModel> BoosterSelectedEvent { get; private set; }
	public LANVANIAEvent<BoosterGameModel> BoosterDeselectedEvent { get; private set; }
	
	/// <summary>
	/// Used by BoosterToBlockType; booster types missing here fall back to ROCKET there.
	/// </summary>
	public readonly static Dictionary<BoosterType, BlockModel.BlockTypes> TypeMap = new Dictionary<BoosterType, BlockModel.BlockTypes>()
	{
		{ BoosterType.ROCKET, BlockModel.BlockTypes.ROCKET },
		{ BoosterType.CROSS, BlockModel.BlockTypes.CROSS_BREAKER },
		{ BoosterType.RAINBOW, BlockModel.BlockTypes.RAINBOW },
	};

	public BoosterType Type;
	public GameObject FlyingObjectPrefab;
	public GameObject AnimationSequencePrefab;

	[SerializeField] PowerupMenuObject PortraitGui;
	[SerializeField] PowerupMenuObject LandscapeGui;

	[SerializeField] BoosterGameModel _context;
	/// <summary>
	/// Selection state, set only through Init (false) and Toggle; refresh reads it for the toggle,
	/// tutorial highlight and particles.
	/// </summary>
	[SerializeField] bool _isOn;

	/// <summary>
	/// While true, a BOOSTER_CHANGED event for this type plays the purchase animation instead of
	/// refreshing; PostBoosterPurchase sets it back to false.
	/// </summary>
	public bool DisableAutoUpdate;
	
	#region Init

	void Awake()
	{
		BoosterSelectedEvent = new LANVANIAEvent<BoosterGameModel>();
		BoosterDeselectedEvent = new LANVANIAEvent<BoosterGameModel>();
		
		// Paired with the unregister in OnDestroy so a destroyed view gets no further world
		// events.
		WorldEventManager.RegisterForEvent(WorldEventType.BOOSTER_CHANGED, onBoostersChanged);
	}
	
	void OnDestroy()
	{
		WorldEventManager.UnRegisterForEvent(WorldEventType.BOOSTER_CHANGED, onBoostersChanged);

		// Cancels the delayed calls scheduled on this object by StartBoosterPurchaseEffects.
		LeanTween.cancel(gameObject);
	}
	
	public void Init(BoosterGameModel context)
	{
		_context = context;

		// The assert reports a missing context, and the null check below then leaves the view
		// unbound.
		Assert.That(_context != null, "The booster has no context: " + Type);

		if (_context != null && PortraitGui != null && LandscapeGui != null)
		{ 
			bool isLocked = !_context.IsUnlocked();
			
			PortraitGui.SetLockedIconActive(isLocked);
			LandscapeGui.SetLockedIconActive(isLocked);

			// Both orientations route presses to the same handler, so selection state is shared
			// between them.
			PortraitGui.PressedEvent.Register(onPressed);
			LandscapeGui.PressedEvent.Register(onPressed);

			_isOn = false;
			
			refresh();
		}
	}
	#endregion

	#region Update/Send UI
	/// <summary>
	/// Changes the visual state only; the caller raises any selected or deselected event
	/// afterwards, as onPressed does.
	/// </summary>
	public void Toggle(bool isOn)
	{
		if (_context != null && PortraitGui != null && LandscapeGui != null)
		{ 
			_isOn = isOn;
			refresh();

			PortraitGui.AnimatePunch();
			LandscapeGui.AnimatePunch();
		}
	}

	void refresh()
	{
		if (_context != null && PortraitGui != null && LandscapeGui != null)
		{ 
			// Computed once and applied to both objects so they cannot disagree.
			bool interactable = isInteractable();

			// Interactable
			PortraitGui.SetInteractable(interactable);
			LandscapeGui.SetInteractable(interactable);

			// On/Off
			PortraitGui.SwitchPowerupToggle(_isOn);
			LandscapeGui.SwitchPowerupToggle(_isOn);
		
			// Tutorial highlighting
			if (_context.HasTutorialInventory && !_isOn)
			{
				PortraitGui.SetTutorialHighlight(true);
				LandscapeGui.SetTutorialHighlight(true);
			}
			else
			{
				PortraitGui.SetTutorialHighlight(false);
				LandscapeGui.SetTutorialHighlight(false);
			}

			// Highlights
			PortraitGui.SetHighlightParticles(_isOn);
			LandscapeGui.SetHighlightParticles(_isOn);

			// Lock icon
			if (_context.IsUnlocked())
			{				
				// Amount
				int amountNum = _context.Amount;
				// A count of zero or below shows the plus icon and an empty amount, for example
				// Amount 0 shows plus and no number, Amount 2 shows "2".
				bool shouldShowPlus = amountNum <= 0;
				PortraitGui.SetPlusIconActive(shouldShowPlus);
				LandscapeGui.SetPlusIconActive(shouldShowPlus);

				if (amountNum > 0)
				{
					PortraitGui.SetAmountText(amountNum.ToString());
					LandscapeGui.SetAmountText(amountNum.ToString());
				}
				else
				{
					PortraitGui.SetAmountText(string.Empty);
					LandscapeGui.SetAmountText(string.Empty);
				}
			}
			else
			{
				PortraitGui.SetPlusIconActive(false);
				LandscapeGui.SetPlusIconActive(false);

				PortraitGui.SetAmountText(string.Empty);
				LandscapeGui.SetAmountText(string.Empty);
			}
		}
	}

	/// <summary>
	/// Ignored when not interactable, so a locked or board-blocked booster neither plays the sound
	/// nor changes state.
	/// </summary>
	void onPressed()
	{
		if (_context != null && isInteractable())
		{
			SoundManager.PlaySFX("button_press");
			
			// If on, turn off!
			// unless we're out of the boost, then open the boost panel
			if (_isOn)
			{
				Toggle(false);
				BoosterDeselectedEvent.Invoke(_context);
			}
			else
			{
				int currentAmount = _context.Amount;

				if (currentAmount > 0)
				{
					Toggle(true);
					BoosterSelectedEvent.Invoke(_context);
				}
				else
				{
					// Resets both toggles without touching _isOn or raising any event, then lets
					// the purchase menu take over.
					PortraitGui.SwitchPowerupToggle(false);
					LandscapeGui.SwitchPowerupToggle(false);

					openPurchaseWindow();
				}
			}
		}
	}
	#endregion

	#region Callbacks

	void onBoostersChanged(object param)
	{
		if (!DisableAutoUpdate)
		{
			// The event parameter must be a boxed BoosterType; the cast throws otherwise.
			BoosterType type = (BoosterType)param;
			
			if (type == Type)
			{
				refresh();
			}
		}
		else
		{
			BoosterType type = (BoosterType)param;
			if(type == Type)
			{
				BoosterPurchaseViewChanges();
			}
		}
	}
	/// <summary>
	/// Disables the button and hides the plus icon so it cannot be pressed while the purchase
	/// animation runs.
	/// </summary>
	void BoosterPurchaseViewChanges()
	{
		if (PortraitGui != null && LandscapeGui != null)
		{
			PortraitGui.SetInteractable(false);
			LandscapeGui.SetInteractable(false);
			
			PortraitGui.SetPlusIconActive(false);
			LandscapeGui.SetPlusIconActive(false);

			StartBoosterPurchaseEffects();
		}

	}

	void StartBoosterPurchaseEffects()
	{
		if (_context != null)
		{
			int currentAmount = _context.Amount;

			Transform effectSource = BoosterController.instance.EffectSource;
			if (effectSource != null)
			{
				InGameMenuController menu = BoardUtil.InGameView.InGameMenu;
				menu.PlayBoostPurchaseEffect(effectSource, Type, menu.PowerupPanelPortrait, false);
				menu.PlayBoostPurchaseEffect(effectSource, Type, menu.PowerupPanelLandscape, true);

				PowerupMenuObject objInPanelPortrait = PortraitGui.gameObject.GetComponent<PowerupMenuObject>();
				PowerupMenuObject objInPanelLandscape = LandscapeGui.gameObject.GetComponent<PowerupMenuObject>();
				

				if (objInPanelPortrait != null && objInPanelLandscape != null)
				{
					var portraitNumSprite = objInPanelPortrait.AmountText.rectTransform;
					var landscapeNumSprite = objInPanelLandscape.AmountText.rectTransform;

					var portraitSprite = objInPanelPortrait.PowerupIcon.rectTransform;
					var landscapeSprite = objInPanelLandscape.PowerupIcon.rectTransform;

					if (portraitNumSprite != null
						&& landscapeNumSprite != null
						&& portraitSprite != null
						&& landscapeSprite != null)
					{
						// After 0.5 s one step is queued per unit of Amount: step i sets the text
						// and punches the number at 0.325·i s, then the icon at 0.35·i s, so
						// Amount 3 updates at about 0.83, 1.15 and 1.48 s after the start.
						LeanTween.delayedCall(this.gameObject, 0.5f, () =>
						{
							// Set the amounts text over time
							for (int i = 1; i <= _context.Amount; i++)
							{
								int currentI = i;
								LeanTween.delayedCall(this.gameObject, (0.325f * currentI), () =>
								{
									// Update counter numbers
									PortraitGui.SetAmountText(currentI.ToString());
									LandscapeGui.SetAmountText(currentI.ToString());

									// Zoom
									LeanTween.scale(portraitNumSprite, Vector3.one * 0.15f, 0.3f).setEase(LeanTweenType.punch);
									LeanTween.scale(landscapeNumSprite, Vector3.one * 0.15f, 0.3f).setEase(LeanTweenType.punch);
								});

								LeanTween.delayedCall(this.gameObject, (0.35f * currentI), () =>
								{
									PortraitGui.SetAmountText(currentI.ToString());
									LandscapeGui.SetAmountText(currentI.ToString());

									LeanTween.scale(portraitSprite, Vector3.one * 0.35f, 0.3f).setEase(LeanTweenType.punch);
									LeanTween.scale(landscapeSprite, Vector3.one * 0.35f, 0.3f).setEase(LeanTweenType.punch);
								});
							}
						});

						// Scheduled at 3 s whatever the amount, so large amounts may still be
						// counting when auto update resumes.
						LeanTween.delayedCall(this.gameObject, 3, () => 
						{
							PostBoosterPurchase();
						});
					}
				}
			}
		}
	}

	void PostBoosterPurchase()
	{
		if (_context != null)
		{
			DisableAutoUpdate = false;
            refresh();
		}
	}

	/// <summary>
	/// Prefers the portrait object when it is active in the hierarchy, then the landscape one,
	/// otherwise returns Vector3.zero.
	/// </summary>
	public Vector3 GetUIPosition()
	{
		Vector3 uiPos = Vector3.zero;

		if(PortraitGui != null && PortraitGui.gameObject.activeInHierarchy)
		{
			uiPos = PortraitGui.transform.position;
		}
		else if(LandscapeGui != null && LandscapeGui.gameObject.activeInHierarchy)
		{
			uiPos = LandscapeGui.transform.position;
		}

		return uiPos;
	}
	public BlockModel.BlockTypes GetBlockType()
	{
		return BoosterToBlockType(this.Type);
	}

	public static BlockModel.BlockTypes BoosterToBlockType(BoosterType boost)
	{
		BlockModel.BlockTypes blockType = BlockModel.BlockTypes.ROCKET;
		
		if (TypeMap.ContainsKey(boost))
		{
			blockType = TypeMap[boost];
		}
		
		return blockType;
	}

	bool isInteractable()
	{
		// All five conditions must hold, so a locked, non-interactable, board-blocked or
		// not-yet-unlocked booster is ignored.
		return _context != null && _context.IsInteractable && !_context.IsLocked && !_context.IsBoardPreventingInteraction && _context.IsUnlocked();
	}

	/// <summary>
	/// Hands the booster model to the purchase controller when the pushed menu has one.
	/// </summary>
	void openPurchaseWindow()
	{
		GameObject purchaseObj = MenuManager.PushMenu("PowerupPurchaseMenu", true);

		if (purchaseObj != null)
		{
			PowerupPurchaseController purchaseController = purchaseObj.GetComponent<PowerupPurchaseController>();

			if (purchaseController != null)
			{
				purchaseController.Init(_context);
			}
		}
	}
	#endregion
}
