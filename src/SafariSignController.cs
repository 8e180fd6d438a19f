/*
 * Drives a world-space UI sign for a safari scenery node: it shows the node's animal icon, either
 * the cost of the node's current stage or a trophy, and a progress bar, and it pops in and out by
 * LeanTween scaling. Init must be called first: it stores the scenery, works out the sign's target
 * scale and collapses it to zero, fills the display, and then uses tutorial progress flags to
 * decide whether the sign shows at once, after a park-unlock popup is dismissed, or after
 * particular tutorial events. Show, Hide and Remove scale toward the saved scale or to zero, and
 * OnDestroy cancels pending invokes, tweens and event registrations.
 */
using UnityEngine;
using UnityEngine.UI;

public class SafariSignController : MonoBehaviour {
	#region Child References
	public Image AnimalIcon;
	public RectTransform CostIcon;
	public Text CostLabel;

	public Image ProgressBar;

	public Image ProgressBarBehind;

	public GameObject TrophyIcon;
	public GameObject TrophyLocked;

	public GameObject CostBacker;
	#endregion

	/// <summary>
	/// Main canvas reference, used to set the GUI camera at runtime.
	/// </summary>
	public Canvas MainCanvas;

	public RectTransform MainPanel;

	public GameObject TutorialArrow;

	public ForegroundManipulator TutorialFM;

	#region Private Vars
	private SafariSceneryController _sceneryRef;
	private int _currentCost;
	private const float _signScaleFactor = 1.4f;
	private const float _signDelay = 2.5f;
	/// <summary>
	/// Horizontal shift applied to the cost icon for each extra digit in the cost label.
	/// </summary>
	private const float _letterWidth = 20;
	private const float _panelWidth = 100;
	/// <summary>
	/// Target scale that Show tweens toward. UpdateScale sets it, so Show before Init tweens toward
	/// the default zero vector.
	/// </summary>
	private Vector3	_signOrigScale;
	private const string	_animIn		= "SafariSignNewShow";
	private const string	_animOut	= "SafariSignNewHide";

	/// <summary>
	/// Seconds before the timeout arrow appears when the player can afford the next stage.
	/// </summary>
	private float _timeUntilArrow = 5.0f;
	#endregion

	#region Public
	public void Init(SafariSceneryController scenery)
	{
		_sceneryRef = scenery;
		
		// Without a scenery or achievement animal the whole setup is skipped, and the sign keeps
		// its prefab scale and contents.
		if (_sceneryRef != null && !string.IsNullOrEmpty(_sceneryRef.AchievementAnimal))
		{
			if (MainCanvas != null && SafariPanelController.instance != null)
			{
				MainCanvas.worldCamera = SafariPanelController.instance.RenderCam;
			}
			
			if (AnimalIcon != null)
			{
				AnimalIcon.sprite = GameResourceManager.instance.LoadSprite(AnimalConfig.instance.GetIconName(_sceneryRef.AchievementAnimal));
			}
			
			// UpdateScale leaves the sign at zero scale, so it stays invisible until some path
			// calls Show.
			UpdateScale();
			// InfoUpdate must run before the arrow check below because it sets _currentCost.
			InfoUpdate();

			if (!TutorialManager.IsPlayingTutorial())
			{
				PlayUnlockEffect();
			}

			//for early tutorials, arrow will display on the sign, not the unlock
			if(!PlayerState.IsTutorialCompleted("GameIntro-14"))
			{
				WorldEventManager.RegisterForEvent(WorldEventType.TUTORIAL_PLAYED, ShowTutorialArrow);
			}
			else
			{
				if(PlayerState.IsTutorialCompleted("GameIntro-17") 
					&& !PlayerState.IsTutorialCompleted("GameIntro-20")
					&& _currentCost > 0
					&& PlayerState.GetLeavesBalance() >= _currentCost)
				{
					// The arrow is delayed only when a stage has a nonzero cost the leaves balance
					// covers. Hide and OnTutComplete cancel this pending call.
					Util.Invoke(this, ShowTimeoutArrow, _timeUntilArrow);
				}
				
				if(!PlayerState.IsTutorialCompleted("GameIntro-18Before"))
				{
					WorldEventManager.RegisterForEvent(WorldEventType.TUTORIAL_COMPLETED, OnTutComplete);	
				}
			}

			//call with a delay to allow outro tutorial to finish
			Util.Invoke(this, CheckTutorial, 0.5f);
		}
	}
	
	/// <summary>
	/// Scales the sign based on the z position, so further back signs are larger.
	/// </summary>
	private void UpdateScale()
	{
		// Example: z = -10 gives dist -2 and scale 1.4 + 2 * 0.1 = 1.6, so the distance raises the
		// scale in either z direction.
		float dist = transform.localPosition.z / 5.0f;
		float scale = _signScaleFactor + Mathf.Abs(dist) * 0.1f;
		
		transform.localScale = Vector3.one * scale;
		_signOrigScale = transform.localScale;
		transform.localScale = Vector3.zero;
	}
	
	/// <summary>
	/// Plays the sign unlock effect
	/// </summary>
	private void PlayUnlockEffect()
	{
		if (SafariPanelController.instance != null && !SafariPanelController.instance.IsTransitioning())
		{
			SoundManager.PlaySFX("sign_appear");
			ParticleManager.instance.CreateSafariParkSignExplosionEffect(transform.position);
		}
	}

	/// <summary>
	/// Checks if this needs to be shown for the tutorial.  Also hooks it up
	/// to the tutorial foreground manipulator.
	/// </summary>
	private void CheckTutorial()
	{
		// The first branch binds the sign to the tutorial foreground. Of its sub-branches, only
		// GameIntro-6 leaves the sign hidden, and the TUTORIAL_PLAYED handler later shows it on
		// GameIntro-6Half.
		if(!PlayerState.IsTutorialCompleted("GameIntro-14") 
			&& TutorialManager.instance != null && TutorialFM != null)
		{
			TutorialManager.instance.MyForegroundManipulator = TutorialFM;
			
			if(PlayerState.IsTutorialCompleted("GameIntro-10")   && PlayerState.MaxLevelCompleted >= 2)
			{
				TutorialManager.instance.PlayTutorial("GameIntro-14", false, true);
				// GameIntro-14 is marked completed as soon as it starts playing, so later Init
				// calls take the non-tutorial paths.
				PlayerState.TutorialCompleted("GameIntro-14", true);
				Show();
			}
			else if(!PlayerState.IsTutorialCompleted("GameIntro-6") && PlayerState.MaxLevelCompleted >= 1)
			{
				TutorialManager.instance.PlayTutorial("GameIntro-6", false, true);
				
			}
			else
			{
				Show();
			}
		}
		else if(SafariPanelController.instance != null && SafariPanelController.instance.IsNewParkUnlock())
		{
			// During a new park unlock the sign waits until the unlock popup is dismissed.
			WorldEventManager.RegisterForEvent(WorldEventType.PARK_UNLOCK_DISMISSED, OnParkUnlockComplete);
		}
		else
		{
			Show();
		}
	}

	public void ShowTimeoutArrow()
	{
		if(TutorialArrow != null)
		{
			TutorialArrow.SetActive(true);
		}
	}

	public void OnTutComplete(object param = null)
	{
		// A null param casts to null and is ignored. A non-string param would throw on this cast.
		string completedTutKey = (string)param;

		if(!string.IsNullOrEmpty(completedTutKey) && completedTutKey == "GameIntro-20")
		{
			Util.CancelInvoke(this, ShowTimeoutArrow);

			if(TutorialArrow != null)
			{
				TutorialArrow.SetActive(false);
			}

			// After the one-second delay the sign pops in with its unlock effect. The handler then
			// unregisters, so this happens once.
			LeanTween.delayedCall(gameObject, 1.0f, ()=>
			{
				Show();
				PlayUnlockEffect();
			});

			WorldEventManager.UnRegisterForEvent(WorldEventType.TUTORIAL_COMPLETED, OnTutComplete);
		}
	}

	public void OnParkUnlockComplete(object param = null)
	{
		//show the sign
		LeanTween.delayedCall(gameObject, 0.5f, ()=>
		{
			Show();
			PlayUnlockEffect();
		});
		
		WorldEventManager.UnRegisterForEvent(WorldEventType.PARK_UNLOCK_DISMISSED, OnParkUnlockComplete);
	}
	
	/// <summary>
	/// Shows a tutorial arrow for the sign
	/// </summary>
	public void ShowTutorialArrow(object param = null)
	{
		string completedTutKey = (string)param;
		
		if(!string.IsNullOrEmpty(completedTutKey) && TutorialArrow != null)
		{
			if(completedTutKey == "GameIntro-7" || completedTutKey == "GameIntro-14")
			{
				if(TutorialManager.instance != null && TutorialFM != null)
				{
					// The manipulator is reassigned and the sign forced to the foreground only
					// when another manipulator, or none, is active.
					if(TutorialManager.instance.MyForegroundManipulator == null
					   || TutorialManager.instance.MyForegroundManipulator != TutorialFM)
					{
						TutorialManager.instance.MyForegroundManipulator = TutorialFM;
						TutorialManager.instance.ForceMoveItemToForeground(ForegroundManipulator.MoveableTutorialItem.SafariSign);
					}
				}

				TutorialArrow.SetActive(true);
				// Unregistering after the first matching key stops later tutorial events from
				// re-showing the arrow.
				WorldEventManager.UnRegisterForEvent(WorldEventType.TUTORIAL_PLAYED, ShowTutorialArrow);
			}
			else if(completedTutKey == "GameIntro-6Half")
			{
				Show();
				PlayUnlockEffect();
				
				LeanTween.delayedCall(gameObject, 1.5f, ()=>
				{
					// Gives the sign's pop-in 1.5 seconds before the tutorial continues.
					TutorialManager.instance.ContinueSafariTutorial(0.1f, false);
				});
			}
		}
	}
	
	public void OnNodeUpdate()
	{
		InfoUpdate();
		
		// Re-shows the sign after _signDelay seconds, since OnPress hides it.
		if (PlayerState.IsTutorialCompleted("GameIntro-10"))
		{
			//Show the sign again - just a visual thing.
			Util.Invoke(this, Show, _signDelay);
		}
	}
	
	#endregion
	
	/// <summary>
	/// Updates the sign's display information.
	/// </summary>
	private void InfoUpdate()
	{
		if (_sceneryRef != null && _sceneryRef.SceneryNode != null)
		{
			// A node with an achievement override shows a locked trophy instead of a cost.
			if (!string.IsNullOrEmpty(_sceneryRef.SceneryNode.AchievementOverride))
			{
				if (CostLabel != null)
				{
					CostLabel.gameObject.SetActive(false);
				}
				
				if (TrophyIcon != null)
				{
					TrophyIcon.SetActive(true);
				}
				
				if (TrophyLocked != null)
				{
					TrophyLocked.SetActive(true);
				}

				if (CostBacker != null)
				{
					CostBacker.SetActive(false);
				}
				
				if (CostIcon != null)
				{
					CostIcon.gameObject.SetActive(false);
				}
			} 
			else
			{
				if (_sceneryRef.SceneryNode != null && _sceneryRef.SceneryNode.Stages != null)
				{
					int stage = PlayerState.GetSafariNodeStage(_sceneryRef.SceneryNode.UniqueID);
					
					// When the stage index is past the last stage, nothing is updated and
					// _currentCost keeps its previous value.
					if (stage < _sceneryRef.SceneryNode.Stages.Count)
					{
						InventoryExchange exchange = SafariManager.GetExchangeForStage(_sceneryRef.SceneryNode.Stages[stage]);
						
						if (exchange != null)
						{
							_currentCost = exchange.Cost;					
						}
						else
						{
							_currentCost = 0;	
						}

						string estCost = (_currentCost).ToString();
						
						if (CostLabel != null)
						{
							CostLabel.text = estCost;
						}
						
						if (CostIcon != null)
						{
							// Example: a cost of 250 has three digits, giving x = -15 + 2 * 20 =
							// 25.
							CostIcon.anchoredPosition = new Vector2(-15 + (estCost.Length - 1) * _letterWidth, CostIcon.anchoredPosition.y);
						}

						if (ProgressBar != null && ProgressBarBehind != null)
						{
							float cur = 0;
							float next = 0;

							if (_sceneryRef.SceneryNode.Stages.Count > 1)
							{
								// Example: five stages at stage 2 gives cur 0.5 and next 0.75. The
								// back bar previews the next step. With one stage both stay 0.
								cur = ((float) stage) / (_sceneryRef.SceneryNode.Stages.Count - 1);
								next = ((float) stage + 1) / (_sceneryRef.SceneryNode.Stages.Count - 1);
							}

							ProgressBar.fillAmount = cur;
							ProgressBarBehind.fillAmount = next;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The sign has been pressed
	/// </summary>
	public void OnPress()
	{
		if (_sceneryRef != null)
		{
			_sceneryRef.Poke();
		}
		
		Hide();
		
		// During a tutorial, pressing the sign advances the safari tutorial.
		if(TutorialManager.IsPlayingTutorial())
		{
			TutorialManager.instance.ContinueSafariTutorial(0.1f, true);
		}
	}
	
	public void Show()
	{
		//if we're at the outro of the tutorial dont show the sign
		if(!TutorialManager.IsPlayingSafariOutro(false) || PlayerState.IsTutorialCompleted("GameIntro-19"))
		{
			LeanTween.scale(gameObject, _signOrigScale, 0.4f).setEase(LeanTweenType.easeOutBack);
		}
	}
	
	public void Hide()
	{
		if(TutorialArrow != null)
		{
			TutorialArrow.SetActive(false);
		}

		// Cancelling here stops a pending timeout arrow from reappearing on a hidden sign.
		Util.CancelInvoke(this, ShowTimeoutArrow);
		LeanTween.scale(gameObject, Vector3.zero, 0.1f).setEase(LeanTweenType.easeInBack);
	}
	
	/// <summary>
	/// Hides the sign.  Used during a celebration.
	/// </summary>
	public void Remove()
	{
		Hide();
		
		// The 0.5-second delay outlasts the 0.1-second shrink, so the sign finishes scaling down
		// before it is destroyed.
		LeanTween.delayedCall(gameObject, 0.5f, () =>
		{
			Destroy(gameObject);
		});
	}
	
	void OnDestroy()
	{
		// Clearing invokes, tweens and event handlers keeps callbacks from reaching this object
		// once it is gone.
		Util.CancelInvoke(this, ShowTimeoutArrow);
		Util.CancelInvoke(this, Show);
		Util.CancelInvoke(this, CheckTutorial);
		LeanTween.cancel(gameObject);
		WorldEventManager.UnRegisterForEvent(WorldEventType.TUTORIAL_PLAYED, ShowTutorialArrow);
		WorldEventManager.UnRegisterForEvent(WorldEventType.TUTORIAL_COMPLETED, OnTutComplete);
		WorldEventManager.UnRegisterForEvent(WorldEventType.PARK_UNLOCK_DISMISSED, OnParkUnlockComplete);
	}
}
