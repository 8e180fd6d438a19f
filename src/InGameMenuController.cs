/*
 * Runs the in-game HUD for a match-3 board. The Init methods feed score, moves, phase, resource
 * and goal models into the portrait and landscape copies of each panel. It places the player's
 * favourite animal model over the UI and follows board state events, so pause and chat stay
 * blocked while a booster is in use, before the intro is ready, and during the win fanfare.
 * AnimateWinPopup stores a completion callback, plays the fanfare, and after 3 seconds starts
 * PlayBonusMoves. That method schedules one rocket block per remaining move plus a final reduction
 * step; onBonusMovesReduce and CompletedBonusMoves keep looping back until no power-ups or moves
 * remain, then invoke the stored callback once and clear it. InitPanel subscribes to device, world
 * and board events, and OnDestroy removes those subscriptions and cancels the tweens this
 * controller started.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Match3;
using UnityEngine.SceneManagement;

using UnityEngine.UI;

public class InGameMenuController : BaseMenuController
{
	/// <summary>
	/// Only checked for presence in AnimateWinPopup and used as a tween target cancelled in
	/// OnDestroy.
	/// </summary>
	public GameObject YouWinObject;
	/// <summary>
	/// Shown when the win fanfare starts and hidden again when the bonus moves begin 3 seconds
	/// later.
	/// </summary>
	public Canvas YouWinCanvas;
	/// <summary>
	/// Must be assigned for PausePressed to open settings; InitPanel points it at the board camera.
	/// </summary>
	public Canvas PowerupBackerCanvas;
	/// <summary>
	/// Its alpha is tweened by ShowPowerupBacker through PowerupBackerCallback.
	/// </summary>
	public CanvasGroup PowerupBackerFade;
	
	/// <summary>
	/// Set true by AnimateWinPopup and reset only by InitPanel. While true it blocks pause, chat,
	/// animal celebrations and complimentary text, and it makes a late-arriving map animal play the
	/// win sequence instead of the plain intro. IsFanfarePlaying returns it.
	/// </summary>
	private bool _youWinFlag = false;
	/// <summary>
	/// Set by the LEVEL_INTRO_READY world event; PausePressed and ChatButtonPressed do nothing
	/// until it is true.
	/// </summary>
	private bool _introDoneFlag = false;
	/// <summary>
	/// True between a USING_BOOSTER board state and the next AWAITING_MOVE state, as tracked by
	/// OnBoardChanged.
	/// </summary>
	private bool _usingBooster = false;
	
	/// <summary>
	/// Written by ShowRandomChestPopup, reset by InitPanel, and read through GetRandomChestReward.
	/// </summary>
	private ChestType _randomChestType = ChestType.None;

	public GameObject YouLoseObject;

	public GameObject GoalHelperObject;
	
	public Image ComplimentaryObject;

	public RectTransform PowerupPanel;
	public Canvas MainCanvas;

	public Button PauseButton;
	
	/// <summary>
	/// The spawned or supplied animal object; OnDestroy despawns it through AssetLoader.
	/// </summary>
	private GameObject _mapAnimal;
	/// <summary>
	/// Cached from the animal object in initMapAnimal; every animation helper checks it for null,
	/// because spawning is asynchronous.
	/// </summary>
	private AnimalController _animalController;
	/// <summary>
	/// Parent for the map animal. Without it, initMapAnimal stores the object but does not position
	/// it or play anything.
	/// </summary>
	public Transform AnimalLocator;

	public AnimalBoosterMeter MyAnimalBoosterMeter;
	
	public GameObject WinStreakBoosterSequencePrefab;

	public GameObject WinStreakText;

	public Canvas YouPassedCanvas;

	public GameObject FriendOnPathText;

	public GameObject FriendOnPathName;

	public GameObject OutOfMovesBoosterSequencePrefab;

	/// <summary>
	/// Shown after a configured delay once the bonus reduction starts; hidden by SkipBonusCascade
	/// and by the delayed completion in CompletedBonusMoves.
	/// </summary>
	public GameObject SkipButton;

	public GameObject TurtleTracksUI;

	#region INITIAL_SETUP
	/// <summary>
	/// Each panel has a portrait and a landscape copy. The Init and Set methods below forward the
	/// same model or value to whichever copies are assigned and skip unassigned ones.
	/// </summary>
	[Header("Portrait")]
	public ScoreView         ScorePanelPortrait      = null;
	public MovesView         MovesPanelPortrait       = null;
	public PhaseController   PhasePanelPortrait       = null;
	public ResourcePanel     ResourcePanelPortrait    = null;
	public GoalsPanel        GoalPanelPortrait        = null;
	public CanvasGroup       PowerupPanelPortrait     = null;
	public Text              LevelLabelPortrait       = null;
	public Text              ScoreLabel               = null;

	[Header("Landscape")]
	public ScoreView         ScorePanelLandscape      = null;
	public MovesView         MovesPanelLandscape      = null;
	public PhaseController   PhasePanelLandscape      = null;
	public ResourcePanel     ResourcePanelLandscape   = null;
	public GoalsPanel        GoalPanelLandscape       = null;
	public CanvasGroup       PowerupPanelLandscape    = null;
	public Text              LevelLabelLandscape      = null;

	/// <summary>
	/// Stored by AnimateWinPopup and invoked by SkipBonusCascade, CompletedBonusMoves or the
	/// missing-object path. Each of those sets it to null after calling it, so the first path to
	/// finish is the only one that runs it.
	/// </summary>
	public delegate void     OnFanfareComplete    (); public OnFanfareComplete    _fanfareCompleteCB = null;

	/// <summary>
	/// In infinite-path mode only the portrait score panel is set up, and it reads the infinite
	/// path tracker rather than scoreModel; the landscape copy is left untouched.
	/// </summary>
	public void InitScore(ScoreModel scoreModel) 
	{
		if(BoardUtil.IsInfinitePath())
		{
			if(ScorePanelPortrait != null)
			{
				ScorePanelPortrait.InitFromInfinitePathTracker(BoardUtil.InGameModel.MyInfinitePathTracker);
			}
		}
		else
		{
			if(ScorePanelPortrait != null)
			{
				ScorePanelPortrait.InitFromScoreModel(scoreModel);
			}
		
			if(ScorePanelLandscape != null)
			{
				ScorePanelLandscape.InitFromScoreModel(scoreModel);
			}
		}
	}

	/// <summary>
	/// Both moves panels receive the same model instance.
	/// </summary>
	public void InitMoves(MovesModel moveModel) 
	{
		if(MovesPanelPortrait != null)
		{
			MovesPanelPortrait.InitFromMovesModel(moveModel);
		}
		
		if(MovesPanelLandscape != null)
		{
			MovesPanelLandscape.InitFromMovesModel(moveModel);
		}
	}

	/// <summary>
	/// Forwards the phase count unchanged to both phase panels.
	/// </summary>
	public void InitPhases(int phases) 
	{
		if(PhasePanelPortrait != null)
		{
			PhasePanelPortrait.InitPhase(phases);
		}
		
		if(PhasePanelLandscape != null)
		{
			PhasePanelLandscape.InitPhase(phases);
		}
	}

	/// <summary>
	/// Both resource panels receive the same tracker array.
	/// </summary>
	public void InitResources(ResourceTrackerModel[] resourceTrackers)
	{
		if(ResourcePanelPortrait != null)
		{
			ResourcePanelPortrait.InitFromResourceTrackers(resourceTrackers);
		}
		
		if(ResourcePanelLandscape != null)
		{
			ResourcePanelLandscape.InitFromResourceTrackers(resourceTrackers);
		}
	}
	
	/// <summary>
	/// In infinite-path mode goalTrackers is ignored. The goal panel is hidden, the turtle tracks
	/// UI is shown, and the "Backer" children of the moves and score panels are widened to fill the
	/// freed space.
	/// </summary>
	public void InitGoals(GoalTrackerModel[] goalTrackers)
	{
		if(BoardUtil.IsInfinitePath())
		{
			if(GoalPanelPortrait != null)
			{
				GoalPanelPortrait.gameObject.SetActive(false);
			}

			if(TurtleTracksUI != null)
			{
				TurtleTracksUI.SetActive(true);
			}

			if(MovesPanelPortrait != null)
			{
				Transform backerTrans = MovesPanelPortrait.transform.Find("Backer");
				if(backerTrans != null)
				{
					RectTransform rTrans = backerTrans.GetComponent<RectTransform>();
					if(rTrans != null)
					{
						// offsetMax.x = 50 pushes the moves backer's right edge 50 units past its
						// anchor; the score backer below uses offsetMin.x = -50 to push its left
						// edge 50 units the other way.
						rTrans.offsetMax = new Vector2(50.0f, 0.0f);
					}
				}
			}

			if(ScorePanelPortrait != null)
			{
				Transform backerTrans = ScorePanelPortrait.transform.Find("Backer");
				if(backerTrans != null)
				{
					RectTransform rTrans = backerTrans.GetComponent<RectTransform>();
					if(rTrans != null)
					{
						rTrans.offsetMin = new Vector2(-50.0f, 0.0f);
					}
				}
			}
		}
		else
		{
			if(GoalPanelPortrait != null)
			{
				GoalPanelPortrait.InitFromGoalTrackers(goalTrackers);
			}
			
			if(GoalPanelLandscape != null)
			{
				GoalPanelLandscape.InitFromGoalTrackers(goalTrackers);
			}
		}
	}

	/// <summary>
	/// Per-board setup, undone by OnDestroy. It resets the win flag and chest type, applies the
	/// current orientation immediately and subscribes to later changes, and wires cameras and world
	/// events. It sets the level label, schedules the intro sting, registers for board events, and
	/// starts loading the animal with a 1 second intro delay.
	/// </summary>
	public void InitPanel() 
	{
		_youWinFlag = false;
		_randomChestType = ChestType.None;

		if(DeviceManager.instance != null)
		{
			DeviceManager.instance.DeviceOrientationChangedEvent.Register(this.SetOrientation);
			// Called directly because the orientation event only fires on later changes; the
			// current layout has to be applied now.
			SetOrientation(DeviceManager.instance.IsOnPortrait());
		}
		
		WorldEventManager.RegisterForEvent(WorldEventType.LEVEL_INTRO_READY, IntroDone);
		WorldEventManager.RegisterForEvent(WorldEventType.CLANS_DISABLED, onClansDisabled);

		if (ChatButton != null)
		{
			// The chat button appears only when clans are allowed and the player already belongs
			// to a clan; onClansDisabled hides it later if clans are turned off.
			ChatButton.gameObject.SetActive(GameManager.CanJoinClan && ServiceManager.ClanService.MyClan != null);
		}

		if (MainCanvas != null)
		{
			MainCanvas.worldCamera = CameraManager.GetUICamera();
		}
		
		if (PowerupBackerCanvas != null)
		{
			PowerupBackerCanvas.worldCamera = BoardUtil.BoardCamera;
		}

		if(DeviceManager.instance != null)
		{
			// Without a DeviceManager the portrait power-up panel is used.
			ActivatePowerupPanel(DeviceManager.instance.IsOnPortrait());	
		}
		else
		{
			ActivatePowerupPanel(true);
		}
		
		if(PortraitPanel != null && LandscapePanel != null)
		{
			AnimateMainView(true);
		}
		else
		{
			Log.Error(this, "Portrait or Landscape main InGameMenu could not be found");
		}		

		if(BoardUtil.InGameModel != null)
		{
			if(BoardUtil.IsInfinitePath())
			{
				if(LevelLabelPortrait != null)
				{
					LevelLabelPortrait.gameObject.SetActive(false);
				}

				if(ScoreLabel != null)
				{
					ScoreLabel.gameObject.SetActive(true);
				}
			}
			else
			{
				// _currentLevel is set only outside infinite-path mode. In that mode it keeps its
				// previous value (0 on a new controller), which is then what the animal booster
				// meter check and PlayIntroSting's level type lookup see.
				_currentLevel = GameManager.GetCurrentLevelNumber();
				// The "00" format pads to two digits: level 7 becomes "07", and level 123 stays
				// "123".
				string text = Localizer.Key("level_title_v0", _currentLevel.ToString("00"));
				if(LevelLabelPortrait != null)
				{
					LevelLabelPortrait.text = text;
				}
				
				if(LevelLabelLandscape != null)
				{
					LevelLabelLandscape.text = text;
				}
			}
		}
		
		// Delayed by _introStingDelay (1 second); OnDestroy cancels it if the controller goes away
		// first.
		Util.Invoke(this, PlayIntroSting, _introStingDelay);
		
		if(BoardUtil.BoardModel != null)
		{
			BoardUtil.BoardModel.RegisterForBoardStateChangeEvent(OnBoardChanged);
			BoardUtil.BoardModel.AnimalBoosterMovesCounterEvent.Register(OnAnimalBoosterMovesCounter);
		}

		// Passing null makes LoadMapAnimal spawn the favourite creature; the 1 is the delay before
		// its intro animation.
		LoadMapAnimal(null, 1);

		// The meter is initialised only when the animal booster test is on and the level reaches
		// the configured minimum.
		if(GameConfig.instance.AbTests.AnimalBoosters && _currentLevel >= GameConfig.instance.AnimalBoosterMinLevel)
		{
			MyAnimalBoosterMeter.Init(_currentLevel);
		}

		if(ComplimentaryObject != null)
		{
			ComplimentaryObject.gameObject.SetActive(false);
		}

		if(YouWinCanvas != null)
		{
			YouWinCanvas.gameObject.SetActive(false);
		}

		// Fills the complimentary-word lists so the first big cascade has names to draw from.
		PopulateCompText();
	}

	#endregion

	/// <summary>
	/// Same board subscriptions InitPanel makes; UnRegister is the matching removal.
	/// </summary>
	public void Register()
	{
		if(BoardUtil.BoardModel != null)
		{
			BoardUtil.BoardModel.RegisterForBoardStateChangeEvent(OnBoardChanged);
			BoardUtil.BoardModel.AnimalBoosterMovesCounterEvent.Register(OnAnimalBoosterMovesCounter);
		}
	}

	public void UnRegister()
	{
		if(BoardUtil.BoardModel != null)
		{
			BoardUtil.BoardModel.UnregisterForBoardStateChangeEvent(OnBoardChanged);
			BoardUtil.BoardModel.AnimalBoosterMovesCounterEvent.UnRegister(OnAnimalBoosterMovesCounter);
		}
	}

	/// <summary>
	/// Fades the backer over 0.3 seconds from its current alpha. The running fade is cancelled
	/// first, so a show issued mid-hide reverses smoothly. The canvas is switched on in both
	/// directions so the fade-out is visible, and it is switched off only once a hide has finished.
	/// </summary>
	public void ShowPowerupBacker(bool show)
	{
		if(PowerupBackerCanvas != null && PowerupBackerFade != null)
		{
			LeanTween.cancel(PowerupBackerFade.gameObject);
			
			float target = 1f;
			if(!show)
			{
				target = 0f;
			}
			
			PowerupBackerCanvas.gameObject.SetActive(true);

			LeanTween.value   (PowerupBackerFade.gameObject, PowerupBackerFade.alpha, target, 0.3f).setOnUpdate(
				PowerupBackerCallback).setOnComplete(() =>
				{
					// show is captured by the closure, so a completed fade-in leaves the canvas
					// on.
					if(!show && PowerupBackerCanvas != null)
					{
						PowerupBackerCanvas.gameObject.SetActive(false);
					}
				});
		}
	}

	private void PowerupBackerCallback(float value)
	{
		if(PowerupBackerFade != null)
		{
			PowerupBackerFade.alpha = value;
		}
	}
	/// <summary>
	/// With no animal given, the favourite creature's AnimalConfig entry is used, falling back to
	/// the "animalLion" entry. The prefab is spawned asynchronously and only initialised if the
	/// spawn returned an object and this controller still exists. A supplied animal is initialised
	/// at once with a null name, so its appearance is not reapplied.
	/// </summary>
	public void LoadMapAnimal(GameObject animal = null, float delay = 0f)
	{
		if (animal == null)
		{
			AnimalData animalData = AnimalConfig.instance.GetAnimal(PlayerState.GetFavoriteCreature());
			if (animalData == null)
			{
				animalData = AnimalConfig.instance.GetAnimal("animalLion");
			}

			if (animalData != null && !string.IsNullOrEmpty(animalData.PrefabName))
			{
				AssetLoader.Spawn<BoardAnimalLoader>(this.gameObject, animalData.PrefabName, (animObj) =>
				{
					// A destroyed Unity object compares equal to null, so this guards against the
					// controller being destroyed while the spawn was pending.
					if (animObj != null && this != null)
					{
						initMapAnimal(animObj, animalData.Name, delay);
					}
				});
			}
		}
		else
		{
			initMapAnimal(animal, null, delay);
		}
	}
	
	/// <summary>
	/// Parents the animal under AnimalLocator at scale 100, turned 130 degrees about Y, and parked
	/// at x = -400 until the delayed intro moves it to x = 0 (y = 20 when the animal booster test
	/// is on). The layer is set so only the UI camera that renders "AnimalUI" draws it.
	/// </summary>
	private void initMapAnimal(GameObject animObj, string animalName, float delay = 0.0f)
	{
		_mapAnimal = animObj;

		if (AnimalLocator != null)
		{
			// position the animal perfectly over the UI camera as they're separate objects and on separate layers
			_mapAnimal.transform.SetParent(AnimalLocator);
			_mapAnimal.transform.localScale = new Vector3(100f, 100f, 100f);
			_mapAnimal.transform.localRotation = Quaternion.Euler(new Vector3(0f, 130f, 0f));
			_mapAnimal.transform.localPosition = new Vector3(-400f, 0f, -100f);
			Util.SetLayerAll(_mapAnimal, LayerMask.NameToLayer("AnimalUI"));

			_animalController = _mapAnimal.GetComponent<AnimalController>();
			if (_animalController != null)
			{
				bool playAnimations = true;
				// On game start, assign all their shoes and hats
				if (animalName != null)
				{
					_animalController.SetOrthographicMaterials();
					_animalController.UpdateAppearance(animalName, PlayerState.GetFavoriteHat(animalName));

					// With items in the pregame inventory, the intro animation is skipped and
					// BOARD_ANIMAL_RETURNED is raised at once instead of after the delay.
					if(GameManager.PregameInventory.Count > 0)
					{
						playAnimations = false;
						WorldEventManager.TriggerEvent(WorldEventType.BOARD_ANIMAL_RETURNED);
					}
				}

				if(playAnimations)
				{
					// Scheduled on this.gameObject, so LeanTween.cancel(gameObject) in
					// SkipBonusCascade or OnDestroy drops it if it has not yet run.
					LeanTween.delayedCall(this.gameObject, delay, () => 
					{
						//fix position and start intro animation
						if (GameConfig.instance.AbTests.AnimalBoosters)
						{
							_mapAnimal.transform.localPosition = new Vector3(0f, 20f, -100f);
						}
						else
						{
							_mapAnimal.transform.localPosition = new Vector3(0f, 0f, -100f);
						}

						// If the win fanfare started before the animal arrived, the win sequence
						// is played rather than the normal intro.
						if (_youWinFlag)
						{
							_animalController.PlayAnimations(new List<string>
							{
								AnimalConfig.instance.DialogScreenIntro,
								AnimalConfig.instance.GameboardWinIntro,
								AnimalConfig.instance.GameboardWin,
								AnimalConfig.instance.GameboardIdle
							});
						}
						else
						{
							_animalController.GameboardIntro();
						}

						WorldEventManager.TriggerEvent(WorldEventType.BOARD_ANIMAL_RETURNED);
					});
				}
			}
		}
	}

	/// <summary>
	/// Opens the in-game settings menu only when all of these hold: no soak run, no win fanfare,
	/// intro done, no booster in use, none of the four listed menus open, the backer canvas
	/// assigned, and the board in the PLAYABLE top state.
	/// </summary>
	public void PausePressed()
	{
		bool isSettingsMenuActive = MenuManager.GetMenu("SettingsInGameMenu")            != null;
		bool isReplayMenuActive   = MenuManager.GetMenu("ReplayMenu")                    != null;
		bool isOutOfMovesActive   = MenuManager.GetMenu("OutOfMovesMenu")                != null;
		bool isPowerupMenuActive  = MenuManager.GetMenu("PowerupPurchaseMenu")           != null;
		// isTutorialBusy is true when no tutorial is playing, or when the one playing is a hint
		// tutorial; that is the case that allows pausing.
		bool isTutorialBusy       = !TutorialManager.IsPlayingTutorial() || (TutorialManager.IsPlayingTutorial() && TutorialManager.IsPlayingHintTutorial());
		bool isBackerActive       = PowerupBackerCanvas != null;
		bool isBoardReady         = BoardUtil.BoardModel.TopState == BoardModel.TopBoardState.PLAYABLE;
		
		if(!GameManager.SoakActive    && 
		   !_youWinFlag               && 
		   _introDoneFlag             && 
		   !_usingBooster             &&
		   !isSettingsMenuActive      &&
		   !isReplayMenuActive        &&
		   !isOutOfMovesActive        && 
		   !isPowerupMenuActive       &&
		   isTutorialBusy             && 
		   isBackerActive             &&
		   isBoardReady)
		{
			if(PauseButton != null)
			{
				// Disabled before the settings menu is pushed, so a second press cannot push it
				// twice; re-enabling is not done in this class.
				PauseButton.interactable = false;
			}

			MenuManager.PushMenuState(new ActionMenu("SettingsInGameMenu", GameStateGroup.BOARD));
		}
	}

	#region IN_GAME_CHAT
	[Header("In Game Chat")]
	public Button ChatButton = null;
	public GameObject ChatNoticeBadge = null;
	public GameObject ChatRequestBox = null;
	public Text ChatRequestLabel = null;
	public Button ChatItemSendButton = null;
	public Image ChatItemIcon = null;

	public ClanChatController InGameChat = null;
	public bool HasSeenChestQuitWarning = false;

	/// <summary>
	/// Same gates as pausing except the menu checks: no win fanfare, intro done and no booster in
	/// use. It clears the notice badge and opens the standalone chat canvas.
	/// </summary>
	public void ChatButtonPressed()
	{
		if(InGameChat != null 
		   && !_youWinFlag 
		   && _introDoneFlag
		   && !_usingBooster
		  )
		{
			if (ChatNoticeBadge != null)
				ChatNoticeBadge.SetActive(false);
			if (InGameChat.StandaloneCanvas != null)
				InGameChat.StandaloneCanvas.SetActive(true);
		}
	}

	/// <summary>
	/// The clan gift request currently offered. Set by ShowGiftRequestBox, HandleChatRequest and
	/// OnBoardChanged, and read by SendClanItemPressed.
	/// </summary>
	ChatMessageModel? _currentRequest = null;
	/// <summary>
	/// Fills the label with the sender's display name and the icon from the request's
	/// colon-separated item data, then shows the send button. The box pops in over 0.4 seconds,
	/// holds for 3 seconds, and shrinks away over 0.25 seconds. The send button and label stay
	/// until ClearSendClanItem runs.
	/// </summary>
	public void ShowGiftRequestBox(ChatMessageModel message)
	{
		_currentRequest = message;
		
		if (ChatRequestLabel != null)
		{
			string senderName = ServiceManager.PlayerDisplayDataTracker.GetDisplayName(message.SenderId);
			
			ChatRequestLabel.text = Localizer.Key("clan_requested_item", senderName);
		}
		
		if (message.Data != null)
		{
			var redeemable = SerializedRedeemableItem.FromColonSeparatedString(message.Data.ToString());
			if(redeemable != null)
			{
				RedeemableItem rewardItem = RedeemableItem.Create(redeemable);
				
				if (ChatItemIcon != null)
				{
					ChatItemIcon.sprite = rewardItem.GetRewardSprite();
				}
			}   
		}
		
		if (ChatItemSendButton != null)
		{
			ChatItemSendButton.gameObject.SetActive(true);
		}

		if (ChatRequestBox != null)
		{
			// Cancelling first lets a newer request restart the pop from zero scale instead of
			// fighting the previous tween.
			LeanTween.cancel(ChatRequestBox);
			ChatRequestBox.transform.localScale = Vector3.zero;
			ChatRequestBox.SetActive(true);
			LeanTween.scale (ChatRequestBox, Vector3.one, 0.4f).setEase (LeanTweenType.easeOutBack).setOnComplete(() =>
			{
				LeanTween.scale(ChatRequestBox, Vector3.zero, 0.25f).setEase (LeanTweenType.easeInBack).setDelay(3.0f).setOnComplete(()=>
				{
					ChatRequestBox.SetActive(false);
					
				});
			});
		}
	}

	/// <summary>
	/// The UI is cleared only when fulfilment reports success, so after a failure the send button
	/// stays up and can be pressed again. Data is passed with an as-string cast, so non-string data
	/// arrives as null. With no request stored, the UI is simply cleared.
	/// </summary>
	public void SendClanItemPressed()
	{
		if(_currentRequest != null)
		{
			ServiceManager.ClanGiftingService.FulfillRequest(_currentRequest.Value.Id, _currentRequest.Value.Data as string, (success) =>
			{
				if(success)
				{
					ClearSendClanItem();
				}
			});
		}
		else
		{
			ClearSendClanItem();
		}
	
	}

	private void ClearSendClanItem()
	{
		if (ChatItemSendButton != null)
		{
			ChatItemSendButton.gameObject.SetActive(false);
		}

		if (ChatRequestLabel != null)
		{
			ChatRequestLabel.text = string.Empty;
		}
	
	}

	#endregion
	
	private void IntroDone(System.Object param)
	{
		_introDoneFlag = true;
	}
	
	/// <summary>
	/// Does nothing unless both panels are assigned; otherwise exactly one of the two is active
	/// afterwards.
	/// </summary>
	private void ActivatePowerupPanel(bool portrait)
	{
		if(PowerupPanelPortrait != null && PowerupPanelLandscape != null)
		{
			if(portrait)
			{
				PowerupPanelPortrait.gameObject.SetActive(true);
				PowerupPanelLandscape.gameObject.SetActive(false);
			}
			else
			{
				PowerupPanelLandscape.gameObject.SetActive(true);
				PowerupPanelPortrait.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Only the in-to-view case does anything; passing false leaves the view unchanged.
	/// </summary>
	public void AnimateMainView(bool inToView = true)
	{
		if(inToView == true)
		{
			if(GetComponent<Animator>() != null)
			{
				GetComponent<Animator>().Play("InGameUI");
				GetComponent<Animator>().Play("InGameUILandscape");
			}
		}
	}

	/// <summary>
	/// Plays the celebrate clip and returns to idle; skipped during the win fanfare so the win
	/// animation is not interrupted.
	/// </summary>
	public void CelebrateMapAnimal()
	{
		if(_animalController != null && !_youWinFlag) // Don't celebrate win celebration
		{
			_animalController.PlayAnimations(new List<string>
			{
				AnimalConfig.instance.GameboardCelebrate,
				AnimalConfig.instance.GameboardIdle
			});
		}
	}

	public void IdleMapAnimal()
	{
		if(_animalController != null)
		{
			_animalController.PlayAnim(AnimalConfig.instance.GameboardIdle);
		}
	}

	public GameObject GetMapAnimal()
	{
		return _mapAnimal;
	}

	/// <summary>
	/// First flushes queued star rewards on one score panel (portrait preferred) and waits the
	/// delay that call returns. Cascades below the low threshold stop there. Otherwise, after the
	/// delay, the animal celebrates and, unless the level is won or over, a complimentary word
	/// sprite pops in.
	/// </summary>
	public void AnimateWordPopup(int cascadeAmount)
	{
		float delay = 0.0f;
	
		if(ScorePanelPortrait != null)
		{
			delay = ScorePanelPortrait.ActivateQueuedStarRewards();
	
		}
		else if(ScorePanelLandscape != null)
		{
			delay = ScorePanelLandscape.ActivateQueuedStarRewards();
		}

		if(cascadeAmount >= GameConfig.instance.Board.CascadeThresholdLow)
		{
			LeanTween.delayedCall(this.gameObject, delay, () => 
			{
				CelebrateMapAnimal();
			
				if(ComplimentaryObject != null && !_youWinFlag && BoardUtil.BoardModel.TopState != BoardModel.TopBoardState.GAMEOVER)
				{
					// Cancelling and hiding the previous word lets a new cascade restart the popup
					// from scratch.
					LeanTween.cancel(ComplimentaryObject.gameObject);
					
					ComplimentaryObject.gameObject.SetActive(false);
					
					// Picking a word also plays its sound; an empty result skips the popup.
					string spriteText = GetComplimentaryText(cascadeAmount);
					
					if(!string.IsNullOrEmpty(spriteText))
					{
					
						ComplimentaryObject.sprite = GameResourceManager.instance.LoadSprite(spriteText);
						
						ComplimentaryObject.transform.localScale = Vector3.zero;
						ComplimentaryObject.transform.localPosition = Vector3.zero;
						ComplimentaryObject.gameObject.SetActive(true);

						// The effect is created at the origin and then re-parented to MainCanvas,
						// so it ends up at the canvas centre alongside the word.
						EffectController effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.ComplimentaryTextEffect, Vector3.zero, default(Quaternion), -1.0f);
						
						if(effect != null && MainCanvas != null)
						{
							effect.transform.SetParent(MainCanvas.transform);
							effect.transform.localPosition = Vector3.zero;
						}
						
						// Timeline: elastic grow to full size over 0.5 s, a 0.5 s pause, swell to
						// 1.1 over 0.1 s, then shrink to zero over 0.3 s and hide, about 1.4 s in
						// all.
						LeanTween.scale(ComplimentaryObject.gameObject, Vector3.one, 0.50f).setEase(LeanTweenType.easeOutElastic).setOnComplete(() => 
						{
							LeanTween.scale(ComplimentaryObject.gameObject, new Vector3(1.1f, 1.1f, 1.1f), 0.10f).setDelay(0.5f).setOnComplete(() => 
							{
								LeanTween.scale(ComplimentaryObject.gameObject, Vector3.zero, 0.30f).setEase(LeanTweenType.easeInQuad).setOnComplete(() => 
								{
									ComplimentaryObject.gameObject.SetActive(false);
								});
							});				
						});
					}
				}
			});
		}
	}
	
	/// <summary>
	/// Stays true after the fanfare and bonus moves end, until InitPanel runs again.
	/// </summary>
	public bool IsFanfarePlaying()
	{
		return _youWinFlag;
	}

	public ChestType GetRandomChestReward()
	{
		return _randomChestType;
	}

	/// <summary>
	/// Refills only the lists that are empty. Together with the removal in GetComplimentaryText,
	/// each tier deals its names in random order without repeats until empty. The refill happens
	/// straight after the last pick, so the next word can match the one just shown.
	/// </summary>
	private void PopulateCompText()
	{
		if(_lowCascadeNames != null && _lowCascadeNames.Count <= 0)
		{
			_lowCascadeNames.Add("delicious");
			_lowCascadeNames.Add("amazing");
			_lowCascadeNames.Add("flawless");
			_lowCascadeNames.Add("ferocious");
		}
		
		if(_midCascadeNames != null && _midCascadeNames.Count <= 0)
		{
			_midCascadeNames.Add("excellent");
			_midCascadeNames.Add("incredible");
			_midCascadeNames.Add("stupendous");
			_midCascadeNames.Add("tremendous");
		}
		
		if(_highCascadeNames != null && _highCascadeNames.Count <= 0)
		{
			_highCascadeNames.Add("unbelievable");
			_highCascadeNames.Add("you_awesome");
		}
	}
	
	/// <summary>
	/// The tier is chosen from the thresholds: at least low and below middle gives low; at least
	/// middle and below high gives mid; anything else gives high, including values below low if
	/// called directly. With thresholds 3, 5 and 8, a cascade of 6 draws from the mid list. The
	/// chosen word is removed from its list and doubles as a sprite name and a sound name.
	/// </summary>
	private string GetComplimentaryText(int cascadeAmount)
	{
		string spriteText = string.Empty;
		
		if(cascadeAmount >= GameConfig.instance.Board.CascadeThresholdLow && cascadeAmount < GameConfig.instance.Board.CascadeThresholdMiddle)
		{
			if(_lowCascadeNames != null && _lowCascadeNames.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, _lowCascadeNames.Count);
				spriteText = _lowCascadeNames[index];
				_lowCascadeNames.Remove(spriteText);
			}
		}
		else if(cascadeAmount >= GameConfig.instance.Board.CascadeThresholdMiddle && cascadeAmount < GameConfig.instance.Board.CascadeThresholdHigh)
		{
			if(_midCascadeNames != null && _midCascadeNames.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, _midCascadeNames.Count);
				spriteText = _midCascadeNames[index];
				_midCascadeNames.Remove(spriteText);
			}
		}
		else //high
		{
			if(_highCascadeNames != null && _highCascadeNames.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, _highCascadeNames.Count);
				spriteText = _highCascadeNames[index];
				_highCascadeNames.Remove(spriteText);
			}
		}
		
		PopulateCompText();
		
		if(!string.IsNullOrEmpty(spriteText))
		{
			SoundManager.PlaySFX(spriteText);
			SoundManager.PlaySFX("comp_text_fly");
		}
		
		return spriteText;
	}
	
	/// <summary>
	/// Stores the callback and, if the win objects are assigned, starts the fanfare. It sets the
	/// win flag, plays the win animations and sounds, flushes star counters, hides the
	/// complimentary text and the chat canvas, disables pause and closes the settings and quit
	/// menus. Bonus moves start after 3 s. If the objects are missing, the callback fires
	/// immediately and no bonus moves run.
	/// </summary>
	public void AnimateWinPopup(OnFanfareComplete _completeCB)
	{
		_fanfareCompleteCB = _completeCB;
		
		if(YouWinCanvas != null && YouWinObject != null)
		{
			YouWinCanvas.gameObject.SetActive(true);
			_youWinFlag = true;

			if(_animalController != null)
			{
				_animalController.PlayAnimations(new List<string>
				{
					AnimalConfig.instance.GameboardWinIntro,
					AnimalConfig.instance.GameboardWin,
					AnimalConfig.instance.GameboardIdle,
				});
			}
			
			//turn off stars that are currently incrementing
			if(ScorePanelPortrait != null)
			{
				ScorePanelPortrait.ActivateQueuedStarRewards();
			}

			if(ScorePanelLandscape != null)
			{
				ScorePanelLandscape.ActivateQueuedStarRewards();
			}
			
			//turn off comp text
			if(ComplimentaryObject != null)
			{
				LeanTween.cancel(ComplimentaryObject.gameObject);
				ComplimentaryObject.gameObject.SetActive(false);
			}
			
			//turn chat dialog off so you can't send things during win fanfare
			if (InGameChat != null && InGameChat.StandaloneCanvas)
			{
				InGameChat.StandaloneCanvas.SetActive(false);
			}
			
			//have to disable pause button, since it can cause non-animated close on some edge cases
			if(PauseButton != null)
			{
				PauseButton.interactable = false;
			}
			
			SoundManager.PlaySFX("safari_smash_fly_in");
			SoundManager.PlaySFX("safari_smash_fly_out", 2.4f);
			SoundManager.PlaySFX("level_win_VO");
			SoundManager.PlaySting("sting_level_win_loop", true, 3.0f);
			
			if(GetComponent<Animator>() != null)
			{
				GetComponent<Animator>().Play("InGameFanFareAnim");
			}
			
			MenuManager.PopMenu("SettingsInGameMenu", 0.25f, false);
			MenuManager.PopMenu("QuitMenu", 0.25f);
			MyAnimalBoosterMeter.GameComplete();

			// Scheduled on gameObject, so SkipBonusCascade's cancel drops it if pressed within the
			// 3 seconds.
			LeanTween.delayedCall(gameObject, 3.0f, () =>
			{
				PlayBonusMoves();
				YouWinCanvas.gameObject.SetActive(false);
			});
		}
		else
		{
			Log.Error(this, "You Win Menu never assigned.");
			
			if(_fanfareCompleteCB != null)
			{
				_fanfareCompleteCB();
				_fanfareCompleteCB = null;
			}
		}
	}

	private int _currentLevel = 0;
	
	/// <summary>
	/// Runs once, _introStingDelay after InitPanel. It is skipped while a tutorial other than
	/// FirstHint is playing or when the level's tutorial name contains "seq" in any case. Otherwise
	/// it plays the board sting plus a voice line chosen by level type; unlisted types get the
	/// sting alone.
	/// </summary>
	private void PlayIntroSting()
	{
		if (BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyLevelDefinition != null && !IsTutorialPlaying())
		{
			string tutorial = BoardUtil.InGameModel.MyLevelDefinition.Tutorial;
			bool seqTutorial = !string.IsNullOrEmpty(tutorial) && tutorial.ToLower().Contains("seq");
			if (!seqTutorial)
			{
				SoundManager.PlaySting("gameboard_stg", false);
				
				string levelType = LevelConfig.GetLevelType(_currentLevel);
				switch (levelType)
				{
					case "path":
						SoundManager.PlaySFX("VO_level_turtle");
						break;
					case "race":
						SoundManager.PlaySFX("VO_level_race");
						break;
					case "waffle":
						SoundManager.PlaySFX("VO_level_panda");
						break;
					case "gold":
						SoundManager.PlaySFX("VO_level_penguin");
						break;
					case "hippo":
						SoundManager.PlaySFX("VO_level_hippo"); 
						// hippo_loop is stopped by CompletedBonusMoves and by OnDestroy.
						SoundManager.PlaySFX("hippo_loop");
						break;
					case "pop":
						SoundManager.PlaySFX("VO_level_parakeet");
						break;
				}
			}
		}
	}

	/// <summary>
	/// A tutorial whose name contains "FirstHint" does not count as playing.
	/// </summary>
	bool IsTutorialPlaying()
	{
		bool isTutorialPlaying = false;

		if(TutorialManager.instance != null && TutorialManager.instance.CurrentlyPlaying != null && !TutorialManager.instance.CurrentlyPlaying.name.Contains("FirstHint"))
		{
			isTutorialPlaying = true;
		}

		return isTutorialPlaying;
	}

	/// <summary>
	/// Marks the score model as skipped, then cancels every tween and delayed call on this
	/// gameObject: pending rocket blocks, the final reduction step, the 1 s completion delay and
	/// the flying-bonus tweens. It hides the skip button and runs the fanfare callback at once.
	/// </summary>
	public void SkipBonusCascade()
	{
		//flag we skipped
		if(BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyScoreModel != null)
		{
			BoardUtil.InGameModel.MyScoreModel.SkippedCascade = true;
		}

		//clean up delayed goodies
		LeanTween.cancel(gameObject);

		//kill the skip button
		if(SkipButton != null)
		{
			SkipButton.SetActive(false);
		}

		//progress
		if(_fanfareCompleteCB != null)
		{
			_fanfareCompleteCB();
			_fanfareCompleteCB = null;
		}
	}

	/// <summary>
	/// The button appears only when skipping is enabled in config and the player has completed at
	/// least the configured minimum level. The delay is attached to the button's own object, so
	/// SkipBonusCascade's cancel on gameObject does not remove it.
	/// </summary>
	void showSkip()
	{
		if(SkipButton != null && GameConfig.instance.SkipConfig.Enabled && PlayerState.MaxLevelCompleted >= GameConfig.instance.SkipConfig.MinLevel)
		{
			LeanTween.delayedCall(SkipButton, GameConfig.instance.SkipConfig.Delay, () => 
			                      	{
				SkipButton.SetActive(true);
			});
		}
	}
	
	/// <summary>
	/// Converts leftover moves into rocket blocks. For n = max(movesLeft + 1, 1) slots, slots
	/// 0..n-2 each fire one rocket at delayTime * i, plus the race offset, and slot n-1 runs the
	/// final reduction. With 3 moves left and delayTime d, rockets fire at 0, d and 2d, and the
	/// reduction at 3d + fly time + explode delay. With no moves and no power-ups,
	/// CompletedBonusMoves is called instead.
	/// </summary>
	private void PlayBonusMoves()
	{
		if(BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyMovesModel != null && BoardUtil.BoardModel != null)
		{
			MovesModel mm = BoardUtil.InGameModel.MyMovesModel;
			BoardModel bm = BoardUtil.BoardModel;
			
			int movesleft = mm.MovesLeft;

			float delayTime = GameConfig.instance.BonusDelay;
			int shotsFired = 0;

			// Power-ups alone still enter here. With 0 moves, n is 1, so only the final reduction
			// step is scheduled.
			if(movesleft > 0 || bm.HasPowerUp())
			{
				mm.SetUsingFanfareMoves(true);
				
				Vector3 movesCounterScreenPosition = getMovesCounterScreenPosition();

				// In race companion mode no moves counter effect is created; the final step then
				// only logs.
				if (BoardUtil.BoardModel.MyCompanionMode != BoardModel.CompanionMode.RACE)
				{
					_movesCounterEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.MovesCounterEffect, movesCounterScreenPosition, default(Quaternion));	
				}

				// Max keeps at least one slot, so the final reduction runs even if MovesLeft were
				// negative.
				int numBlocksToCreate = Mathf.Max(movesleft + 1, 1);
				float raceModeOverrideOffset = 0;

				// With a rival active, the remaining rival path is tinted for the whole n *
				// delayTime span. Every rocket slot is shifted by the tint fade duration so
				// rockets start after the tint has faded in.
				if (bm.RivalModeActive)
				{
					float duration = numBlocksToCreate * delayTime;
					TintRemainingRivalPath(duration);
					raceModeOverrideOffset = GameConfig.instance.Board.RaceModeBonusPathTintDuration;
				}
				
				for(int i = 0; i < numBlocksToCreate; i++)
				{
					//is this the last one?
					if(i == numBlocksToCreate-1)
					{
						// Registers for board state changes before ReduceMatches, so the AWAITING_MOVE
						// state reached after the reduction is caught by onBonusMovesReduce.
						void PlayBonusTimeUpModeAndResetIt()
						{
							// Registered before ReduceMatches so the AWAITING_MOVE reached after
							// the reduction reaches onBonusMovesReduce.
							bm.RegisterForBoardStateChangeEvent(onBonusMovesReduce);
							bm.ReduceMatches(null);
							showSkip();

							if (_movesCounterEffect != null)
							{
								Destroy(_movesCounterEffect.gameObject);
							}
							else
							{
								Log.Debug(this,
									"Moves counter effect was never created (probably in race mode)");
							}
						}

						LeanTween.delayedCall(gameObject,
							delayTime * i + GameConfig.instance.BonusFlyTime + GameConfig.instance.BonusFlyExplodeDelay,
							PlayBonusTimeUpModeAndResetIt);
					}
					else
					{
						void CreateRocketBlock()
						{
							// When no tile or swappable block is found, no rocket is made, but the
							// move is still spent and the 2500 points are still added below.
							TileModel tile = bm.GetTileForBonusMoves();
							if (tile != null)
							{
								BlockModel toRemove = tile.SwappableBlock();
								if (toRemove != null)
								{
									SoundManager.PlaySFX("extra_moves_fly");
									
									//ok here's the story - you make a rocketBlock
									//firing it puts it on the explode queue
									//then we do explode
									BlockModel rocketBlock;
									
									// A 50/50 roll between a column breaker and a row breaker.
									if(UnityEngine.Random.Range(0, 100) < 50)
									{
										rocketBlock = GameResourceManager.instance.GetBlockModel("red_column_breaker");
									}
									else
									{
										rocketBlock = GameResourceManager.instance.GetBlockModel("red_row_breaker");
									}

									// A colourless block takes a colour drawn from the board's
									// colour ratios; otherwise the rocket keeps the replaced
									// block's colour.
									if(toRemove.Color == BlockColors.NONE)
									{
										rocketBlock.Color = SpawnerModel.GetColorFromRatio(bm.ColorRatios);
									}
									else
									{
										rocketBlock.Color = toRemove.Color;
									}

									tile.AddBlock(rocketBlock);

									tile.SpawnBlockFromFlyingBonusEvent(GameConfig.instance.BonusFlyTime);

									if(rocketBlock != null)
									{
										// Queued so the board's later reduction explodes it.
										bm.ExplodeQueue.Add(rocketBlock);
									}
									
									Vector3 from = Vector3.zero;
									Vector3 to = Vector3.zero;

									if(BoardUtil.BoardView != null)
									{
										to = BoardUtil.BoardView.Tiles[tile.X, tile.Y].transform.position;

										if (bm.RivalModeActive)
										{
											// Counts the rival path steps after the current index,
											// excluding the last. Shots cycle through them: with
											// Count 10 and RivalIndex 4, queueSize is 5, and shots
											// 0 to 6 start from path indices 4, 5, 6, 7, 8, 4, 5.
											int queueSize = bm.CurrentRivalPathForFocalPoint.Count - 1 - bm.RivalIndex;
											if (queueSize > 0)
											{
												int index = bm.RivalIndex+(shotsFired % queueSize);
												
												if (bm.CurrentRivalPathForFocalPoint != null && index < bm.CurrentRivalPathForFocalPoint.Count)
												{
													int x = bm.CurrentRivalPathForFocalPoint[index].x;
													int y = bm.CurrentRivalPathForFocalPoint[index].y;
													
													TileView target = BoardUtil.BoardView.GetTile(x, y);
													
													if (target != null)
													{
														from = target.transform.position;
														ParticleManager.instance.CreateEffect(ParticleManager.instance.RaceModeBonusTileEffect, from, default(Quaternion));
													}
												}
											}
										}
										
									}

									// Both ends sit at z = -85, so the flight stays at one depth
									// in front of the board.
									from.z = -85.0f;
									to.z = -85.0f;

									if (bm.RivalModeActive)
									{
										SpawnFlyingBonusArc(from, to, 3.0f);
									}
									else
									{
										SpawnFlyingBonus(movesCounterScreenPosition, to);
									}

									// shotsFired is captured by the local function, so every
									// scheduled rocket shares one counter and later shots start
									// from later rival path tiles.
									shotsFired += 1;

								}
							}
                        
							// Spends one fanfare move per rocket slot.
							mm.UseFanFareMove();

							if (BoardUtil.InGameModel.MyScoreModel != null)
							{
								BoardUtil.InGameModel.MyScoreModel.AddPoints(2500, 0);
							}
						}

						LeanTween.delayedCall(this.gameObject, delayTime * i + raceModeOverrideOffset, CreateRocketBlock);
					}
				}
			}
			else
			{
				CompletedBonusMoves();
			}
		}
		else
		{
			CompletedBonusMoves();
		}
	}
	/// <summary>
	/// Tints the companion sprite of every rival path tile from the current index on. Each one
	/// fades from white to the configured tint over the tint duration, then fades back after the
	/// given delay. With 4 slots and delayTime 0.5, the reverse fade starts 2 seconds later.
	/// </summary>
	private void TintRemainingRivalPath(float duration)
	{
		if (BoardUtil.BoardModel != null)
		{
			BoardModel boardModel = BoardUtil.BoardModel;
			for (int i = boardModel.RivalIndex; i < boardModel.CurrentRivalPathForFocalPoint.Count; i++)
			{
				var rivalStep = boardModel.CurrentRivalPathForFocalPoint[i];
				TileView rivalTile = BoardUtil.BoardView.GetTile(rivalStep.x, rivalStep.y);
				
				// tint now, untint later
				if (rivalTile.CompanionTile != null)
				{
					var spriteRenderer = rivalTile.CompanionTile.GetComponent<SpriteRenderer>();
					if (spriteRenderer != null)
					{
						Color tintColor = GameConfig.instance.Board.RaceModeBonusPathTint;
						float far = GameConfig.instance.Board.RaceModeBonusPathTintDuration;
						
						// color in
						LeanTween.value(gameObject, 0f, 1f, far)
							.setOnUpdate((float value) =>
							{
								var tintedColor = Color.Lerp(Color.white, tintColor, value);
								spriteRenderer.color = tintedColor;
							});
						
						// original color back in
						LeanTween.value(gameObject, 1f, 0f, far)
							.setOnUpdate((float value) =>
							{
								var tintedColor = Color.Lerp(Color.white, tintColor, value);
								spriteRenderer.color = tintedColor;
							}).setDelay(duration);
					}
				}
			}
		}
	}

	/// <summary>
	/// Flies from the moves counter position to pos.
	/// </summary>
	public void SpawnFlyingBonus(Vector3 pos)
	{  
		var from = getMovesCounterScreenPosition();
		
		SpawnFlyingBonus(from, pos);
	}

	/// <summary>
	/// Moves the effect from `from` to `to` over BonusFlyTime on an eased path with Perlin wobble.
	/// tNorm = 1 - cos(value * pi / 2) starts slowly: at value 0.5 it is about 0.29. Each wobble
	/// axis is mapped to roughly -1..1, scaled by radius 4 and by 1 - (2 * tNorm - 1)^2. That
	/// factor is 0 at both ends and 1 at tNorm 0.5, so the effect starts and lands exactly on its
	/// endpoints.
	/// </summary>
	public void SpawnFlyingBonus(Vector3 from, Vector3 to)
	{
		float flyDuration = GameConfig.instance.BonusFlyTime;
		if (ParticleManager.instance != null)
		{
			EffectController effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.FlyingBonusEffect, from, default(Quaternion));

			float noiseSeedx = UnityEngine.Random.Range(0.0f, 5.0f);
			// Separate seed ranges give the two axes different noise rows, so the wobble does not
			// follow a diagonal.
			float noiseSeedy = UnityEngine.Random.Range(5.0f, 10.0f);
			
			LeanTween.value(gameObject, 0, 1, flyDuration)
				.setOnUpdate((float value) =>
				{
					float tNorm = 1f - Mathf.Cos(( value / 1.0f ) * Mathf.PI * 0.5f);
					float noiseSpeed = 0.5f;
					
					float noiseScale = noiseSpeed * value;
					
					Vector3 offsetPos = new Vector3(2f * Mathf.PerlinNoise(noiseSeedx, noiseScale) - 1f,
						2f * Mathf.PerlinNoise(noiseSeedy, noiseScale) - 1f,
						0.0f);
					
					float radius = 4.0f;
					
					float sinFalloff = 1.0f - Mathf.Pow((2.0f*tNorm) - 1.0f, 2);
					if (effect != null)
					{
						effect.transform.position = Vector3.Lerp(from, to, tNorm)+ (radius * offsetPos * sinFalloff);
					}
				
				
				});
		}
	}
	/// <summary>
	/// The Race Mode variant that flies along a raised arc
	/// </summary>
	private void SpawnFlyingBonusArc(Vector3 from, Vector3 to, float arcHeight)
	{
		// The height is linear interpolation plus sin(value * pi) * arcHeight on y: 0 at both ends
		// and the full arcHeight at the midpoint. The tween is on the effect's own object, so
		// cancelling this controller's gameObject tweens leaves it running.
		float flyDuration = GameConfig.instance.BonusFlyTime;
		if (ParticleManager.instance != null)
		{
			EffectController effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.FlyingBonusEffect, from, default(Quaternion));
			if (effect != null)
			{

				LeanTween.value(effect.gameObject, 0, 1, flyDuration)
					.setOnUpdate((float value) =>
					{
						Vector3 offset = Vector3.Lerp(from, to, value);
						
						// move to offset, then like halfway, move back down..
						offset.y += Mathf.Sin(value * Mathf.PI) * arcHeight;
						
						effect.transform.position = offset;
					});
			}
		}
	}

	/// <summary>
	/// Returns the moves label's RectTransform.position for the current orientation, or the zero
	/// vector when the board camera, DeviceManager or the label is missing. The camera is checked
	/// but not used for the value.
	/// </summary>
	private Vector3 getMovesCounterScreenPosition()
	{
		Vector3 pos = Vector3.zero;

		Camera cam = BoardUtil.BoardCamera;
		if(cam != null && DeviceManager.instance != null)
		{
			
			if(DeviceManager.instance.IsOnPortrait() && MovesPanelPortrait != null && MovesPanelPortrait.MovesLabel != null)
			{
				pos = MovesPanelPortrait.MovesLabel.gameObject.GetComponent<RectTransform>().position;
			}
			else if(!DeviceManager.instance.IsOnPortrait() && MovesPanelLandscape != null && MovesPanelLandscape.MovesLabel != null)
			{
				pos = MovesPanelLandscape.MovesLabel.gameObject.GetComponent<RectTransform>().position;
			}
			else
			{
				Log.Error(this, "Could not retrieve moves counter position");
			}
		}

		return pos;
	}

	/// <summary>
	/// Runs the position from getMovesCounterScreenPosition through the board camera's
	/// ScreenToWorldPoint, or returns zero without a camera.
	/// </summary>
	private Vector3 getMovesCounterWorldPosition()
	{
		Vector3 movesCounterWorldPosition = Vector3.zero;
		Vector3 movesCounterScreenPosition = getMovesCounterScreenPosition();
	
		Camera cam = BoardUtil.BoardCamera;
		if(cam != null)
		{
			movesCounterWorldPosition = cam.ScreenToWorldPoint(movesCounterScreenPosition);
		}

		return movesCounterWorldPosition;
	}

	/// <summary>
	/// Same orientation choice as the moves counter, asking the goal tracker view for its image
	/// position; zero when anything needed is missing.
	/// </summary>
	public Vector3 GetGoalImageScreenPosition()
	{
		Vector3 pos = Vector3.zero;
		
		Camera cam = BoardUtil.BoardCamera;
		if(cam != null && DeviceManager.instance != null)
		{
			if(DeviceManager.instance.IsOnPortrait() && GoalPanelPortrait != null && GoalPanelPortrait.GoalTrackerView != null)
			{
				if(GoalPanelPortrait.GoalTrackerView != null)
				{
					pos = GoalPanelPortrait.GoalTrackerView.GetGoalImagePosition();
				}
			}
			else if(!DeviceManager.instance.IsOnPortrait() && GoalPanelLandscape != null && GoalPanelLandscape.GoalTrackerView != null)
			{
				if(GoalPanelLandscape.GoalTrackerView != null)
				{
					pos = GoalPanelLandscape.GoalTrackerView.GetGoalImagePosition();
				}
			}
			else
			{
				Log.Error(this, "Could not retrieve goal counter position");
			}
		}
		
		return pos;
	}

	/// <summary>
	/// While power-ups remain, each AWAITING_MOVE state queues and reduces them again while staying
	/// registered. Once none remain, it unregisters and re-enters PlayBonusMoves to use up any
	/// moves left.
	/// </summary>
	private void onBonusMovesReduce(BoardModel.BoardState newBoardState)
	{
		if(newBoardState == BoardModel.BoardState.AWAITING_MOVE)
		{
			if(BoardUtil.BoardModel != null)
			{
				BoardModel bm = BoardUtil.BoardModel;

				if(bm.HasPowerUp())
				{
					bm.QueuePowerUps();
					bm.ReduceMatches(null);
				}
				else
				{
					bm.UnregisterForBoardStateChangeEvent(onBonusMovesReduce);
					
					// Re-entering PlayBonusMoves spends any moves still left; with none left and
					// no power-ups, it passes on to CompletedBonusMoves.
					PlayBonusMoves();
				}
			}
		}
	}

	/// <summary>
	/// Fetches and shows a pending gift request, but only while the board is idle in AWAITING_MOVE,
	/// so it matches what OnBoardChanged does on entering that state.
	/// </summary>
	public void HandleChatRequest()
	{
		if(BoardUtil.BoardModel != null && BoardUtil.BoardModel.MyState == BoardModel.BoardState.AWAITING_MOVE && InGameChat != null)
		{
			_currentRequest = InGameChat.GetPendingRequest();
			if(_currentRequest != null)
			{
				ShowGiftRequestBox(_currentRequest.Value);
			}
		}
	}

	/// <summary>
	/// AWAITING_MOVE means the board is idle: the booster lock lifts and any pending clan gift request is
	/// shown. USING_BOOSTER blocks pause and chat until then.
	/// </summary>
	private void OnBoardChanged(BoardModel.BoardState newBoardState)
	{
		if(newBoardState == BoardModel.BoardState.AWAITING_MOVE)
		{
			_usingBooster = false;
			if(InGameChat != null)
			{
				_currentRequest = InGameChat.GetPendingRequest();
				if(InGameChat != null && _currentRequest != null)
				{
					ShowGiftRequestBox(_currentRequest.Value);
				}
			}
		}
		else if(newBoardState == BoardModel.BoardState.USING_BOOSTER)
		{
			_usingBooster = true;
		}
	}

	private void OnAnimalBoosterMovesCounter()
	{
		ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterMovesCounterEffect, default(Vector3), default(Quaternion), -1.0f);
	}

	/// <summary>
	/// Finishes the fanfare when companion mode is active, even with moves left, or when no moves
	/// remain. It stops hippo_loop and fires the callback after 1 s. Otherwise it loops back into
	/// PlayBonusMoves, which covers moves that are still available after a reduction.
	/// </summary>
	private void CompletedBonusMoves()
	{
		if(BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyMovesModel != null && BoardUtil.BoardModel != null)
		{
			if(BoardUtil.BoardModel.CompanionModeActive || BoardUtil.InGameModel.MyMovesModel.MovesLeft == 0)
			{
				BoardUtil.InGameModel.MyMovesModel.SetUsingFanfareMoves(false);
				SoundManager.StopSFX("hippo_loop");
				if(_fanfareCompleteCB != null)
				{
					LeanTween.delayedCall(gameObject, 1.0f, () => 
					{
						if(SkipButton != null)
						{
							SkipButton.SetActive(false);
						}
						
						_fanfareCompleteCB();
						_fanfareCompleteCB = null;
					});
				}
			}
			else
			{
				PlayBonusMoves();
			}
		}
	}

	/// <summary>
	/// Pops the lose object in over 1 s with an elastic ease, holds 0.5 s, squashes its X scale to
	/// 0 over 0.3 s, hides it and then runs the callback. The callback is not stored, so
	/// SkipBonusCascade does not affect it. A missing object runs the callback immediately.
	/// </summary>
	public void AnimateLosePopup(OnFanfareComplete _completeCB)
	{
		if(YouLoseObject != null)
		{
			YouLoseObject.transform.localScale = Vector3.zero;
			YouLoseObject.SetActive(true);
		
			LeanTween.scale(YouLoseObject, Vector3.one, 1.0f).setEase(LeanTweenType.easeOutElastic).setOnComplete(() =>
			{
				LeanTween.scaleX(YouLoseObject, 0, 0.30f).setEase(LeanTweenType.easeInExpo).setDelay(0.5f).setOnComplete(()=>
				{
					YouLoseObject.SetActive(false);
						
					if(_completeCB != null)
					{
						_completeCB();
					}
						
				});
			});
		}
		else
		{
			Log.Error(this, "You Lose Menu never assigned.");
			
			if(_completeCB != null)
			{
				_completeCB();
			}
		}
	}
	
	/// <summary>
	/// Plays the shuffle sound, centres a no-matches effect on MainCanvas and plays the no-matches
	/// animator state.
	/// </summary>
	public void AnimateShufflePopup()
	{
		SoundManager.PlaySFX("gameboard_shuffle");

		EffectController effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.NoMatchesEffect, Vector3.zero, default(Quaternion));
		
		if(effect != null && MainCanvas != null)
		{
			effect.transform.SetParent(MainCanvas.transform);
			effect.transform.localPosition = Vector3.zero;
		}
		
		if(GetComponent<Animator>() != null)
		{
			GetComponent<Animator>().Play("InGameNoMatches");
		}
	}
	
	#region CARD_CHEST_REWARD
	
	/// <summary>
	/// Any type other than high or medium tier, including None, gets the low-tier sting.
	/// </summary>
	private void playSFXForRandomChest(ChestType chestType)
	{
		if (chestType == ChestType.ChestHighTier)
		{
			SoundManager.PlaySFX("chest_high_level_start_stg");
		}
		else if (chestType == ChestType.ChestMediumTier)
		{
			SoundManager.PlaySFX("chest_medium_level_start_stg");
		}
		else
		{
			SoundManager.PlaySFX("chest_low_level_start_stg");
		}
	}
	
	/// <summary>
	/// Works only once the chest model has been attached as a child. The press shows the info
	/// bubble, which grows to 3x over 0.25 s and shrinks after 2 s, and squashes the chest in three
	/// 0.1 s steps. From scale 1 it goes to (1.15, 0.85, 1.15), then (0.85, 1.15, 0.85), then back
	/// to 1. Presses while the bubble is still tweening are ignored.
	/// </summary>
	public void ChestPressed()
	{
		if(CardChestObject != null && CardChestObject.transform.childCount > 0)
		{
			Vector3 orgScale = CardChestObject.transform.localScale;
			float dur = 0.3f;
			float shakeSize = 0.15f;
			float frames = 3;
			
			float hit = dur/frames;
			
			if(!LeanTween.isTweening(InfoBubble))
			{
				LeanTween.cancel(InfoBubble);
				LeanTween.cancel(CardChestObject);
				
				if (InfoBubble != null)
				{
					SoundManager.PlaySFX("upgrade_available");
					InfoBubble.SetActive(true);

					LeanTween.scale(InfoBubble, Vector3.one * 3, 0.25f).setEase(LeanTweenType.easeOutQuad);
					LeanTween.scale(InfoBubble, Vector3.zero, 0.5f).setEase(LeanTweenType.easeInBack).setDelay(2.0f).setOnComplete(() =>
                                                                                                                             {
                                                                                                                             	InfoBubble.SetActive(false);
                                                                                                                             });
				}

				LeanTween.scaleX(CardChestObject, orgScale.x * (1.0f + shakeSize), hit).setEase(LeanTweenType.easeInOutQuad);
				LeanTween.scaleZ(CardChestObject, orgScale.z * (1.0f + shakeSize), hit).setEase(LeanTweenType.easeInOutQuad);
				LeanTween.scaleY(CardChestObject, orgScale.y * (1.0f - shakeSize), hit).setEase(LeanTweenType.easeInOutQuad);
				
				LeanTween.scaleX(CardChestObject, orgScale.x * (1.0f - shakeSize), hit).setDelay(hit).setEase(LeanTweenType.easeInQuad);
				LeanTween.scaleZ(CardChestObject, orgScale.z * (1.0f - shakeSize), hit).setDelay(hit).setEase(LeanTweenType.easeInQuad);
				LeanTween.scaleY(CardChestObject, orgScale.y * (1.0f + shakeSize  ), hit).setDelay(hit).setEase(LeanTweenType.easeInQuad);
				
				LeanTween.scaleX(CardChestObject, orgScale.x * (1.0f              ), hit).setDelay(hit * 2.0f).setEase(LeanTweenType.easeInOutQuad);
				LeanTween.scaleZ(CardChestObject, orgScale.z * (1.0f              ), hit).setDelay(hit * 2.0f).setEase(LeanTweenType.easeInOutQuad);
				LeanTween.scaleY(CardChestObject, orgScale.y * (1.0f              ), hit).setDelay(hit * 2.0f).setEase(LeanTweenType.easeInOutQuad);
			}
		}
	}
	
	/// <summary>
	/// Stores the chest type and plays its sting, then moves the chest holder onto the intro node
	/// at zero scale. The prefab is spawned asynchronously and attached at 2x scale with its idle
	/// effect and animation. Meanwhile the holder spins two turns over 1 s, grows over 0.75 s,
	/// rises to y = 1 and drops in 0.1 s, then squashes to (1.5, 0.9, 1) and springs back. The
	/// nested callbacks re-check CardChestObject because it can be destroyed mid-sequence.
	/// </summary>
	public void ShowRandomChestPopup(ChestType chestType)
	{
		_randomChestType = chestType;
		
		playSFXForRandomChest(_randomChestType);
		
		if(CardChestObject != null && CardChestIntroNode != null)
		{
			CardChestObject.transform.SetParent(CardChestIntroNode.transform);
			CardChestObject.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
			
			CardChestObject.transform.localScale = Vector3.zero;
			// 920 degrees equals 200 degrees modulo 360, and the -720 degree spin is two full
			// turns, so the chest ends facing the same way it started.
			CardChestObject.transform.localEulerAngles = new Vector3(18.0f,920.0f,2.0f);
			
			string prefabName = ChestConfig.GetPrefabForType(chestType);
			
			AssetLoader.Spawn<AssetLoader>(this.gameObject, prefabName, (chestObj) =>
			{
				if(CardChestObject != null && chestObj != null && this != null)
				{
					chestObj.transform.SetParent(CardChestObject.transform);
					
					chestObj.transform.localPosition = Vector3.zero;
					chestObj.transform.localRotation = Quaternion.Euler(new Vector3(5.0f,160.0f,-1.0f));
					chestObj.transform.localScale = Vector3.one * 2.0f;
					
					var matController = chestObj.GetComponent<MeshMaterialController>();
					if(matController != null)
					{
						matController.AssignOrthographicMaterial();
					}
					
					var cardChestController = chestObj.GetComponent<CardChestController>();
					if (cardChestController != null)
					{
						cardChestController.PlayChestIdleEffect();
					}

					var animator = chestObj.GetComponentInChildren<Animator>();
					// The idle state is played only if the animator has it on layer 0, so chest
					// prefabs without that state are left as they are.
					if (animator != null && animator.HasState(0,Animator.StringToHash("Chest_Idle")))
					{
						animator.Play("Chest_Idle");
					}
				}
			});
			
			LeanTween.rotateAroundLocal(CardChestObject, Vector3.up, -720.0f, 1.0f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.scale(CardChestObject, Vector3.one, 0.75f);
			LeanTween.moveLocalY(CardChestObject, 1.0f, 1.0f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => 
			{
				if(CardChestObject != null)
				{
					LeanTween.moveLocalY(CardChestObject, 0.0f, 0.1f).setEase(LeanTweenType.easeInQuad).setOnComplete(() => 
					{
						if(CardChestObject != null)
						{
							LeanTween.scale(CardChestObject, new Vector3(1.5f, 0.90f, 1.0f), 0.2f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => 
							{
								if(CardChestObject != null)
								{
									LeanTween.scale(CardChestObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);	
								}
							});
						}
					});
				}
			});
		}
		
		if(CardChestIntroPopup != null)
		{
			CardChestIntroPopup.SetActive(true);
		}

		if(CardChestParent != null)
		{
			CardChestParent.SetActive(true);
		}
	}
	
	/// <summary>
	/// Cancels the intro tweens, moves the chest back under CardChestParent with zero rotation, and
	/// over 0.75 s slides it to local y = -25 while scaling to 20x in that parent's space. The
	/// landing sound plays when the slide finishes. The board startup state is advanced even if no
	/// chest object is assigned.
	/// </summary>
	public void DismissCardChestPopup()
	{
		if(CardChestObject != null)
		{
			LeanTween.cancel(CardChestObject);
			
			CardChestObject.transform.SetParent(CardChestParent.transform);
			CardChestObject.transform.localEulerAngles = Vector3.zero;

			LeanTween.moveLocal(CardChestObject, new Vector3(0.0f, -25.0f, 0.0f), 0.75f).setEase(LeanTweenType.easeInOutBack).setOnComplete(()=>
			{
				SoundManager.PlaySFX("chest_land");
			});

			LeanTween.scale(CardChestObject, Vector3.one * 20.0f, 0.75f).setEase(LeanTweenType.easeInOutQuad);
		}
		
		if(CardChestIntroPopup != null)
		{
			CardChestIntroPopup.SetActive(false);
		}
		
		BoardStartupManager.AdvanceState();
	}
	#endregion
	
	/// <summary>
	/// Each assigned moves panel gets its own effect, so both orientations show it.
	/// </summary>
	public void PlayMovesFlyEffect(Vector3 sourcePos)
	{
		if (MovesPanelPortrait != null)
		{
			CreateMovesFlyEffect(MovesPanelPortrait, sourcePos);
		}
		
		if (MovesPanelLandscape != null)
		{
			CreateMovesFlyEffect(MovesPanelLandscape, sourcePos);
		}
	}

	/// <summary>
	/// Parents the effect under the panel and points its particles at the panel's standard moves
	/// UI; the effect is destroyed 3 s later through a delayed call on this controller.
	/// </summary>
	public void CreateMovesFlyEffect(MovesView panel, Vector3 sourcePos)
	{
		EffectController addMovesEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.AddMovesEffect, sourcePos, default(Quaternion));
		if (addMovesEffect != null)
		{
			addMovesEffect.transform.SetParent(panel.transform);
			
			ParticleGravitateToPoint2D gravitate2D = addMovesEffect.GetComponentInChildren<ParticleGravitateToPoint2D>();
			if (gravitate2D != null && panel.StandardMovesUI != null)
			{
				gravitate2D.DestPoint = panel.StandardMovesUI.transform.position;
			}

			LeanTween.delayedCall(this.gameObject, 3, () =>
			                      	{
											
				Destroy(addMovesEffect.gameObject);
			});
			
		}
	}
	
	/// <summary>
	/// Does nothing without a canvas. It bursts count copies of the icon at the configured interval
	/// from effectSource, aims the particles at the matching booster slot of the board's in-game
	/// menu for the given orientation, and destroys the effect after 3 s.
	/// </summary>
	public void PlayBoostPurchaseEffect(EffectData effectData, Transform effectSource, Image iconImage, BoosterType boosterType, CanvasGroup canvas, bool isLandscape = false, int count = 3)
	{
		if (canvas != null)
		{
			var addPurchaseEffect = ParticleManager.instance.CreateEffect(effectData, effectSource.position) as BoosterIconEffectController;
			if (addPurchaseEffect != null)
			{
				if(iconImage != null && iconImage.sprite != null)
				{
					addPurchaseEffect.SetIconMaterialSprite(iconImage.sprite);
				}
				addPurchaseEffect.SetBursts(count, GameConfig.instance.UI.BoosterIconEmissionInterval);
				addPurchaseEffect.transform.SetParent(canvas.transform);
				addPurchaseEffect.PlayEffect();

				InGameMenuController menu = BoardUtil.InGameView.InGameMenu;
				if(menu != null)
				{
					RectTransform fxLoc = menu.GetBoosterFXLoc(boosterType, isLandscape);
				
					if(fxLoc != null)
					{
						//override it from target
						ParticleGravitateToPoint2D gravitate2D = addPurchaseEffect.GetComponentInChildren<ParticleGravitateToPoint2D>();
						if (gravitate2D != null)
						{
							gravitate2D.DestPoint = fxLoc.transform.position;
						}
					}
				}

				LeanTween.delayedCall(this.gameObject, 3, () =>
				                      	{
					Destroy(addPurchaseEffect.gameObject);
				});
			}
		}
	}
	
	/// <summary>
	/// Sends the icon burst to a point 1 unit above and 10 units nearer the camera than
	/// AnimalLocator. For a locator at (2, 3, 0), the target is (2, 4, -10). The impact effect
	/// plays there after the configured move duration. The icon effect is removed by a timed
	/// Destroy, which tween cancelling does not stop.
	/// </summary>
	public void PlayExtraRewardToAnimalEffect(Transform effectSource, Image iconImage, CanvasGroup canvas, int count = 1)
	{
		var addPurchaseEffect = ParticleManager.instance.CreateEffect(
			ParticleManager.instance.ExtraRewardToAnimalEffect, effectSource.position) as BoosterIconEffectController;
		if (addPurchaseEffect != null)
		{
			if(iconImage != null && iconImage.sprite != null)
			{
				addPurchaseEffect.SetIconMaterialSprite(iconImage.sprite);
			}
			addPurchaseEffect.SetBursts(count, 0.2f);
			addPurchaseEffect.transform.SetParent(canvas.transform);
			addPurchaseEffect.PlayEffect();
            
			InGameMenuController menu = BoardUtil.InGameView.InGameMenu;
			if(menu != null)
			{
				RectTransform fxLoc = menu.AnimalLocator.GetComponent<RectTransform>();
				if(fxLoc != null)
				{
					Vector3 effectDestination = new Vector3(fxLoc.transform.position.x, fxLoc.transform.position.y + 1, fxLoc.transform.position.z - 10);
					//override it from target
					ParticleGravitateToPoint2D gravitate2D = addPurchaseEffect.GetComponentInChildren<ParticleGravitateToPoint2D>();
					if (gravitate2D != null)
					{
						gravitate2D.DestPoint = effectDestination;
					}
					
					LeanTween.delayedCall(this.gameObject, GameConfig.instance.UI.ExtraRewardPlayOnIconMoveDuration, () =>
					{
						ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterToAnimalImpactEffect, effectDestination);
					});
				}
			}
			
			Destroy(addPurchaseEffect.gameObject, GameConfig.instance.UI.ExtraRewardBoosterIconMoveDuration);
		}
	}
	
	/// <summary>
	/// Maps booster type and orientation to a booster bar slot from ForegroundManipulator; CROSS
	/// uses the line booster slot. Unknown types log an error and return null, as does a missing
	/// ForegroundManipulator.
	/// </summary>
	public RectTransform GetBoosterFXLoc(BoosterType type, bool isLandscape)
	{
		//box in boosterbar
		RectTransform trans = null;
		ForegroundManipulator foregroundManipulator = GetComponent<ForegroundManipulator>();
		if(foregroundManipulator != null)
		{
			switch(type)
			{
				case BoosterType.ROCKET:
					if(isLandscape)
					{
						trans = foregroundManipulator.LandscapeRocketBooster;
					}
					else
					{
						trans = foregroundManipulator.PortraitRocketBooster;
					}
					break;
				case BoosterType.CROSS:
					if(isLandscape)
					{
						trans = foregroundManipulator.LandscapeLineBooster;
					}
					else
					{
						trans = foregroundManipulator.PortraitLineBooster;
					}
					break;
				case BoosterType.RAINBOW:
					if(isLandscape)
					{
						trans = foregroundManipulator.LandscapeRainbowBooster;
					}
					else
					{
						trans = foregroundManipulator.PortraitRainbowBooster;
					}
					break;
				default:
					Log.Error(this, "Unrecognized booster: " + type.ToString());
					break;
			}
		}
		
		return trans;
	}

	/// <summary>
	/// Sets DisableAutoUpdate on both assigned moves panels.
	/// </summary>
	public void DisableMovesCounterAutoUpdate()
	{
		if(MovesPanelPortrait != null)
		{
			MovesPanelPortrait.DisableAutoUpdate = true;
		}

		if(MovesPanelLandscape != null)
		{
			MovesPanelLandscape.DisableAutoUpdate = true;
		}
	}

	/// <summary>
	/// Passes the same previous value, new value and delay to both panels, so they animate in step.
	/// </summary>
	public void SetMovesCounters(int prevValue, int newValue, float delay = 0.0f)
	{
		if(MovesPanelPortrait != null)
		{
			MovesPanelPortrait.ChangeMovesLeft(prevValue,newValue, delay);
		}
		
		if(MovesPanelLandscape != null)
		{
			MovesPanelLandscape.ChangeMovesLeft(prevValue,newValue, delay);
		}
	}

	/// <summary>
	/// Undoes InitPanel and any pending work. It despawns the animal, stops hippo_loop and the
	/// pending intro sting, and removes the board, orientation and world event subscriptions. It
	/// also cancels tweens on this object and on the popup objects, so no delayed bonus step or
	/// callback runs against a destroyed controller, and it destroys the moves counter effect.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (_mapAnimal != null)
		{
			LeanTween.cancel(_mapAnimal);
			AssetLoader.Despawn(this.gameObject, _mapAnimal);
		}
		
		SoundManager.StopSFX("hippo_loop");
		Util.CancelInvoke(this, PlayIntroSting);

		if(BoardUtil.BoardModel != null)
		{
			BoardUtil.BoardModel.UnregisterForBoardStateChangeEvent(OnBoardChanged);
			BoardUtil.BoardModel.AnimalBoosterMovesCounterEvent.UnRegister(OnAnimalBoosterMovesCounter);
		}

		InGameChat = null;
		
		LeanTween.cancel(gameObject);

		if(YouWinObject != null)
		{
			LeanTween.cancel(YouWinObject);
		}
		if(SkipButton != null)
		{
			LeanTween.cancel(SkipButton);
		}

		if(FriendOnPathText != null)
		{
			LeanTween.cancel(FriendOnPathText);
		}
		
		if(FriendOnPathName != null)
		{
			LeanTween.cancel(FriendOnPathName);
		}
		
		if(CardChestObject != null)
		{
			LeanTween.cancel(CardChestObject);
		}
		
		if(YouLoseObject != null)
		{
			LeanTween.cancel(YouLoseObject);
		}

		if(ChatRequestBox != null)
		{
			LeanTween.cancel(ChatRequestBox);
		}

		if(DeviceManager.instance != null)
		{
			DeviceManager.instance.DeviceOrientationChangedEvent.UnRegister(this.SetOrientation);
		}

		if(PowerupBackerFade != null)
		{
			LeanTween.cancel(PowerupBackerFade.gameObject);
		}

		if(_movesCounterEffect != null)
		{
			Destroy(_movesCounterEffect.gameObject);
		}

		WorldEventManager.UnRegisterForEvent(WorldEventType.LEVEL_INTRO_READY, IntroDone);
		WorldEventManager.UnRegisterForEvent(WorldEventType.CLANS_DISABLED, onClansDisabled);
	}
	
	#region ANIMAL_CARDS
	
	[Header("Animal Cards")]
	public GameObject CardChestParent = null;
	
	public GameObject CardChestObject = null;
	public GameObject InfoBubble = null;

	public GameObject CardChestIntroPopup = null;
	public Transform CardChestIntroNode = null;

	//cascade names to use
	private List<string> _lowCascadeNames = new List<string>();
	private List<string> _midCascadeNames = new List<string>();
	private List<string> _highCascadeNames = new List<string>();
	/// <summary>
	/// Created by PlayBonusMoves outside race mode and destroyed by the final bonus step or by
	/// OnDestroy.
	/// </summary>
	private EffectController _movesCounterEffect;
	#endregion
	/// <summary>
	/// Seconds between InitPanel and PlayIntroSting.
	/// </summary>
	private const float _introStingDelay = 1f;

	/// <summary>
	/// Raised through the CLANS_DISABLED world event registered in InitPanel; hides the chat button
	/// and closes the in-game chat.
	/// </summary>
	private void onClansDisabled(object param)
	{
		ChatButton.gameObject.SetActive(false);
		InGameChat.CloseInGameChat();
	}
}
