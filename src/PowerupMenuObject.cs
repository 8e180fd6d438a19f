/*
 * Drives one booster button in the in-game powerup bar. It shows the model's amount, shows a plus
 * button when the amount is zero and a lock when the booster is not unlocked, and plays tutorial
 * and selection highlights. Presses toggle the selection, raising BoosterSelectedEvent or
 * BoosterDeselectedEvent, or open the purchase menu when none are left. BOOSTER_CHANGED events
 * either refresh the counter at once or, when AutoUpdate is off, play a timed count-up animation
 * that turns AutoUpdate back on. The toggle stays non-interactable until board readiness
 * (SetBoardReady) and an animal-returned or tutorial-state event have both arrived.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class PowerupMenuObject : MonoBehaviour
{
	[SerializeField]
	private BoosterGameModel _model;

	[SerializeField]
	private Toggle PowerupToggle;

	[SerializeField]
	public Text AmountText;

	[SerializeField]
	public GameObject PlusButton;

	private EffectController _tutorialHighlight = null;

	[SerializeField]
	public Image PowerupIcon;

	[SerializeField]
	private GameObject LockedIcon;

	/// <summary>
	/// Amount last written to AmountText, and the value the reward animation counts up from.
	/// setAmountText updates it only when AmountText exists.
	/// </summary>
	private int _displayAmount;

	private EffectController _highlightEffect = null;

	/// <summary>
	/// True only while SetSelected runs. OnPressed does nothing while it is set, so a press raised
	/// while the toggle's isOn is being changed cannot flip the selection a second time.
	/// </summary>
	private bool _valueChangeLock = false;

	private bool _isSelected = false;

	public bool OutOfMovesExtraReward = false;

	/// <summary>
	/// Both flags must be true before the toggle becomes interactable. DisableFromUse clears them,
	/// so both signals are needed again.
	/// </summary>
	private bool _boardReady = false;
	private bool _animalReady = false;

    private const float _interactableDelay = 0.5f;

	public LANVANIAEvent<BoosterGameModel> BoosterSelectedEvent = new LANVANIAEvent<BoosterGameModel>();
	public LANVANIAEvent<BoosterGameModel> BoosterDeselectedEvent = new LANVANIAEvent<BoosterGameModel>();

	public BoosterType Type
	{
		get
		{
			return _model.Type;
		}
	}

	public BoosterGameModel Model
	{
		get
		{
			return _model;
		}
	}

    public GameObject AnimationSequencePrefab = null;
    public GameObject AlternativeAnimationSequencePrefab = null;

    public bool AutoUpdate = true;

	// Use this for initialization
	private void Awake()
	{
		// The selection highlight is created once, parented to this button, and left for
		// setHighlightParticles to play or stop. Without a ParticleManager there is no highlight
		// and selection shows no particles.
		if (ParticleManager.instance != null)
		{
			_highlightEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterHighlightEffect, transform.position);
			if (_highlightEffect != null)
			{
				_highlightEffect.transform.SetParent(transform);
			}
		}
		WorldEventManager.RegisterForEvent(WorldEventType.BOOSTER_CHANGED, onBoostersChanged);
		WorldEventManager.RegisterForEvent(WorldEventType.BOARD_TUTORIAL_STATE, boardAnimalReturned);
		WorldEventManager.RegisterForEvent(WorldEventType.BOARD_ANIMAL_RETURNED, boardAnimalReturned);
		
		// Starts disabled. boardAnimalReturned or SetBoardReady re-enable it once both readiness
		// flags are set.
		SetInteractable(false);
	}

	/// <summary>
	/// Syncs _displayAmount with the model before refresh, so a later reward animation counts only
	/// the difference.
	/// </summary>
	public void InitFromBoosterModel(BoosterGameModel model)
	{
		_model = model;
		_displayAmount = model.Amount;
		refresh();
	}

	private void refresh()
	{
		// setAmountText runs before setLockedIconActive. For a locked booster, the lock step
		// therefore hides the plus button that a zero amount has just shown.
		setAmountText(_model.Amount);
		setLockedIconActive(!_model.IsUnlocked());
		setTutorialHighlight(_model.HasTutorialInventory);
	}

	/// <summary>
	/// Showing the lock hides the icon, the plus button and the amount text. Hiding it restores
	/// only the icon and leaves the plus button to setAmountText.
	/// </summary>
	private void setLockedIconActive(bool isActive)
	{
		if (LockedIcon != null)
		{
			LockedIcon.SetActive(isActive);
		}
		
		if (PowerupIcon != null)
		{
			PowerupIcon.gameObject.SetActive(!isActive);
		}

		if (PlusButton != null)
		{
			if (isActive)
			{
				PlusButton.gameObject.SetActive(false);
			}
		}
		
		if (AmountText != null)
		{
			if (isActive)
			{
				AmountText.gameObject.SetActive(false);
			}
		}
	}

	private void setPlusIconActive(bool isActive)
	{
		if (PlusButton != null)
		{
			PlusButton.SetActive(isActive);
		}
	}

	private void setAmountText(int amount)
	{
		if (AmountText != null)
		{
			// A zero amount blanks the number and shows the plus button. This matches OnPressed,
			// which opens the purchase menu when the amount is zero.
			if (amount == 0)
			{
				setPlusIconActive(true);
				AmountText.text = string.Empty;
			}
			else
			{
				setPlusIconActive(false);
				AmountText.text = amount.ToString();
			}

			_displayAmount = amount;
		}
	}

	/// <summary>
	/// Plays or stops every particle system under the selection highlight. It does nothing if Awake
	/// could not create the highlight.
	/// </summary>
	private void setHighlightParticles(bool isActive)
	{
		if (_highlightEffect != null)
		{
			ParticleSystem[] allParticleSystems = _highlightEffect.GetComponentsInChildren< ParticleSystem >();
			if (allParticleSystems != null)
			{
				foreach (ParticleSystem particle in allParticleSystems)
				{
					if (isActive)
					{
						particle.Play();
					}
					else
					{
						particle.Stop();
					}
				}
			}
		}
	}

	private void setTutorialHighlight(bool isActive)
	{
		if (isActive)
		{
            if (_tutorialHighlight == null)
            {
                // The effect is created 0.8 seconds later, and _tutorialHighlight stays null until
                // then. It is parented, scaled to one and centred under this button only when
                // PowerupIcon is assigned.
                LeanTween.delayedCall(gameObject, 0.8f, () =>
                {
                    _tutorialHighlight = ParticleManager.instance.CreateEffect(ParticleManager.instance.FTUEBoosterHighlightEffect);
                    if (_tutorialHighlight != null && PowerupIcon != null)
                    {
                        _tutorialHighlight.transform.SetParent(transform);
                        _tutorialHighlight.transform.localScale = Vector3.one;
                        _tutorialHighlight.transform.localPosition = Vector3.zero;
                    }
                });
            }
		}
		else if (!isActive && _tutorialHighlight != null)
		{
			// Removed one second later rather than at once.
			Destroy(_tutorialHighlight.gameObject, 1.0f);
		}
	}

	public void endTutorialHighlight()
	{
		if (_tutorialHighlight != null)
		{
			_tutorialHighlight.ForceSorting("UI", true, 10);
			_tutorialHighlight.StopEffect();
		}
	}

	public void SetInteractable(bool isInteractable)
	{
		if (PowerupToggle != null)
		{
			PowerupToggle.interactable = isInteractable;
		}
	}

	public void DisableFromUse()
	{
		SetInteractable(false);
		// Clears both readiness flags, so interaction returns only after SetBoardReady(true) and
		// another animal or tutorial event.
		_boardReady = false;
		_animalReady = false;
	}

	public void SetSelected(bool flag)
	{
		// Raised before any event handlers or the toggle change run, and lowered only at the end.
		_valueChangeLock = true;

		_isSelected = flag;
		if (flag)
		{
			setHighlightParticles(true);
			BoosterSelectedEvent.Invoke(_model);
		}
		else
		{
			setHighlightParticles(false);
			BoosterDeselectedEvent.Invoke(_model);
		}

		if (PowerupToggle != null)
		{
			PowerupToggle.isOn = _isSelected;
		}

		// Show or hide powerup backer
		if (BoardUtil.InGameView != null && BoardUtil.InGameView.InGameMenu != null)
		{
			BoardUtil.InGameView.InGameMenu.ShowPowerupBacker(flag);

			if (BoardUtil.InGameView.InGameMenu.PauseButton != null)
			{
				// The pause button is disabled while a booster is selected and re-enabled on
				// deselect.
				BoardUtil.InGameView.InGameMenu.PauseButton.interactable = !flag;
			}
		}
		
		_valueChangeLock = false;
	}
	
	public void OnPressed()
	{
		// Every condition must hold: the model exists and is unlocked, no SetSelected call is in
		// progress, the controller allows selection, and a toggle is assigned.
		if (_model != null && _model.IsUnlocked() && !_valueChangeLock && BoosterController.instance != null && BoosterController.instance.CanSelectBooster() && PowerupToggle != null)
		{
			SoundManager.PlaySFX("booster_click");
			
			if (_model.Amount == 0)
			{
				openPurchaseWindow();
				// With none left, the selection is not changed. SetSelected is still called with
				// the current value, which reapplies the toggle's isOn, the highlight, the backer
				// and the matching event.
				SetSelected(_isSelected);
			}
			else
			{
				SetSelected(!_isSelected);
			}
		}
	}

	private void openPurchaseWindow()
    {
        // Pushes the purchase menu and hands it this model. PowerupPurchaseController.Init then
        // fills in the cost and description.
        GameObject newMenu = MenuManager.PushMenu("PowerupPurchaseMenu", true);

        if(newMenu != null)
        {
            PowerupPurchaseController controller = newMenu.GetComponent<PowerupPurchaseController>();

            if(controller != null)
            {
                controller.Init(_model);
            }
        }
	}

	private void onBoostersChanged(object param = null)
	{
		// param must be a boxed BoosterType, or the cast throws. Each button reacts only to
		// changes of its own type.
		BoosterType type = (BoosterType)param;

		if (type == Type)
		{
			// There are three cases. With AutoUpdate set, the counter redraws at once. Otherwise
			// the change is animated, as an out-of-moves reward if OutOfMovesExtraReward is set or
			// else as a purchase.
			if (AutoUpdate)
			{
				refresh();
			}
			else if (OutOfMovesExtraReward)
			{
				playBoosterRewardAnimation();
			}
			else
			{
                startBoosterPurchaseEffects();
            }
		}
	}

	private void playBoosterRewardAnimation()
	{
		if (_model != null && AmountText != null && PowerupIcon != null)
		{
			SetInteractable(false);
			
			float iconInterval = GameConfig.instance.UI.BoosterIconEmissionInterval;
			float rewardTravelTime = GameConfig.instance.UI.ExtraRewardBoosterIconMoveDuration;
			float outOfMovesTime = GameConfig.instance.UI.OutOfMovesPurchaseMovesDuration;
			float showStarDuration = GameConfig.instance.UI.BoosterIconFreezeDuration;
			
			// Counts only the newly added units. Example: with 2 shown and the model now at 5,
			// amountToAdd is 3. After outOfMovesTime + rewardTravelTime, the text becomes 3, 4 and
			// 5 at one, two and three iconIntervals. Zero or a negative result schedules no steps.
			int amountToAdd = _model.Amount - _displayAmount;

            LeanTween.delayedCall(gameObject, outOfMovesTime+rewardTravelTime, () =>
            {
                for (int i = 1; i <= amountToAdd; i++)
                {
                    // Capture the current i value
                    int currentI = _displayAmount + i;

                    // Each icon has a staggered start time
                    LeanTween.delayedCall(gameObject, iconInterval * i, () =>
                    {
                        // Change UI value
                        setAmountText(currentI);

                        // Pop punch the amount text
                        if (AmountText != null)
                        {
                            // The pop scales to 1.2 in 0.05 seconds, then eases back to 1 over
                            // 0.15 seconds.
                            LeanTween.scale(AmountText.gameObject, Vector3.one * 1.2f, 0.05f).setEase(LeanTweenType.linear).setOnComplete(() =>
                            {
                                LeanTween.scale(AmountText.gameObject, Vector3.one, 0.15f).setEase(LeanTweenType.easeInOutQuart);
                            });
                        }

                        // Pop punch the powerup icon
                        if (PowerupIcon != null)
                        {
                            LeanTween.scale(PowerupIcon.gameObject, Vector3.one * 1.2f, 0.05f).setEase(LeanTweenType.linear).setOnComplete(() =>
                            {
                                LeanTween.scale(PowerupIcon.gameObject, Vector3.one, 0.15f).setEase(LeanTweenType.easeInOutQuart);
                            });
                        }

                        EffectController effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BoostIconFlash, transform.position);
                        if (effect != null)
                        {
                            effect.gameObject.transform.SetParent(transform);
                        }
                    });
                }
            });

			// Finalize
			LeanTween.delayedCall(gameObject, outOfMovesTime + showStarDuration, () =>
			{
				// Timed from the start at outOfMovesTime + showStarDuration, whatever the number
				// of steps. It restores interaction and automatic refresh and clears the reward
				// flag.
				SetInteractable(true);
				AutoUpdate = true;
				OutOfMovesExtraReward = false;
			});
		}
	}

	private void startBoosterPurchaseEffects()
	{
		if (_model != null && BoosterController.instance != null)
		{
				// Origin of the purchase effect. PowerupPurchaseController.PurchasePressed sets it
				// to its purchase button before buying.
				Transform startLocation = BoosterController.instance.EffectSource;
				if (startLocation != null && BoardUtil.InGameView != null)
				{
					InGameMenuController gameMenu = BoardUtil.InGameView.InGameMenu;
					if (gameMenu != null)
                    {
                        gameMenu.PlayBoostPurchaseEffect(ParticleManager.instance.PurchaseBoostEffect, startLocation, PowerupIcon, _model.Type, gameMenu.PowerupPanelPortrait);
                        
                    	// The count-up and the temporary lock run only when both AmountText and
                    	// PowerupIcon are assigned. Otherwise only the travelling effect plays.
                    	if (AmountText != null && PowerupIcon != null)
                    	{
                    		SetInteractable(false);
                    		
                    		float iconInterval = GameConfig.instance.UI.BoosterIconEmissionInterval;
                    		float timeBeforeDisplay = GameConfig.instance.UI.BoosterPurchaseIconMoveDuration;
                    		float showStarDuration = GameConfig.instance.UI.BoosterIconFreezeDuration;
                            
                            LeanTween.delayedCall(gameObject, timeBeforeDisplay, () =>
                            {
                                // Unlike the reward path, this counts from 1 up to the model
                                // amount read when the delay ends. Example: an Amount of 3 shows
                                // 1, 2 and 3 at one, two and three iconIntervals after
                                // timeBeforeDisplay.
                                for (int i = 1; i <= _model.Amount; i++)
                                {
                                    // Capture the current i value
                                    int currentI = i;

                                    // Each icon has a staggered start time
                                    LeanTween.delayedCall(gameObject, iconInterval * currentI, () =>
                                    {
                                        // Change UI value
                                        setAmountText(currentI);

                                        // Pop punch the amount text
                                        if (AmountText != null)
                                        {
                                            LeanTween.scale(AmountText.gameObject, Vector3.one * 1.2f, 0.05f).setEase(LeanTweenType.linear).setOnComplete(() =>
                                            {
                                                LeanTween.scale(AmountText.gameObject, Vector3.one, 0.15f).setEase(LeanTweenType.easeInOutQuart);
                                            });
                                        }

                                        // Pop punch the powerup icon
                                        if (PowerupIcon != null)
                                        {
                                            LeanTween.scale(PowerupIcon.gameObject, Vector3.one * 1.2f, 0.05f).setEase(LeanTweenType.linear).setOnComplete(() =>
                                            {
                                                LeanTween.scale(PowerupIcon.gameObject, Vector3.one, 0.15f).setEase(LeanTweenType.easeInOutQuart);
                                            });
                                        }

                                        EffectController effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BoostIconFlash, transform.position);
                                        if (effect != null)
                                        {
                                            effect.gameObject.transform.SetParent(transform);
                                        }
                                    });
                                }
                            });

                    		// Finalize
                            LeanTween.delayedCall(gameObject, showStarDuration, () =>
                            {
                                // Scheduled showStarDuration after the start, not after
                                // timeBeforeDisplay.
                                SetInteractable(true);
                                AutoUpdate = true;
                            });
                    	}
					}
				}
        }
	}

	private void boardAnimalReturned(object param = null)
	{
		// Both registered events mark the animal ready. If the board is already ready, interaction
		// is enabled at once, without the delay SetBoardReady uses.
		_animalReady = true;
		if (_boardReady && _animalReady)
		{
			SetInteractable(true);
		}
	}

	public void SetBoardReady(bool isReady)
	{
		_boardReady = isReady;
		if (_boardReady && _animalReady)
		{
			// Re-enables after _interactableDelay (0.5 seconds), unless the startup state is
			// PRE_GAME_GIFTS when the delay ends.
			LeanTween.delayedCall(gameObject, _interactableDelay, () =>
			{
				if (BoardStartupManager.GetState() != BoardStartupManager.BoardStartupState.PRE_GAME_GIFTS)
				{
					SetInteractable(true);
				}
			});
		}
		else
		{
			// If either flag is false, the toggle is disabled at once.
			SetInteractable(false);
		}
	}

	public void OnDestroy()
	{
		if (_highlightEffect != null)
		{
			Destroy(_highlightEffect.gameObject);
		}
		
		if (AmountText != null)
		{
			LeanTween.cancel(AmountText.gameObject);
		}

		if (PowerupIcon != null)
		{
			LeanTween.cancel(PowerupIcon.gameObject);
		}

		if (_tutorialHighlight != null)
		{
			Destroy(_tutorialHighlight.gameObject);
		}
		
		// Cancelling on this object also drops pending delayed calls, so no count-up or finalize
		// step runs after destruction. The event registrations from Awake are removed below.
		LeanTween.cancel(gameObject);
		
		WorldEventManager.UnRegisterForEvent(WorldEventType.BOOSTER_CHANGED, onBoostersChanged);
		WorldEventManager.UnRegisterForEvent(WorldEventType.BOARD_TUTORIAL_STATE, boardAnimalReturned);
		WorldEventManager.UnRegisterForEvent(WorldEventType.BOARD_ANIMAL_RETURNED, boardAnimalReturned);
	}
}
