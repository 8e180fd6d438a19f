/*
 * Drives the post-game results screen after a level. Init reads the game result, credits a random
 * card chest on a win, loads either the level-type scene or the park unlock sequence, and starts
 * the score count-up, the star pop-in and the reward tally; the tally ends in CheckForUnlock,
 * which picks the buttons and panels to show. When star-chest mode applies, clones of the new
 * stars fly into a spawned chest while its progress bar fills, and a full chest can be opened into
 * a separate chest menu whose close event brings the chest back and continues. The exit buttons
 * share the _otherButtonPressed guard and all leave through OnClose. OnClose picks the
 * leaf-collect, chest or plain close animation and pops the menu, first queuing a park-upgrade
 * action chain when the player chose the safari. OnDestroy undoes the registrations and cancels
 * the pending timers, tweens and spawned effects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;


/// <summary>
/// Relies on the base class for PortraitPanel, LandscapePanel and SetOrientation. All work starts
/// from Init, which fills the state that the later callbacks and button handlers read.
/// </summary>
public class PostgameMenuController : BaseMenuController 
{
		// animation constants
	private const string _animLeaves = "PostGameHide";
	private const string _animClose = "PostGameClose";
	private const string _animStreak = "PostGameStreakAnim";
	private const string _animChestNoLeaves = "PostGameChest";
	
	/// <summary>
	/// State names in the spawned star chest's own Animator. The close clip's length is also read
	/// by name to time the idle effect after a full chest closes.
	/// </summary>
	private const string ANIM_NAME_STAR_CHEST_CLOSE = "Chest_Close";
	private const string ANIM_NAME_STAR_CHEST_CLOSE_QUICK = "Chest_Close_Quick";
	private const string ANIM_NAME_STAR_CHEST_QUICK_OPEN = "Chest_Open_Quick";
	private const string ANIM_NAME_STAR_CHEST_READY = "Chest_Ready";

	/// <summary>
	/// Animator bool set to whether the currency reached the requirement, right before the close
	/// state plays.
	/// </summary>
	private const string ANIM_BOOL_NAME_CHEST_FULL = "ChestFull";

		// leaf callback timing constants
	private const float LEAF_DELAY_PATH = 1.5f;
	private const float LEAF_DELAY_RACE = 1.5f;
	private const float LEAF_DELAY_PENGUIN = 1.37f;
	private const float LEAF_DELAY_PARAKEET = 1.5f;
	private const float LEAF_DELAY_PANDA = 1.2f;
	private const float LEAF_DELAY_FROG = 1.2f;

	public PostgameMenuController () : base () {}

	/// <summary>
	/// Length of the score count-up tween; also the wait before FinishPostAnim when soft rewards
	/// are still locked.
	/// </summary>
	public float ScoreAnimationTime = 0.2f;

	/// <summary>
	/// Star timing shared with LoadStarChestInfo, which adds starDelay per new star to initialDelay
	/// and scaleDuration to wait out the pop-in. IncrementStars uses initialDelay and scaleDuration
	/// with its own 0.3 s stagger.
	/// </summary>
	private float starDelay = 0.2f;
	private float initialDelay = 0.5f;
	private float scaleDuration = 0.3f;

	public EnvDialogSceneController DialogSceneController;
	public Animator CanvasAnimator;
	public AnimationCurve StarFlyCurve;
	public AnimationCurve StarScaleCurve;
	public Text CurrencyLabel;
	public Image CurrencyIcon;
	public Canvas MainCanvas;

	/// <summary>
	/// Result snapshot taken from GameManager.PostGameInfo in Init; the handlers dereference it, so
	/// Init has to run before any button is handled.
	/// </summary>
	private PostGameInfo _gameInfo;
	/// <summary>
	/// _starIndex advances once per PlayStarSound call to pick the next star sound. _starCount
	/// counts the stars newly earned this game; IncrementStars counts them before LoadStarChestInfo
	/// reads the total.
	/// </summary>
	private int _starIndex = 0;
	private int _starCount = 0;
	/// <summary>
	/// Chooses between the park unlock sequence and the level-type scene in Init, and gives the
	/// new-park button priority in CheckForUnlock.
	/// </summary>
	private bool _newParkUnlocked;
	/// <summary>
	/// Chest drawn from the in-game menu on a win. When it is not None, Init pulls the canvas
	/// closer to the camera and CheckForUnlock shows the card chest and open-chest buttons instead
	/// of the star chest.
	/// </summary>
	private ChestType _randomChestReward;

	/// <summary>
	/// One soft-reward slot. The label gets the leaf amount for that star tier, and the checkmark,
	/// icon and gotten object are toggled to mark the tier as earned.
	/// </summary>
	[Serializable]
	public class RewardUIObject
	{
		public GameObject Panel;
		public GameObject Checkmark;
		public Text Label;
		public Image Icon;
		public GameObject GottenObject;
	}

	[Header("Portrait Version")]
	public Text PortraitLevelLabel;
	public GameObject[] PortraitStars;
	public GameObject StarsParent;
	public RewardUIObject[] PortraitRewards;
	
	public GameObject StreakParent;
	/// <summary>
	/// StreakCloud shows the rewards of the streak being displayed and NewStreakCloud the next
	/// tier's rewards when a win reaches a new tier. LoadWinStreak sets both to zero scale and
	/// tweens them in.
	/// </summary>
	public LevelNodeStreakUI StreakCloud;
	public LevelNodeStreakUI NewStreakCloud;
	public Transform StreakAnimalLocator;
	public Text StreakLabel;
	private AnimalController _streakAnimal;
	
	public Text PortraitRewardReqMessage;

	/// <summary>
	/// Start points for the leaf particles, one per level type, chosen by GetLeafSourceLocator. The
	/// leaves then pass LeafMidLocator and end at LeafDestinationLocator.
	/// </summary>
	public Transform LeafSourceLocatorPath;
	public Transform LeafSourceLocatorRace;
	public Transform LeafSourceLocatorPenguin;
	public Transform LeafSourceLocatorParakeet;
	public Transform LeafSourceLocatorPanda;
	public Transform LeafSourceLocatorFrog;
	public Transform LeafMidLocator;
	public Transform LeafDestinationLocator;

	public Button PortraitBoastButton;
	public Text PortraitScoreLabel;
	public RectTransform PortraitSafariPanel;
	public GameObject PortraitNextButton;
	public GameObject PortraitNewParkButton;
	public GameObject PortraitOpenChestButton;
	public Text PortraitSafariTaskLabel;
	public RawImage PortraitSafariTaskIcon;
	public GameObject PortraitParkUnlockIcon;

	/// <summary>
	/// Holder activated once the random chest prefab has loaded and been parented under
	/// PortraitCardChestParent.
	/// </summary>
	public GameObject PortraitCardChest;
	public Transform PortraitCardChestParent;

	/// <summary>
	/// StarChestProgPanel holds the bar and count while the chest is short of stars;
	/// StarChestOpenPanel replaces it once the requirement is met. StarChestLocator is the chest's
	/// resting parent and StarChestOpenLocator the parent it flies to when opened.
	/// </summary>
	public GameObject StarChestPanel;
	public GameObject StarChestProgPanel;
	public GameObject StarChestOpenPanel;
	public GameObject StarChestOpenButton;
	public Transform StarChestLocator;
	public Transform StarChestOpenLocator;
	public Image StarChestBar;
	public Text StarChestProgressLabel;
	public Text StarChestDescLabel;
	/// <summary>
	/// Spawned star chest and its animator. Both stay null until the asynchronous spawn in
	/// LoadStarChestInfo completes, so callers check them before use.
	/// </summary>
	private GameObject _starChest;
	private Animator _starChestAnimator;
	private EffectController _starChestIdleEffect;
	/// <summary>
	/// Set once the player opens the star chest. It blocks a second open and makes OnClose use the
	/// no-leaves chest animation; Init resets it.
	/// </summary>
	private bool _starChestOpened = false;
	
	/// <summary>
	/// Flight times to the open locator and back. OpenStarChest also waits _starChestMoveTime
	/// before pushing the chest menu, so the flight has ended by then.
	/// </summary>
	private const float _starChestMoveTime = 0.3f;
	private const float _starChestReturnTime = 0.3f;
	/// <summary>
	/// Star clones still flying toward the chest. DestroyFlyingStars cancels and destroys those
	/// still alive and then sets the list to null.
	/// </summary>
	public List<GameObject> StarChestFlyingStars = new List<GameObject>();

	/// <summary>
	/// Particle effect that rides the bar's fill tip during FillStarChestMeter; it is destroyed
	/// when the fill tween completes or in OnDestroy.
	/// </summary>
	private EffectController _barEffect;

	[Header("Landscape Version")]
	public Text LandscapeLevelLabel;
	public GameObject[] LandscapeStars;
	public RewardUIObject[] LandscapeRewards;
	public Text LandscapeRewardReqMessage;
	public Button LandscapeBoastButton;
	public Text LandscapeScoreLabel;
	public RawImage LandscapeGameImage;
	public RectTransform LandscapeSafariPanel;
	public GameObject LandscapeCardChest;
	public Transform LandscapeCardChestParent;
	public GameObject LandscapeNextButton;
	public GameObject LandscapeNewParkButton;
	public GameObject LandscapeOpenChestButton;
	public Text LandscapeSafariTaskLabel;
	public Image LandscapeSafariTaskIcon;

	/// <summary>
	/// _playingTutorial blocks replay and share and keeps continue from latching the guard.
	/// _otherButtonPressed is the guard that stops a second exit once one has started.
	/// _canClickSafari has to be true for SafariPressed to act.
	/// </summary>
	private bool _playingTutorial = false;
	private bool _otherButtonPressed = false;
	private bool _canClickSafari = false;
	private HardModeAssets _hardModeAssets;

	/// <summary>
	/// Stage handed to the park upgrade chain in upgradeShortcut. CheckForUnlock sets it to null on
	/// the star-chest and next-button path.
	/// </summary>
	private SafariNodeStageData affordStage;

	/// <summary>
	/// Level type string from LevelConfig, set in LoadGametype. It selects the scene, the entrance
	/// sounds, the leaf delay and the leaf source locator. It stays null on the park unlock path
	/// and for levels of 0 or below, which fall to each switch's default.
	/// </summary>
	private string _levelType;

	/// <summary>
	/// True while the star pop-in or the chest fly-in is still running. InstantIncrementStars reads
	/// them to decide whether to cancel both and snap to the end state.
	/// </summary>
	private bool _playingIncrementStars = false;
	private bool _playingIncrementStarChest = false;

	/// <summary>
	/// Order matters here. _gameInfo is read before the scene, labels and hard mode use it. The
	/// buttons are hidden before the sequences start, so CheckForUnlock can later show only the
	/// chosen ones. IncrementStars runs before IncrementRewards, so _starCount is final when the
	/// star chest delay is computed.
	/// </summary>
	public void Init()
	{
		_starChestOpened = false;

		// Applies the current orientation right away as well as on later changes; OnDestroy
		// removes the registration.
		if (DeviceManager.instance != null)
		{
			DeviceManager.instance.DeviceOrientationChangedEvent.Register(SetOrientation);
			SetOrientation(DeviceManager.instance.IsOnPortrait());
		}
		
		BoardUtil.BoardRoot.SetActive(false);

		// On this event OnStarChestMenuClosed brings the star chest back and continues; OnDestroy
		// unregisters it.
		WorldEventManager.RegisterForEvent (WorldEventType.CHEST_MENU_CLOSED, OnStarChestMenuClosed);
		
		SoundManager.StopSting("sting_level_win_loop");
		SoundManager.PlaySFX ("post_game_screen_appear");
		SoundManager.PlaySting("sting_post_game", false, 0.0f);
		_otherButtonPressed = false;

		_gameInfo = GameManager.PostGameInfo;

		if ( SafariConfig.instance != null && !GameConfig.instance.Board.PlayFromParkOnly ) 
		{
			_newParkUnlocked = false;
		}

		// The random chest is drawn and credited to PlayerState here, before any UI shows it, so
		// it is granted even if the player leaves the screen at once.
		if (_gameInfo.wonGame && BoardUtil.InGameView != null && BoardUtil.InGameView.InGameMenu != null)
		{
			_randomChestReward = BoardUtil.InGameView.InGameMenu.GetRandomChestReward();

			if (_randomChestReward != ChestType.None)
			{
				PlayerState.EarnedCardChest(_randomChestReward, ChestSource.level, 1);
			}
		}

		// The park unlock sequence and the level-type scene are alternatives; only one of them
		// initialises DialogSceneController.
		if (_newParkUnlocked && !GameConfig.instance.Board.PlayFromParkOnly) 
		{
			LoadParkUnlockSequence();
		}
		else
		{
			LoadGametype();
		}

		// The level number is zero-padded to two digits before it goes into the localized title,
		// e.g. level 7 becomes "07".
		string txt = Localizer.Key("level_title_v0", _gameInfo.level.ToString("00"));

		if (PortraitLevelLabel != null)
		{
  		  	PortraitLevelLabel.text = txt;
		}

		if (LandscapeLevelLabel != null)
		{
  		  	LandscapeLevelLabel.text = txt;
		}

		// Binds the canvas to the UI camera. The plane distance is 3 when a tutorial or a card
		// chest is showing, and 40 otherwise.
		if (MainCanvas != null) {
			MainCanvas.worldCamera = CameraManager.GetUICamera();
			if (_playingTutorial || _randomChestReward != ChestType.None) {
				MainCanvas.planeDistance = 3.0f;
			} else {
				MainCanvas.planeDistance = 40;
			}
		}

		// All result buttons start hidden; CheckForUnlock shows the ones that fit the outcome. The
		// portrait group is only touched when all four references are set.
		if (PortraitBoastButton != null && PortraitNextButton != null && PortraitNewParkButton != null && PortraitOpenChestButton != null)
		{
			PortraitBoastButton.gameObject.SetActive(false);
			PortraitNextButton.SetActive(false);
			PortraitNewParkButton.SetActive(false);
			PortraitOpenChestButton.SetActive(false);
		}
		
		if (LandscapeNextButton != null && LandscapeNewParkButton != null && LandscapeOpenChestButton != null)
		{
			LandscapeNextButton.SetActive(false);
			LandscapeNewParkButton.SetActive(false);
			LandscapeOpenChestButton.SetActive(false);
		}
		
		
		// Applies hard mode only if this object has a HardModeAssets component that reports the
		// level as active.
		loadHardMode(_gameInfo.level);

		UpdateRewardLabels();

		// IncrementRewards ends by calling FinishPostAnim, either directly or after
		// ScoreAnimationTime, and that call triggers CheckForUnlock.
		IncrementScore();
		IncrementStars();
		IncrementRewards();

		// Both safari panels start at y 100. The tweens in CheckForUnlock and LoadWinStreak slide
		// the portrait one down to 15 through PortraitSafariCallback.
		if (PortraitSafariPanel != null) 
		{
			PortraitSafariPanel.anchoredPosition = new Vector2 (PortraitSafariPanel.anchoredPosition.x, 100);
		}
		
		if (LandscapeSafariPanel != null) 
		{
			LandscapeSafariPanel.anchoredPosition = new Vector2 (LandscapeSafariPanel.anchoredPosition.x, 100);
		}

		CameraManager.Lock(true);
	}

	/// <summary>
	/// When the level is active in HardModeAssets, sets up the hard mode visuals and idle effect
	/// and turns the portrait level label white; without the component nothing changes.
	/// </summary>
	private void loadHardMode(int levelToPlay){		
		_hardModeAssets = GetComponent<HardModeAssets>();
		if (_hardModeAssets != null){
			if (_hardModeAssets.IsActive(levelToPlay)){
				_hardModeAssets.InitHardMode();
				_hardModeAssets.InitHardLevelIdleEffect();

				if (PortraitLevelLabel != null){
					PortraitLevelLabel.color = Color.white;
				}
			}
		}
	}

	/// <summary>
	/// Exit path for the exit buttons. A first-time completion plays the leaf collect, which
	/// shrinks the portrait buttons and pops the menu after the leaves land. After a star chest
	/// opening it plays the no-leaves chest animation and pops at once. Otherwise the menu slides
	/// off the bottom. Setting _otherButtonPressed first stops any other handler from starting a
	/// second close.
	/// </summary>
	private void OnClose()
	{
		_otherButtonPressed = true;
		if (_gameInfo.firstTimeLevelCompleted)
		{
			// Read before the leaf animation starts; AnimateLeafCollect waits this long before
			// spawning the particles.
			float delay = GetLeafDelay();

			DialogSceneController.PlayWinLeafAnimation();
		
			if (PortraitNextButton != null && PortraitBoastButton != null)
			{
				ButtonAnimation a = PortraitNextButton.GetComponent<ButtonAnimation>();

				if (a != null)
				{
					a.enabled = false;
				}
				
				ButtonAnimation b = PortraitBoastButton.GetComponent<ButtonAnimation>();

				if (b != null)
				{
					b.enabled = false;
				}

				// Next shrinks first and Boast follows 0.15 s later, both easing in-back over 0.3
				// s. Each is deactivated on completion, with a null check in case the object is
				// gone by then.
				LeanTween.scale(PortraitNextButton, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(
				() => 
				{
					if (PortraitNextButton != null)
					{
						PortraitNextButton.SetActive(false);
					}
				});
				
				LeanTween.scale(PortraitBoastButton.gameObject, Vector3.zero, 0.3f).setDelay(0.15f).setEase(LeanTweenType.easeInBack).setOnComplete(
				() => 
				{
					if (PortraitBoastButton != null)
					{
						PortraitBoastButton.gameObject.SetActive(false);
					}
				});
			}
			
			// OnDestroy cancels this invoke if the menu goes away first.
			Util.Invoke (this, AnimateLeafCollect, delay);
		}
		else if (_starChestOpened)
		{
			SoundManager.PlaySFX("popup_close");

			if (CanvasAnimator != null)
			{
				CanvasAnimator.Play(_animChestNoLeaves);
			}

			MenuManager.PopMenu(this.gameObject, 0.0f, false);
		}
		else 
		{
			AnimateOffScreenToBottom();
		}
	}
	
	/// <summary>
	/// Maps _levelType to its leaf delay. A null or unknown type logs a warning and returns 0, so
	/// the leaves start at once.
	/// </summary>
	private float GetLeafDelay()
	{
		float delay = 0.0f;
		switch (_levelType)
		{
		case "path":
			delay = LEAF_DELAY_PATH;
			break;
		case "race":
			delay = LEAF_DELAY_RACE;
			break;
		case "gold":
			delay = LEAF_DELAY_PENGUIN;
			break;
		case "pop":
			delay = LEAF_DELAY_PARAKEET;
			break;
		case "waffle":
			delay = LEAF_DELAY_PANDA;
			break;
		case "hippo":
			delay = LEAF_DELAY_FROG;
			break;
		default:
			Log.Warning(this, "Invalid level type " + _levelType);
			break;
		}
		return delay;
	}

	/// <summary>
	/// Timeline once LeafDestinationLocator is set: particles and the canvas leaf animation start
	/// at once, the currency label catches up at 1.5 s, and at 2.0 s the close sound plays, the
	/// safari chain is queued if chosen and the menu pops over 0.25 s.
	/// </summary>
	private void AnimateLeafCollect()
	{
		if (LeafDestinationLocator != null)
		{
			Transform locator = GetLeafSourceLocator();

			ParticleManager.instance.CreatePostGameLeafEffect(locator.position, LeafMidLocator.position, LeafDestinationLocator.position);
			SoundManager.PlaySFX("giant_leaf_fly_up");
			
			if (CanvasAnimator != null)
			{
				CanvasAnimator.Play(_animLeaves);
			}

			// Removes stars still flying to the chest before the screen closes.
			DestroyFlyingStars();

			// The label still shows the balance minus this game's reward, as set in
			// IncrementRewards; this brings it up to the real balance as the leaves arrive.
			Util.Invoke (this, UpdateCurrency, 1.5f);

			LeanTween.delayedCall(this.gameObject, 2.0f, ()=>
			{
				SoundManager.PlaySFX("popup_close");

			  	upgradeShortcut();
				MenuManager.PopMenu(this.gameObject, 0.25f, false);
			});
		}
	}

	private Transform GetLeafSourceLocator()
	{
		// A case whose locator is not set keeps the default, as does a level type with no case
		// ("order"): the middle locator, which the leaves fly through anyway.
		Transform locator = LeafMidLocator;
		switch (_levelType)
		{
		case "path":
			if (LeafSourceLocatorPath != null)
			{
				locator = LeafSourceLocatorPath;
			}
			break;
		case "race":
			if (LeafSourceLocatorRace != null)
			{
				locator = LeafSourceLocatorRace;
			}
			break;
		case "gold":
			if (LeafSourceLocatorPenguin != null)
			{
				locator = LeafSourceLocatorPenguin;
			}
			break;
		case "pop":
			if (LeafSourceLocatorParakeet != null)
			{
				locator = LeafSourceLocatorParakeet;
			}
			break;
		case "waffle":
			if (LeafSourceLocatorPanda != null)
			{
				locator = LeafSourceLocatorPanda;
			}
			break;
		case "hippo":
			if (LeafSourceLocatorFrog != null)
			{
				locator = LeafSourceLocatorFrog;
			}
			break;
		default:
			Log.Warning(this, "Invalid level type " + _levelType);
			break;
		}
		return locator;
	}

	/// <summary>
	/// Plain exit: plays the close animation and pops after 0.5 s, queuing the safari chain first
	/// when one was requested.
	/// </summary>
	public void AnimateOffScreenToBottom()
	{
		SoundManager.PlaySFX("popup_close");

		if (CanvasAnimator != null)
		{
			CanvasAnimator.Play(_animClose);
		}

		LeanTween.delayedCall(this.gameObject, 0.5f, ()=>
		{
			upgradeShortcut();
			MenuManager.PopMenu(this.gameObject, 0.0f, false);
		});
	}

	/// <summary>
	/// Finishes any running star sequence instantly, then picks the exit. Levels listed in
	/// LevelsThatGoToSafari (when that option is on) and the animal booster tutorial level route
	/// through SafariPressed. For those the guard is cleared again and _canClickSafari forced true,
	/// so SafariPressed's own checks pass. Other levels close; only the final branch logs the
	/// analytics click.
	/// </summary>
	public void ContinuePressed()
	{
		if (!_otherButtonPressed)
		{
			InstantIncrementStars();

			// During a tutorial the guard stays clear, so the button can be pressed again.
			if (!_playingTutorial)
			{
				_otherButtonPressed = true;
			}

			if (GameConfig.instance.NextButtonCanGoToSafari)
			{
				int playedLevel = _gameInfo.level;
				bool goingToSafari = false;
				if (GameConfig.instance.LevelsThatGoToSafari != null)
				{
					// Linear scan over the configured levels; a null list sends no level to the
					// safari.
					for (int i = 0; i < GameConfig.instance.LevelsThatGoToSafari.Length; i++)
					{
						if (playedLevel == GameConfig.instance.LevelsThatGoToSafari[i])
						{
							goingToSafari = true;
							break;
						}
					}
				}

				if (goingToSafari)
				{
					_otherButtonPressed = false;
					_canClickSafari = true;
					SafariPressed();
				}
				else
				{
					OnClose();
				}
			}
			else if (isAnimalBoosterFtueLevel() && !GameConfig.instance.Board.PlayFromParkOnly)
			{
				_otherButtonPressed = false;
				_canClickSafari = true;
				SafariPressed();
			}
			else
			{
				ServiceManager.Analytics.AppPopupClicked("PostgameMenu", ClickType.next);
				OnClose();
			}
		}
	}

	/// <summary>
	/// Blocked during a tutorial or once an exit has started; resets the level through
	/// ReplayMenuController and then leaves by OnClose.
	/// </summary>
	public void OnReplayButtonPressed()
	{
		if (!_playingTutorial && !_otherButtonPressed)
		{
			_otherButtonPressed = true;

			ReplayMenuController.ResetLevel();

			OnClose();
		}
	}

	/// <summary>
	/// Stars are the number of the first three score tiers the score reaches, e.g. score 5000 with
	/// tiers 1000, 4000, 8000 gives 2. It publishes at once when connected; otherwise it logs in
	/// first and publishes only on an Ok result that is not a first-time redemption. The guard is
	/// then cleared so that ContinuePressed, which checks it, runs the normal exit.
	/// </summary>
	public void OnShareButtonPressed()
	{
		if (!_playingTutorial && !_otherButtonPressed)
		{
			_otherButtonPressed = true;

			if (_gameInfo.scoreTiers != null)
			{
				int stars = 0;

				int length = Mathf.Min(_gameInfo.scoreTiers.Length, 3);

				for (int i = 0; i < length; i++)
				{
					if (_gameInfo.score >= _gameInfo.scoreTiers[i])
					{
						stars += 1;
					}
				}
				
				if (ServiceManager.SocialService.IsSocialConnected)
				{
					ServiceManager.SocialService.PublishCompleteLevel(stars, _gameInfo.level, null);
				}
				else
				{
					// The lambda captures stars and reads _gameInfo.level when the login callback
					// runs.
					Action<LoginResult> callback = (result) => 
					{
						if (result.Status == ResponseCode.Ok && result.WasFirstTimeRedemption == false)
						{	
							ServiceManager.SocialService.PublishCompleteLevel(stars, _gameInfo.level, null);
						}
					};
					
					ServiceManager.SocialService.Login(SocialReferenceType.Share, callback);
				}
			}

			_otherButtonPressed = false;

			ContinuePressed();
		}
	}

	/// <summary>
	/// Acts only while _playingTutorial is set. Past LevelToShowSafariTutorial, with GameIntro-12
	/// done, it plays GameIntro-17 if that is not yet done. Otherwise it plays GameIntro-12 if that
	/// is not done. Each tutorial played is marked complete at once; when neither plays,
	/// _playingTutorial is cleared.
	/// </summary>
	private void PlaySafariTutorial()
	{
		TutorialManager.instance.MyForegroundManipulator = this.GetComponentInChildren<ForegroundManipulator>();
		
		int playedLevel = _gameInfo.level;
		if (_playingTutorial)
		{
			if (playedLevel > GameConfig.instance.LevelToShowSafariTutorial && PlayerState.IsTutorialCompleted("GameIntro-12"))
			{
				if (!PlayerState.IsTutorialCompleted("GameIntro-17"))
				{
					TutorialManager.instance.PlayTutorial("GameIntro-17", false, false);
					PlayerState.TutorialCompleted("GameIntro-17", true);
				}
				else
				{
					_playingTutorial = false;
				}
			}
			else if (!PlayerState.IsTutorialCompleted("GameIntro-12"))
			{
				TutorialManager.instance.PlayTutorial("GameIntro-12", false, false);
				PlayerState.TutorialCompleted("GameIntro-12", true);
			}
			else
			{
				_playingTutorial = false;
			}
		}
	}

	/// <summary>
	/// Needs _canClickSafari (set by CheckForUnlock for a new park, or forced by ContinuePressed)
	/// and a clear guard. It ends a running safari tutorial step, then flags PostGameInfo so that
	/// upgradeShortcut queues the park upgrade chain when the menu leaves.
	/// </summary>
	public void SafariPressed()
	{
		if (_canClickSafari && !_otherButtonPressed)
		{
			_otherButtonPressed = true;

			if (_playingTutorial)
			{
				_playingTutorial = false;

				if (TutorialManager.IsPlayingTutorial())
				{
					TutorialManager.instance.ContinueSafariTutorial(0.0f, true);
				}
			}

			GameManager.PostGameInfo.wentToSafari = true;

			OnClose();
		}
	}

	/// <summary>
	/// Acts only when the safari was chosen. It clears the action state machine and chains the
	/// steps from leaving board mode and upgrading the park with affordStage and its exchange
	/// through to the map and park checks, then pushes the chain. affordStage is passed as is,
	/// including when CheckForUnlock set it to null.
	/// </summary>
	private void upgradeShortcut()
	{
		if (GameManager.PostGameInfo.wentToSafari)
		{
			GameManager.ActionFSM.PopAll();

			InventoryExchange exchange = SafariManager.GetExchangeForStage(affordStage);

			GameManager.ActionFSM.Chain(new ActionExitBoardMode());
			GameManager.ActionFSM.Chain(new ActionUpgradePark(affordStage, exchange, false));
			GameManager.ActionFSM.Chain(new ActionQueueSafariDialogs(true));
			GameManager.ActionFSM.Chain(new ActionWaitPlayerAnimal());
			GameManager.ActionFSM.Chain(new ActionLevelStars());
			GameManager.ActionFSM.Chain(new ActionAutoPopupTaskMenu());
			GameManager.ActionFSM.Chain(new ActionWinStreakProgressCheck());
			GameManager.ActionFSM.Chain(new ActionWaitMapAnimalJump(true));
			GameManager.ActionFSM.Chain(new ActionUpdatePlayer());
			GameManager.ActionFSM.Chain(new ActionNotify());
			
			ServiceManager.SocialEventsManager.ChainEventDialogs();
			GameManager.ActionFSM.Chain(new ActionSafariTutorialCheck());
			GameManager.ActionFSM.Chain(new ActionNoteOptinCheckMenu());
			GameManager.ActionFSM.Chain(new ActionMapSale());
			GameManager.ActionFSM.Chain(new ActionPiggyBankNotify());
			GameManager.ActionFSM.Chain(new ActionMapReady());
			GameManager.ActionFSM.Chain(new ActionPreGame());
			GameManager.ActionFSM.Chain(new ActionParkCheckCompleteStatus());
			GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
			GameManager.ActionFSM.Chain(new ActionParkNotifyCheck());

			GameManager.ActionFSM.PushChain(true);
		}
	}


	/// <summary>
	/// Registered with DeviceManager in Init; it only forwards to the base class.
	/// </summary>
	protected override void SetOrientation(bool portrait)
	{
		base.SetOrientation(portrait);
	}

	

	/// <summary>
	/// Writes the leaf reward for each star tier into the matching slot, up to the shorter of the
	/// slot array and SoftRewardForStars, e.g. 3 slots and rewards 10, 20, 30 give labels 10, 20,
	/// 30.
	/// </summary>
	private void UpdateRewardLabels()
	{
		if (PortraitRewards != null)
		{
			for (int i = 0; i < PortraitRewards.Length; i++)
			{
				if (PortraitRewards[i].Label != null && i < GameConfig.instance.SoftRewardForStars.Length)
				{
					PortraitRewards[i].Label.text = GameConfig.instance.SoftRewardForStars[i].ToString();
				}
			}
		}

		if (LandscapeRewards != null)
		{
			for (int i = 0; i < LandscapeRewards.Length; i++)
			{
				if (LandscapeRewards[i].Label != null && i < GameConfig.instance.SoftRewardForStars.Length)
				{
					LandscapeRewards[i].Label.text = GameConfig.instance.SoftRewardForStars[i].ToString();
				}
			}
		}
	}

	/// <summary>
	/// Settles the final state, in priority order. A new park shows only the new-park button after
	/// 1 s. A random card chest spawns the chest model and shows the open-chest buttons. Otherwise
	/// the star chest appears when it is enabled and the player has reached its minimum level, the
	/// streak area is hidden, and next and boast appear.
	/// </summary>
	private void CheckForUnlock()
	{
		_playingTutorial = false;

		if (_newParkUnlocked)
		{
			_canClickSafari = true;

			LeanTween.delayedCall(this.gameObject, 1.0f, ()=>
			{
				if (PortraitNewParkButton != null)
				{
					PortraitNewParkButton.SetActive(true);
				}
				
				if (LandscapeNewParkButton != null)
				{
					LandscapeNewParkButton.SetActive(true);
				}

				SoundManager.PlaySFX("post_game_screen_buttons_appear");
			});
		}
		else if (_randomChestReward != ChestType.None)
		{
			string chestPrefabName = ChestConfig.GetPrefabForType(_randomChestReward);

			// The chest prefab loads asynchronously. The callback checks this != null in case the
			// menu was destroyed meanwhile, then puts the chest on the Board layer under the
			// portrait holder at 2.4 times scale.
			AssetLoader.Spawn<AssetLoader>(this.gameObject, chestPrefabName, (GameObject chestObj) =>
			{
				if (chestObj != null && this != null)
				{
					Util.SetLayerAll(chestObj, LayerMask.NameToLayer("Board"));
					chestObj.transform.SetParent(PortraitCardChestParent.transform);
					Util.ResetTransformLocal(chestObj);
					chestObj.transform.localScale = Vector3.one * 2.4f;
					
					if (PortraitCardChest != null)
					{
						PortraitCardChest.SetActive(true);
					}
				}
			});

			// The open-chest buttons appear at once, before the chest model has loaded.
			if (PortraitOpenChestButton != null)
			{
				PortraitOpenChestButton.SetActive(true);
			}

			if (LandscapeOpenChestButton != null)
			{
				LandscapeOpenChestButton.SetActive(true);
			}

			SoundManager.PlaySFX("post_game_screen_buttons_appear");

		}
		else
		{
			affordStage = null;

			// The same enable and minimum-level test gates IncrementStarChest and the instant
			// meter fill, so a player below the minimum sees no chest at all.
			if ( GameConfig.instance.Mode.StarChestEnabled && PlayerState.MaxLevelCompleted >= GameConfig.instance.StarChest.MinimumLevelRequired)
			{
				if (StarChestPanel != null) 
				{
					StarChestPanel.SetActive(true);
				}
				
				LoadStarChestInfo();

				if (PortraitSafariPanel != null) 
				{
					PortraitSafariPanel.gameObject.SetActive(true);
					// cri audio cue: new_task_notification
					SoundManager.PlaySFX("new_task_notification", 0.2f);

					// Animate
					LeanTween.value (PortraitSafariPanel.gameObject, 100, 15, 0.5f).setDelay (0.2f).setEase (LeanTweenType.easeOutBack).setOnUpdate (PortraitSafariCallback);
				}
			}

			// The streak area is hidden on this path.
			if (StreakParent != null) {
				StreakParent.gameObject.SetActive(false);				
			}
			
			if (PortraitBoastButton != null)
			{
				PortraitBoastButton.gameObject.SetActive(true);
			}
			
			if (PortraitNextButton != null)
			{
				PortraitNextButton.SetActive(true);
			}
			
			if (LandscapeNextButton != null)
			{
				LandscapeNextButton.SetActive(true);
			}

			SoundManager.PlaySFX("post_game_screen_buttons_appear", 0.75f);
		}
	}

	/// <summary>
	/// Runs in two halves. The asynchronous spawn sets _starChest and its animator and, once
	/// loaded, starts IncrementStarChest after the star pop-in. The bar is set up at once from the
	/// star count before this level, which is the current currency minus this level's new stars,
	/// e.g. currency 12, new 2, required 20 gives 10/20 and a half-filled bar.
	/// </summary>
	private void LoadStarChestInfo()
	{
		AssetLoader.Spawn<AssetLoader>(this.gameObject, "PfChestStar.prefab", (GameObject chestObj) =>
		{
			if (chestObj != null && this != null && StarChestLocator != null)
			{
				_starChest = chestObj;
				_starChestAnimator = _starChest.GetComponentInChildren<Animator>();
				Util.SetLayerAll(_starChest, LayerMask.NameToLayer("UI"));
				_starChest.transform.SetParent(StarChestLocator);
				Util.ResetTransformLocal(_starChest);

				if (_starChestAnimator != null) 
				{
					int starsRequired = GameConfig.instance.StarChest.StarsRequired;
					int currentStars = PlayerState.GetStarCurrency ();
					int previousStars = PlayerState.GetNewStarsForLevel ();
					
					// The chest already held enough stars before this level, so it starts in the
					// ready state with the idle effect attached.
					if (currentStars - previousStars >= starsRequired) {
						_starChestAnimator.Play (ANIM_NAME_STAR_CHEST_READY);
						_starChestIdleEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.StarChestIdleEffect, _starChest.transform.position, default(Quaternion), -1f);
						if (_starChestIdleEffect != null) {
							_starChestIdleEffect.transform.SetParent(_starChest.transform);
							Util.ResetTransformLocal(_starChestIdleEffect.gameObject);
						}
					}

					// delay until after all the stars are popped out
					float delay = initialDelay + ((_starCount) * starDelay) + scaleDuration;
					IncrementStarChest(delay);
				}
			}
		});

		// Skipped when StarsRequired is 0 or less; the division below only runs inside this check.
		if (StarChestBar != null && StarChestDescLabel != null && StarChestProgressLabel != null && StarChestOpenPanel != null && StarChestProgPanel && GameConfig.instance.StarChest.StarsRequired > 0) 
		{
			int starsRequired = GameConfig.instance.StarChest.StarsRequired;
			int currentStars = PlayerState.GetStarCurrency ();
			int previousStars = PlayerState.GetNewStarsForLevel ();
			int starsBeforeLevel = currentStars - previousStars;

			float fillPercent = (float)starsBeforeLevel / (float)starsRequired;

			if (starsBeforeLevel < starsRequired)
			{
				StarChestOpenPanel.SetActive(false);
				StarChestProgPanel.SetActive(true);
				StarChestDescLabel.text = Localizer.Key("star_chest_desc", starsRequired.ToString());
				StarChestProgressLabel.text = starsBeforeLevel + "/" + starsRequired;
				StarChestBar.fillAmount = fillPercent;
			}
			else
			{
				StarChestOpenPanel.SetActive(true);
				StarChestProgPanel.SetActive(false);
			}
		}
	}

	// delay is to wait until after background animals are done animating in
	private void FillStarChestMeter(float delay)
	{
		if (StarChestPanel != null)
		{
			LeanTween.delayedCall(StarChestPanel, delay, () =>
			{
				int needed = GameConfig.instance.StarChest.StarsRequired;
				int currentStars = PlayerState.GetStarCurrency();
				int prevStars = PlayerState.GetNewStarsForLevel();
				int starsBeforeLevel = currentStars - prevStars;

				float fromPercent = (float)starsBeforeLevel / (float)needed;

				_barEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.StarChestMenuBarEffect, GetStarChestBarTipPosition(), default(Quaternion), -1f);
				if (_barEffect != null)
				{
					_barEffect.transform.localScale = Vector3.one * 0.9f;
				}

				float duration = 0.5f;

				if (prevStars > 0)
				{
					if (StarChestProgressLabel != null && StarChestBar != null)
					{
						LeanTween.value(StarChestProgressLabel.gameObject, (float)starsBeforeLevel, Mathf.Min((float)currentStars, (float)needed), duration).setEase(LeanTweenType.easeOutQuad).setOnUpdate(StarChestLabelCallback);
						LeanTween.value(StarChestBar.gameObject, fromPercent, (float)currentStars / (float)needed, duration).setEase(LeanTweenType.easeOutQuad).setOnUpdate(StarChestBarCallback).setOnComplete(()=>
						{
							if (_barEffect != null)
							{
								Destroy(_barEffect.gameObject);
								_barEffect = null;
							}

							SoundManager.PlaySFX("chest_close", 0.7f);

							EffectController effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.TaskMenuBarExplosionEffect, GetStarChestBarTipPosition(), default(Quaternion), -1f);
							if (effect != null)
							{
								effect.transform.localScale = Vector3.one * 0.75f;
							}

							if (currentStars >= needed && StarChestOpenPanel != null && StarChestProgPanel != null && !_otherButtonPressed)
							{
								StarChestOpenPanel.SetActive(true);
								StarChestProgPanel.SetActive(false);
							}
							else if (StarChestProgressLabel != null)
							{
								LeanTween.scale(StarChestProgressLabel.gameObject, Vector3.one * 1.2f, 0.2f).setLoopPingPong().setRepeat(2);
							}
						});
					}
				}
			});
		}
	}

	/// <summary>
	/// Opens only once, only before an exit has started and only when the currency meets the
	/// requirement. The rewards are generated at once from PlayerState. The chest flies to the open
	/// locator, and after the same move time ChestOpenMenu is pushed with those rewards.
	/// OnStarChestMenuClosed, registered in Init, brings the chest back afterwards.
	/// </summary>
	public void OpenStarChest()
	{
		if (!_starChestOpened && !_otherButtonPressed && PlayerState.GetStarCurrency () >= GameConfig.instance.StarChest.StarsRequired)
		{
			_starChestOpened = true;
			if (StarChestOpenButton != null)
			{
				StarChestOpenButton.SetActive(false);
			}

			List<RedeemableItem> rewards = PlayerState.GenerateStarChestRewards(GameConfig.instance.StarChest.StarsRequired);

			FlyStarChest();
			SoundManager.PlaySFX("tap_chest");


			LeanTween.delayedCall(this.gameObject, _starChestMoveTime, () =>
			{
				GameObject obj = MenuManager.PushMenu("ChestOpenMenu", true);
				if (obj != null)
				{
					RewardChestOpenController rco = obj.GetComponent<RewardChestOpenController>();
					if (rco != null)
					{
						rco.Init(ChestType.ChestStar, rewards, false);
					}
				}
			});
		}
	}

	/// <summary>
	/// Removes the idle sparkle and reparents the chest to the open locator, keeping its world
	/// position. Moving to local zero then animates it from where it was while it scales to 60; it
	/// is hidden on arrival.
	/// </summary>
	private void FlyStarChest()
	{
		if (_starChest != null)
		{
			if (_starChestIdleEffect != null)
			{
				Destroy(_starChestIdleEffect.gameObject);
				_starChestIdleEffect = null;
			}

			_starChest.transform.SetParent(StarChestOpenLocator);
			LeanTween.scale(_starChest, Vector3.one * 60f, _starChestMoveTime).setEase(LeanTweenType.easeInOutQuad);
			LeanTween.rotateLocal(_starChest, Vector3.zero, _starChestMoveTime);

			LeanTween.moveLocal(_starChest, Vector3.zero, _starChestMoveTime).setEase(LeanTweenType.easeInOutQuad).setOnComplete(()=>
			{
				if (_starChest != null)
				{
					_starChest.SetActive(false);
				}
			});
		}
	}

	/// <summary>
	/// Shows the progress panel again and recomputes the bar from the current currency. After 0.1 s
	/// it flies the chest back to its resting locator at scale 1 and, when the chest lands, calls
	/// ContinuePressed to leave the screen.
	/// </summary>
	public void OnStarChestMenuClosed(object param)
	{
		if (StarChestProgPanel != null)
		{
			StarChestProgPanel.SetActive(true);
		}

		ResetStarChestProgress();
	
		float moveDelay = 0.1f;

		LeanTween.delayedCall(this.gameObject, moveDelay, () =>
		{
			if (_starChest != null)
			{
				_starChest.SetActive(true);
				_starChest.transform.SetParent(StarChestLocator);
				LeanTween.scale(_starChest, Vector3.one, _starChestReturnTime).setEase(LeanTweenType.easeInOutQuad);
				LeanTween.rotateLocal(_starChest, Vector3.zero, _starChestReturnTime);

				LeanTween.moveLocal(_starChest, Vector3.zero, _starChestReturnTime).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() =>
				{
					ContinuePressed();
				});
			}
		});
	}

	/// <summary>
	/// Shows the tweened value rounded over the requirement, e.g. 13.6 becomes "14/20".
	/// </summary>
	private void StarChestLabelCallback(float value)
	{
		if (StarChestProgressLabel != null)
		{
			StarChestProgressLabel.text = Mathf.RoundToInt(value) + "/" + GameConfig.instance.StarChest.StarsRequired;
		}
	}
	
	/// <summary>
	/// Keeps the bar effect on the fill tip as the bar grows.
	/// </summary>
	private void StarChestBarCallback(float value)
	{
		if (StarChestBar != null)
		{
			StarChestBar.fillAmount = value;
		}
		
		if (_barEffect != null)
		{
			_barEffect.transform.position = GetStarChestBarTipPosition();
		}
	}
	
	/// <summary>
	/// GetWorldCorners returns bottom-left, top-left, top-right, bottom-right. So x runs from the
	/// left edge by fillAmount of the width and y is the vertical middle, e.g. left 0, right 200,
	/// fill 0.25 gives x 50. Returns the zero vector when the bar is unset.
	/// </summary>
	private Vector3 GetStarChestBarTipPosition()
	{
		Vector3 position = new Vector3();
		if (StarChestBar != null)
		{
			Vector3[] barCorners = new Vector3[4];
			
			StarChestBar.rectTransform.GetWorldCorners(barCorners);
			
			float x = barCorners[1].x + (barCorners[2].x - barCorners[1].x) * StarChestBar.fillAmount;
			float y = barCorners[0].y + (barCorners[1].y - barCorners[0].y) * 0.5f;
			
			position = new Vector3(x, y, barCorners[1].z);
		}
		return position;
	}

	/// <summary>
	/// The fill is only written when the requirement is positive, but the label is always written,
	/// e.g. 3 stars against 20 shows "3/20".
	/// </summary>
	private void ResetStarChestProgress()
	{
		int starRequirement = GameConfig.instance.StarChest.StarsRequired;
		int curStarCount = PlayerState.GetStarCurrency ();
		float fillPercent = (float)curStarCount / (float)starRequirement;
		
		if (StarChestBar != null && starRequirement > 0)
		{
			StarChestBar.fillAmount = fillPercent;
		}
		
		if (StarChestProgressLabel != null)
		{
			StarChestProgressLabel.text = Mathf.RoundToInt (curStarCount) + "/" + starRequirement;
		}
	}

	/// <summary>
	/// Sets up the win streak clouds. On a first-time completion it shows the old streak (one less)
	/// first, plays the next-tier cloud when it adds rewards within the cap, and after a timed wait
	/// switches to the new streak with an effect, the animal jump and the new label. On a replay it
	/// shows the current streak directly. A streak of 0 hides the area.
	/// </summary>
	private void LoadWinStreak()
	{
		bool firstTimeLevelCompleted = _gameInfo.firstTimeLevelCompleted;
		AnimalWinStreak winStreak = WinStreakUtils.GetActiveWinStreak();
		int streak = PlayerState.GetWinStreak();

		if (winStreak != null && StreakCloud != null && winStreak.Tiers != null && StreakLabel != null && NewStreakCloud != null)
		{
			StreakCloud.gameObject.transform.localScale = Vector3.zero;
			NewStreakCloud.gameObject.transform.localScale = Vector3.zero;

			if (StreakParent != null)
			{
				StreakParent.SetActive(true);
			}

			int prevRewardCount = 0;
			int tierCount = winStreak.Tiers.Length;

			int maxWins = 0;
			if (tierCount > 0)
			{
				// The last tier's WinsToUnlock is the cap. A streak above it keeps the top cloud
				// instead of switching, e.g. tiers up to 5 with streak 6.
				maxWins = winStreak.Tiers[tierCount - 1].WinsToUnlock;
			}

			bool isExceedMaxStreak = streak > maxWins;
			string streakText;

			NewStreakCloud.gameObject.SetActive(true);
			Util.SetLayerAll(NewStreakCloud.gameObject, LayerMask.NameToLayer("UI"));
			// The new streak cloud draws in the FTUE order and the current cloud above it; both
			// face the UI camera.
			Util.SetRenderOrderAll(NewStreakCloud.gameObject, "FTUE");
			CameraBillboard newCameraBillboard = NewStreakCloud.GetComponentInChildren<CameraBillboard>();
			if (newCameraBillboard != null)
			{
				newCameraBillboard.SetCamera(CameraManager.GetUICamera());
			}

			StreakCloud.gameObject.SetActive(true);
			Util.SetLayerAll(StreakCloud.gameObject, LayerMask.NameToLayer("UI"));
			Util.SetRenderOrderAll(StreakCloud.gameObject, "AboveFTUE");
                
			CameraBillboard cameraBillboard = StreakCloud.GetComponentInChildren<CameraBillboard>();
			if (cameraBillboard != null)
			{
				cameraBillboard.SetCamera(CameraManager.GetUICamera());
			}

			if (firstTimeLevelCompleted)
			{
				if (streak > 1)
				{
					int winStreakCount = streak - 1; // Since we just won a level, subtract one to display the previous win streak
					CountablePregameItem[] previousRewards = winStreak.GetRewardsForStreak(winStreakCount);
					
					if (WinStreakUtils.IsRecordingWinStreak && previousRewards != null && previousRewards.Length > 0)
					{
						prevRewardCount = previousRewards.Length;
						StreakCloud.Init(previousRewards, null);
					}

					// The singular key is used for 1 and the plural key above 1.
					streakText = Localizer.Key("win_streak_win", winStreakCount.ToString());

					if (winStreakCount > 1)
					{
						streakText = Localizer.Key("win_streak_wins", winStreakCount.ToString());
					}
					
					StreakLabel.text = streakText;
				}

				if (streak > 0)
				{
					CountablePregameItem[] newAnimals = winStreak.GetRewardsForStreak(streak);
			
					// if exceeding the maximum streak for the current active animal and a new streak cloud
					// is available, then record the new streak cloud to show in place of the maximum streak cloud
					if (!isExceedMaxStreak && WinStreakUtils.IsRecordingWinStreak && newAnimals != null && newAnimals.Length > 0 && prevRewardCount < newAnimals.Length)
					{
						NewStreakCloud.Init(newAnimals, null);
						
						if (CanvasAnimator != null)
						{
							CanvasAnimator.Play(_animStreak);
						}
					}

					if (streak > 1)
					{
						LeanTween.scale(StreakCloud.gameObject, Vector3.one * 25, 0.5f).setEase(LeanTweenType.easeOutBack).setDelay(1);
					}

					// The switch fires at 2.3 s, or at 1.8 s when the streak is past the cap or
					// the new streak brings no new rewards.
					const float preOffset = 0.5f;
					float offset = 0.0f;

					// if reach final animal, show in delayed call but with offset because the AnimalController loads asynchronously
					if (isExceedMaxStreak || (newAnimals != null && prevRewardCount >= newAnimals.Length))
					{
						offset = preOffset;
					}

					// Count down until the animal appears, then update
					LeanTween.delayedCall(StreakCloud.gameObject, 2.3f - offset, () =>
					{
						if (StreakCloud != null && winStreak != null && StreakLabel != null)
						{
							// if not exceeding the maximum streak for the current active animal then update to the
							// next streak cloud like normal
							if (streak <= maxWins)
							{
								CountablePregameItem[] streakRewards = winStreak.GetRewardsForStreak(streak);

								if (WinStreakUtils.IsRecordingWinStreak && streakRewards.Length > 0)
								{
									StreakCloud.Init(streakRewards, null, true);
								}
							}

							// spawn a streak level fx on top of the streak bubble
							ParticleManager.instance.CreateEffect(ParticleManager.instance.WinStreakTierIconActivateEffect, StreakCloud.transform.position);

							if (_streakAnimal != null)
							{
								_streakAnimal.JumpToView();
								
								// The animal moves from its offset spawn point to the locator
								// origin over 0.5 s, lands, then interacts after the booster
								// follow-through duration; each step checks that it still exists.
								LeanTween.moveLocal(_streakAnimal.gameObject, Vector3.zero, 0.5f).setOnComplete(() => 
								{
									if (_streakAnimal != null)
									{
										_streakAnimal.JumpLanding();
									}
									
									LeanTween.delayedCall(_streakAnimal.gameObject, GameConfig.instance.Board.BoosterSequencFollowThroughDuration, () =>
									{
										if (_streakAnimal != null)
										{
											_streakAnimal.ForceInteract(true);
										}
									});
								});
							}

							string txt = Localizer.Key("win_streak_win", streak.ToString());
							
							if (streak > 1)
							{
								txt = Localizer.Key("win_streak_wins", streak.ToString());
							}
							
							if (streak <= 1)
							{
								// this is the first win, just update the text since there are no images
								StreakLabel.text = txt;
								LeanTween.scale(StreakCloud.gameObject, Vector3.one * 25, 0.2f).setEase(LeanTweenType.easeOutBack);
							}
							else
							{
								LeanTween.scale(StreakCloud.gameObject, Vector3.one * 7, 0.5f).setEase(LeanTweenType.punch);
								// The text changes 0.1 s into the 0.5 s punch tween.
								LeanTween.delayedCall(StreakLabel.gameObject, 0.1f, () =>
								{
									if (StreakLabel.text != null)
									{
										StreakLabel.text = txt;
									}
								});
							}
						}
					});
				}
				else
				{
					if (StreakParent != null)
					{
						StreakParent.SetActive(false);	
					}
				}
			}
			else
			{
				// On a replay the current streak is shown straight away, and the cloud scales in
				// after 0.7 s.
				if (streak > 0)
				{
					CountablePregameItem[] streakReward = winStreak.GetRewardsForStreak(streak);

					if (WinStreakUtils.IsRecordingWinStreak && streakReward.Length > 0)
					{
						StreakCloud.Init(streakReward, null);
					}
					
					streakText = Localizer.Key("win_streak_win",  streak.ToString());
					
					if (streak > 1)
					{
						streakText = Localizer.Key("win_streak_wins", streak.ToString());
					}
					
					StreakLabel.text = streakText;
					
					StreakCloud.gameObject.transform.localScale = Vector3.zero;
					LeanTween.scale(StreakCloud.gameObject, Vector3.one * 25, 0.5f).setEase(LeanTweenType.easeOutBack).setDelay(0.7f);
				}
				else
				{
					if (StreakParent != null)
					{
						StreakParent.SetActive(false);	
					}
				}
			}

			// Show safari animal if there's a streak (since you just won, there's a streak)
			if (PortraitSafariPanel != null && streak > 0)
			{
				// Animate
				LeanTween.value(PortraitSafariPanel.gameObject, 100, 15, 0.5f).setDelay(0.5f).setEase(LeanTweenType.easeOutBack).setOnUpdate(PortraitSafariCallback);
			}
		}
	}

	/// <summary>
	/// Spawns the favourite creature asynchronously. StreakAnimalLoaded sets _streakAnimal, which
	/// LoadWinStreak's delayed jump uses if it has loaded by then.
	/// </summary>
	private void LoadStreakAnimal()
	{
		AnimalData data = AnimalConfig.instance.GetAnimal(PlayerState.GetFavoriteCreature());
		
		if (data != null && !string.IsNullOrEmpty(data.PrefabName))
		{	
			AssetLoader.Spawn<WorldAnimalLoader>(this.gameObject, data.PrefabName, StreakAnimalLoaded);	
		}
	}

	/// <summary>
	/// Parents the animal under the locator at offset (5, 1, 0) on the UI layer; the move to the
	/// origin in LoadWinStreak starts from there.
	/// </summary>
	private void StreakAnimalLoaded(GameObject animal)
	{
		if (animal != null && StreakAnimalLocator != null)
		{
			animal.transform.SetParent(StreakAnimalLocator);
			Util.ResetTransformLocal(animal);
			animal.transform.localPosition = new Vector3(5.0f, 1.0f, 0.0f);
			Util.SetLayerAll(animal, LayerMask.NameToLayer("UI"));
			
			_streakAnimal = animal.GetComponent<AnimalController>();
			if (_streakAnimal != null)
			{
				_streakAnimal.SetOrthographicMaterials();
				_streakAnimal.SetIdleRandomized(true);
			}
		}
	}

	/// <summary>
	/// True only when the animal booster test is on, this level equals AnimalBoosterMinLevel and
	/// the booster tutorial step is 0 or below.
	/// </summary>
	private bool isAnimalBoosterFtueLevel()
	{
		bool result = false;
		if (GameConfig.instance.AbTests.AnimalBoosters
			&& _gameInfo.level == GameConfig.instance.AnimalBoosterMinLevel
			&& PlayerState.GetAnimalBoosterTutorialStep() <= 0)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Update target of the slide tweens in CheckForUnlock and LoadWinStreak.
	/// </summary>
	private void PortraitSafariCallback(float value)
	{
		if (PortraitSafariPanel != null)
		{
			// Updates the Safari panel Y to the current value
			PortraitSafariPanel.anchoredPosition = new Vector2 (PortraitSafariPanel.anchoredPosition.x, value);
		}
	}

	private void LandscapeSafariCallback(float value)
	{
		if (LandscapeSafariPanel != null)
		{
			LandscapeSafariPanel.anchoredPosition = new Vector2 (LandscapeSafariPanel.anchoredPosition.x, value);
		}
	}
	
	/// <summary>
	/// Animates the visible orientation's score from 0 after 0.5 s and sets the other label
	/// directly; the portrait animation also starts the world music when it ends. Does nothing
	/// unless both base panels are set.
	/// </summary>
	public void IncrementScore()
	{
		if (PortraitPanel != null && LandscapePanel != null)
		{
			if (PortraitPanel.activeInHierarchy)
			{
				if (PortraitScoreLabel != null)
				{
					LeanTween.value(PortraitScoreLabel.gameObject, 0.0f, _gameInfo.score, ScoreAnimationTime).setEase(LeanTweenType.easeInOutQuad).setDelay(0.5f)
						.setOnUpdate(PortraitScoreCallback)
							.setOnComplete(()=> { SoundManager.PlayWorldMusic(); });
				}
				
				if (LandscapeScoreLabel != null)
				{
					LandscapeScoreLabel.text = _gameInfo.score.ToString();
				}
			}
			else
			{
				if (LandscapeScoreLabel != null)
				{
					LeanTween.value(LandscapeScoreLabel.gameObject, 0.0f, _gameInfo.score, ScoreAnimationTime).setEase(LeanTweenType.easeInOutQuad).setDelay(0.5f)
						.setOnUpdate(LandscapeScoreCallback);
				}
				
				if (PortraitScoreLabel != null)
				{
					PortraitScoreLabel.text = _gameInfo.score.ToString();
				}
			}
		}
	}

	/// <summary>
	/// Shows one star per tier reached. Stars already earned appear at full size with their effect.
	/// New ones start at zero, and each gets an effect, a sound and an ease-out-back scale at
	/// initialDelay + 0.3 * index. The method returns the time until the last pop ends and clears
	/// _playingIncrementStars then. E.g. 1 previous and 2 new: stars 1 and 2 pop at 0.8 and 1.1 s,
	/// and the result is 0.5 + 0.3 + 0.3 * 2 = 1.4 s.
	/// </summary>
	public float IncrementStars() 
	{
		_playingIncrementStars = true;

		// number of seconds to delay each star for its "grown set" animation
		float shrinkDelay = 0.3f;

		float starDuration = this.initialDelay + this.scaleDuration;

		int previousStarCount = PlayerState.GetPreviousStarsForLevel();
		int newStarCount = PlayerState.GetNewStarsForLevel();
		int totalStarCount = previousStarCount + newStarCount;

		if (PortraitStars != null)
		{
			for (int i = 0; i < totalStarCount; i++)
			{
				// Stars beyond the array length are skipped, so only as many show as there are
				// star objects.
				if (i < PortraitStars.Length && PortraitStars[i] != null)
				{
					if (i+1 > previousStarCount)
					{
						_starCount++;

						if (PortraitStars[i] != null)
						{
							PortraitStars[i].transform.localScale = Vector3.zero;
							PortraitStars[i].SetActive(true);
							// A local copy, because the lambda would otherwise capture the shared
							// loop variable i.
							GameObject currentStar = PortraitStars[i];
							LeanTween.delayedCall(PortraitStars[i], initialDelay + shrinkDelay * i, ()=>
							{				
								EffectController effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.PostGameStarEffect, currentStar.transform.position, default(Quaternion), -1f);
								if (effect != null)
								{
									effect.transform.SetParent(currentStar.transform);
									effect.transform.localPosition = Vector3.zero;
								}
							});
						
							// PlayStarSound steps _starIndex on each call, so the sounds follow
							// the order in which the stars pop.
							Util.Invoke(this, PlayStarSound, initialDelay + shrinkDelay * i);
							LeanTween.scale (PortraitStars [i], Vector3.one, scaleDuration).setDelay (initialDelay + shrinkDelay * i).setEase (LeanTweenType.easeOutBack);
							starDuration += shrinkDelay;
						}
					} 
					else if (PortraitStars[i] != null)
					{
						PortraitStars[i].transform.localScale = Vector3.one;
						PortraitStars[i].SetActive(true);
						EffectController effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.PostGameStarEffect, PortraitStars[i].transform.position, default(Quaternion), -1f);
						if (effect != null)
						{
							effect.transform.SetParent(PortraitStars[i].transform);
							effect.transform.localPosition = Vector3.zero;
						}
					}
				}
			}
		}
		
		if (StarsParent != null)
		{
			LeanTween.delayedCall(StarsParent, starDuration, () => 
			{
				_playingIncrementStars = false;
			});
		}

		return starDuration;
	}

	/// <summary>
	/// Acts only when this level added stars and a sequence is still running. It cancels the tweens
	/// on the stars, the chest panel and the chest, sets every star object to full size with an
	/// effect, and 0.3 s later fills the chest meter at once if the chest was short before this
	/// level.
	/// </summary>
	private void InstantIncrementStars()
	{
		int newStarCount = PlayerState.GetNewStarsForLevel();

		if (newStarCount > 0)
		{
			if (_playingIncrementStars || _playingIncrementStarChest)
			{
				if (StarsParent != null)
				{
					LeanTween.cancel(StarsParent);
				}
				
				if (StarChestPanel != null)
				{
					LeanTween.cancel(StarChestPanel);
				}

				if (_starChestAnimator != null)
				{
					LeanTween.cancel(_starChestAnimator.gameObject);
				}

				if (PortraitStars != null)
				{
					foreach (GameObject item in PortraitStars)
					{
						if (item != null)
						{
							LeanTween.cancel(item);
						}
					}
				}

				_playingIncrementStars = false;
				_playingIncrementStarChest = false;
				
				if (PortraitStars != null)
				{
					foreach (var item in PortraitStars)
					{
						if (item != null)
						{
							item.transform.localScale = Vector3.one;

							
							EffectController effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.PostGameStarEffect, item.transform.position, default(Quaternion), -1f);
							if (effect != null)
							{
								effect.transform.SetParent(item.transform);
								effect.transform.localPosition = Vector3.zero;
							}
						}
					}
				}

	
				// Uses the same test as IncrementStarChest, so only a chest that was short before
				// this level is filled, with no extra wait.
				LeanTween.delayedCall(this.gameObject, 0.3f, () =>
				{
					int starsRequired = GameConfig.instance.StarChest.StarsRequired;
					int currentStars = PlayerState.GetStarCurrency ();

					if (GameConfig.instance.Mode.StarChestEnabled && PlayerState.MaxLevelCompleted >= GameConfig.instance.StarChest.MinimumLevelRequired && currentStars - newStarCount < starsRequired)
					{
						FillStarChestMeter(0.0f);
					}
				});
			}
		}
	}

	/// <summary>
	/// Runs the fly-in only when the chest was short before this level. chestFull records whether
	/// this level's stars reach the requirement, e.g. 18 before, 3 new, 20 required gives true. The
	/// meter fill starts after the last star is launched; otherwise the flag is cleared at once.
	/// </summary>
	private void IncrementStarChest(float delay)
	{
		_playingIncrementStarChest = true;

		int starsRequired = GameConfig.instance.StarChest.StarsRequired;
		int currentStars = PlayerState.GetStarCurrency ();
		int newStars = PlayerState.GetNewStarsForLevel ();

		if (GameConfig.instance.Mode.StarChestEnabled && PlayerState.MaxLevelCompleted >= GameConfig.instance.StarChest.MinimumLevelRequired && currentStars - newStars < starsRequired)
		{
			bool chestFull = false;
			if (currentStars >= starsRequired) {
				chestFull = true;
			}
			// fly from stars to chest and OPEN the chest
			float totalDuration = FlyStarsToStarChest(delay, chestFull);
			FillStarChestMeter(delay + totalDuration);
		}
		else
		{
			_playingIncrementStarChest = false;
		}
	}

	// returns total delay for stars to fly to chest
	private float FlyStarsToStarChest(float delay, bool chestFull)
	{
		float totalDuration = 0.0f;

		int prevStarCount = PlayerState.GetPreviousStarsForLevel();
		int newStars = PlayerState.GetNewStarsForLevel();
		int totalStars = prevStarCount + newStars;
		
		if (newStars > 0)
		{
			if (_starChestAnimator != null)
			{
				LeanTween.delayedCall(_starChestAnimator.gameObject, delay, () =>
				{
					if (_starChestAnimator != null)
					{
						_starChestAnimator.Play(ANIM_NAME_STAR_CHEST_QUICK_OPEN);
					}

					_playingIncrementStarChest = false;
				});
			}

			if (PortraitStars != null)
			{
				for (int i = 0; i < totalStars; i++)
				{
					if (i+1 > prevStarCount && PortraitStars[i] != null)
					{
						if (StarsParent != null)
						{
							// Copies for the delayed lambda, because the loop variable i is shared
							// by all callbacks.
							int index = i;
							GameObject star = PortraitStars[index];
							
							LeanTween.delayedCall(StarsParent, delay + 0.1f * index, () => 
							{
								if (star != null)
								{
									// The clone is made under the same parent, so it starts over
									// the real star, which stays in place.
									GameObject newStar = GameObject.Instantiate (star, star.transform.parent);
									if (newStar != null)
									{
										Image image = newStar.GetComponent<Image>();
										if (image != null)
										{
											image.color = new Color(image.color.r, image.color.g, image.color.b, 0.75f);
										}

										FlyStar(newStar, StarChestLocator.position, 0.75f);

										StarChestFlyingStars.Add(newStar);
									}
								}
							});	
							
							totalDuration += 0.1f;
						}
					}
				}
			}
			
			const float flyDelay = 1.0f;
			float chestCloseLength = 0.0f;

			if (_starChestAnimator != null)
			{
				// Clip length found by name; it stays 0 if the clip is not found.
				AnimationClip chestClose = Util.GetAnimationClipFromAnimator(_starChestAnimator, ANIM_NAME_STAR_CHEST_CLOSE);
				if (chestClose != null)
				{
					chestCloseLength = chestClose.length;
				}
			}
			
			LeanTween.delayedCall(_starChestAnimator.gameObject, delay + totalDuration + flyDelay, () =>
			{
				// Skipped if the chest was hidden meanwhile, e.g. after being opened and flown
				// away.
				if (_starChestAnimator != null && _starChestAnimator.isActiveAndEnabled)
				{
					_starChestAnimator.SetBool(ANIM_BOOL_NAME_CHEST_FULL, chestFull);
					_starChestAnimator.Play(ANIM_NAME_STAR_CHEST_CLOSE);

					if (chestFull)
					{
						LeanTween.delayedCall(_starChestAnimator.gameObject, chestCloseLength, () =>
						{
							if (_starChest != null)
							{
								_starChestIdleEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.StarChestIdleEffect, _starChest.transform.position, default(Quaternion), -1f);
								if (_starChestIdleEffect != null)
								{
									_starChestIdleEffect.transform.SetParent(_starChest.transform);
									Util.ResetTransformLocal(_starChestIdleEffect.gameObject);
								}
							}
						});
					}
				}	
			});
		}

		return totalDuration;
	}

	/// <summary>
	/// Moves a star clone along a wobbling arc: a straight lerp, plus a circular offset of radius 2
	/// × StarFlyCurve(t) turning through 3π over the flight, plus a lift of twice the curve value;
	/// scale follows StarScaleCurve. On arrival an impact effect spawns, the trail is moved under
	/// the particle manager and destroyed 0.5 s later, and the clone is destroyed.
	/// </summary>
	private void FlyStar(GameObject star, Vector3 destinationPoint, float duration)
	{
		const float StarFlyAmp = 2.0f;
		const float StarFlyFrequency = 3.0f;

		EffectController trailEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.StarChestStarTrailEffect, star.transform.position, default(Quaternion), -1f);
		if (star != null && trailEffect != null)
		{
			// layer order of stars should be higher than regular ui
			const float StarDepth = -100.0f;
			star.transform.localPosition = new Vector3(star.transform.localPosition.x, star.transform.localPosition.y, StarDepth);

			// The destination takes the star's own depth, so the lerp stays at the depth the star
			// was pushed to.
			destinationPoint.z = star.transform.position.z;

			trailEffect.transform.SetParent(star.transform);

			// Animate flying to new location
			Vector3 startPosition = star.transform.position;

			// cri audio cue: win_streak_fly_in
			SoundManager.PlaySFX("win_streak_fly_in", 0.2f);

			LeanTween.value(star, 0f, 1f, duration)
				.setOnUpdate((float value)=>
				         {
				    Vector3 newPosition = Vector3.Lerp(startPosition, destinationPoint, value);
					
					// add arc to lerp position using formula for circle = cos(2*pi*x)^2 + sin(2*pi*x)^2 = 1
					// sin function accounts for arc rise and fall, cos controls the side to side movement
					float arcAmp = StarFlyCurve.Evaluate(value);
					float amp = StarFlyAmp * arcAmp;
					float time = Mathf.PI * StarFlyFrequency * value;
					float x = Mathf.Cos(time) * amp;
					float y = Mathf.Sin(time) * amp;
				
					Vector3 arcOffset = new Vector3(x, y, 0);

					newPosition += arcOffset;

					// use a second raise to stretch the arc out
					newPosition.y += arcAmp * 2.0f;

					if (star != null)
					{
						star.transform.position = newPosition;
						star.transform.localScale = Vector3.one * StarScaleCurve.Evaluate(value);
					}
				         }).setOnComplete(() =>
				{
					ParticleManager.instance.CreateEffect(ParticleManager.instance.StarChestStarImpactEffect, destinationPoint);

					if (star != null)
					{
						// turn off the trail and let the sparkles and smoke fade out

						trailEffect.transform.SetParent(ParticleManager.instance.transform);

						// wait until nicely faded out before actually destroying
						const float cleanUp = 0.5f;
						LeanTween.delayedCall(this.gameObject, cleanUp, ()=>
					    {
							Destroy(trailEffect.gameObject);
						});

						Destroy(star);
					}
				});
		}
	}

	/// <summary>
	/// Below LevelRequirementForSoft it hides the reward panels, shows the requirement message and
	/// runs FinishPostAnim after ScoreAnimationTime. Otherwise it sums the leaf reward of each of
	/// the first three tiers reached beyond the stored previousStarCount, shows the balance minus
	/// that sum, and calls FinishPostAnim at once. With null score tiers FinishPostAnim is not
	/// called from here.
	/// </summary>
	public void IncrementRewards()
	{
		if (PlayerState.MaxLevelCompleted >= GameConfig.instance.LevelRequirementForSoft)
		{
			int[] scoreTiers = _gameInfo.scoreTiers;
			int previousStarCount = PlayerState.GetInt("previousStarCount");
			int starCount = 0;
			
			if (scoreTiers != null)
			{
				int totalReward = 0;

				// E.g. tiers 1000, 4000, 8000, score 5000, previous 1, rewards 10, 20, 30: tiers 1
				// and 2 are reached and only tier 2 is new, so the total is 20.
				int length = Mathf.Min(scoreTiers.Length, 3);
				
				for (int i = 0; i < length; i++)
				{
					if (_gameInfo.score >= scoreTiers[i] && i < GameConfig.instance.SoftRewardForStars.Length)
					{
						starCount = i+1;
						if (starCount > previousStarCount)
						{
							totalReward += GameConfig.instance.SoftRewardForStars[i];
						}
					}
				}
				
				if (totalReward > 0)
				{
					// cri audio cue: post_game_leaves_earned
					SoundManager.PlaySFX("post_game_leaves_earned");
				}

				if (CurrencyLabel != null)
				{
					CurrencyLabel.text = (PlayerState.GetLeavesBalance() - totalReward).ToString();
				}
				
				FinishPostAnim();

			}
		}
		else
		{
			if (PortraitRewards != null)
			{
				for (int i = 0; i < PortraitRewards.Length; i++)
				{
					if (PortraitRewards[i].Panel != null)
					{
						PortraitRewards[i].Panel.SetActive(false);
					}
				}
			}
			
			if (LandscapeRewards != null)
			{
				for (int i = 0; i < LandscapeRewards.Length; i++)
				{
					if (LandscapeRewards[i].Panel != null)
					{
						LandscapeRewards[i].Panel.SetActive(false);
					}
				}
			}
			
			Util.Invoke(this, FinishPostAnim, ScoreAnimationTime);
			
			
			if (PortraitRewardReqMessage != null)
			{
				PortraitRewardReqMessage.text = Localizer.Key("level_req_soft", GameConfig.instance.LevelRequirementForSoft.ToString());
				PortraitRewardReqMessage.gameObject.SetActive(true);
			}
			
			if (LandscapeRewardReqMessage != null)
			{
				LandscapeRewardReqMessage.text = Localizer.Key("level_req_soft", GameConfig.instance.LevelRequirementForSoft.ToString());
				LandscapeRewardReqMessage.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// For one slot, an already unlocked one swaps its icon for the gotten object at once, and the
	/// checkmark appears after the delay. The landscape slot waits one second more and, for a newly
	/// earned slot, shrinks the icon over 1 s before swapping.
	/// </summary>
	private void AnimateRewardObject(int index, float delay, bool alreadyUnlocked, bool portrait = true)
	{
		if (portrait)
		{
			if (PortraitRewards != null && index < PortraitRewards.Length && PortraitRewards[index].Panel != null)
			{
				if (alreadyUnlocked)
				{
					if (PortraitRewards[index].Icon != null)
					{
						PortraitRewards[index].Icon.gameObject.SetActive(false);
					}

					if (PortraitRewards[index].GottenObject != null)
					{
						PortraitRewards[index].GottenObject.SetActive(true);
					}
				}
				
					
				LeanTween.delayedCall(PortraitRewards[index].Panel.gameObject, delay, () =>
				{
					if (PortraitRewards != null && PortraitRewards.Length > index)
					{
						if (PortraitRewards[index].Checkmark != null)
						{
							PortraitRewards[index].Checkmark.SetActive(true);
						}
					}
				});
			}
		}
		else
		{
			if (LandscapeRewards != null && index < LandscapeRewards.Length && LandscapeRewards[index].Panel != null)
			{
				if (alreadyUnlocked)
				{
					if (LandscapeRewards[index].Icon != null)
					{
						LandscapeRewards[index].Icon.gameObject.SetActive(false);
					}
					
					if (LandscapeRewards[index].GottenObject != null)
					{
						LandscapeRewards[index].GottenObject.SetActive(true);
					}
				}

				LeanTween.delayedCall(LandscapeRewards[index].Panel.gameObject, delay + 1.0f, delegate ()
				{
					if (LandscapeRewards != null && LandscapeRewards.Length > index)
					{
						if (LandscapeRewards[index].Checkmark != null)
						{
							LandscapeRewards[index].Checkmark.SetActive(true);
						}
						if (LandscapeRewards[index].Icon != null && !alreadyUnlocked)
						{
							LeanTween.scale(LandscapeRewards[index].Icon.gameObject, Vector3.zero, 1.0f).setOnComplete(() =>
							{
								if (LandscapeRewards[index].Icon != null)
								{
									LandscapeRewards[index].Icon.gameObject.SetActive(false);
								}
								
								if (LandscapeRewards[index].GottenObject != null)
								{
									LandscapeRewards[index].GottenObject.SetActive(true);
								}	
							});
						}
					}
				});
			}
		}
	}

	private void UpdateCurrency()
	{
		if (CurrencyLabel != null)
		{
			CurrencyLabel.text = PlayerState.GetLeavesBalance().ToString();
		}
	}

	/// <summary>
	/// Common end of the reward tally: settles buttons and panels, then schedules the tutorial 0.2
	/// s later if one is still flagged.
	/// </summary>
	private void FinishPostAnim()
	{
		CheckForUnlock();

		if (_playingTutorial)
		{
			Util.Invoke (this, PlaySafariTutorial, 0.2f);
		}
	}

	/// <summary>
	/// Loads the level's park icon and bounces it to 0.3 scale over 1.25 s. After 3.2 s it slides
	/// the icon beside the new-park button and shrinks it to 0.2. The target x is the button's x
	/// minus half its width minus 20, e.g. width 300 at x 0 gives -170.
	/// </summary>
	private void doParkUnlockAnim() 
	{
		if (_newParkUnlocked && PortraitParkUnlockIcon != null && PortraitNewParkButton != null) 
		{
			string iconPath = SafariConfig.instance.GetParkIconForLevel(_gameInfo.level);

			if (!string.IsNullOrEmpty(iconPath) && GameResourceManager.instance != null)
			{
				PortraitParkUnlockIcon.GetComponent<Image>().sprite = GameResourceManager.instance.LoadSprite(iconPath);

				LeanTween.scale(PortraitParkUnlockIcon, new Vector3(0.3f,0.3f,0.3f), 1.25f).setEase(LeanTweenType.easeOutBounce).setOnComplete(()=> 
				{	

					LeanTween.delayedCall(PortraitParkUnlockIcon, 3.2f, () => 
					{
						if (PortraitParkUnlockIcon != null)
						{
							// Align the new park button and the park unlock icon
							RectTransform RT = PortraitNewParkButton.GetComponent<RectTransform>();
							if (RT != null)
							{
								float buttonDistFromCenter = RT.sizeDelta.x / 2.0f + 20; // 20 is padding between the button and split
								Vector3 finalPos = new Vector3(RT.localPosition.x - buttonDistFromCenter, RT.localPosition.y, RT.localPosition.z); // Move it left more than where the button is at
								
								LeanTween.moveLocal(PortraitParkUnlockIcon, finalPos, 2f).setEase(LeanTweenType.easeOutExpo);
								LeanTween.scale(PortraitParkUnlockIcon, new Vector3(0.2f,0.2f,0.2f), 1f).setEase(LeanTweenType.easeOutBounce);
							}
						}
					});
				});
			}
		}
	}

	/// <summary>
	/// Picks the sound by call count: the first three calls use 01 to 03, and later calls repeat
	/// 03.
	/// </summary>
	private void PlayStarSound()
	{
		switch(_starIndex)
		{
		case 0:
			SoundManager.PlaySFX("post_game_screen_star_earned_01");
			break;
		case 1:
			SoundManager.PlaySFX("post_game_screen_star_earned_02");
			break;
		case 2:
			SoundManager.PlaySFX("post_game_screen_star_earned_03");
			break;
		default:
			SoundManager.PlaySFX("post_game_screen_star_earned_03");
			break;
		}

		++_starIndex;
	}

	/// <summary>
	/// Rounds up and formats with group separators for the current culture, e.g. 12345.2 shows as
	/// 12,346 where commas are used.
	/// </summary>
	private void PortraitScoreCallback(float value)
	{
		if (PortraitScoreLabel != null)
		{
			PortraitScoreLabel.text = Mathf.CeilToInt(value).ToString("N0");
		}
	}

	private void LandscapeScoreCallback(float value)
	{
		if (LandscapeScoreLabel != null)
		{
			LandscapeScoreLabel.text = Mathf.CeilToInt(value).ToString("N0");
		}
	}

	/// <summary>
	/// Returns the number as plain text, e.g. 3 gives "3".
	/// </summary>
	public string GetPlaceText(int number)
	{
		string place = number.ToString();

		return place;
	}

	/// <summary>
	/// Acts only for levels above 0. It stores the level type and registers to reveal the scene
	/// once the level-type animal loads. It then initialises the scene for the type and plays that
	/// type's entrance sounds; a type without a case plays none.
	/// </summary>
	private void LoadGametype()
	{
		int playedLevel = _gameInfo.level;
		
		if (playedLevel > 0)
		{
			_levelType = LevelConfig.GetLevelType(playedLevel);
			if (DialogSceneController != null)
			{
				DialogSceneController.LevelTypeAnimalLoadedEvent.Register (OnScreenAnimalLoaded);

				DialogSceneController.InitScene(_levelType);

				switch(_levelType)
				{
				case "path":
					// cri audio cue: turtle_pop_out
					SoundManager.PlaySFX("turtle_pop_out", 0.2f, this.gameObject);
					break;
				case "race":
					// cri audio cue: turtle_pop_out
					SoundManager.PlaySFX("turtle_pop_out", 0.2f, this.gameObject);
					break;
				case "waffle":
					// cri audio cue: panda_win
					SoundManager.PlaySFX("panda_win", 0.2f, this.gameObject);
					break;
				case "gold":
					// cri audio cue: penguin_win_babies1, penguin_win_babies2, penguin_win_babies3, penguin_win_rejoice
					SoundManager.PlaySFX("penguin_win_babies1", 0.2f, this.gameObject);
					SoundManager.PlaySFX("penguin_win_babies2", 0.2f, this.gameObject);
					SoundManager.PlaySFX("penguin_win_babies3", 0.2f, this.gameObject);
					SoundManager.PlaySFX("penguin_win_rejoice", 0.2f, this.gameObject);
					break;
				case "hippo":
					// cri audio cue: frog_pregame
					SoundManager.PlaySFX("frog_pregame", 0.2f, this.gameObject);
					break;
				case "pop":
					// cri audio cue: parakeet_fly, parakeet_chirp
					SoundManager.PlaySFX("parakeet_fly");
					SoundManager.PlaySFX("parakeet_chirp", 0.2f, this.gameObject);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Shared handler for both load events; it unregisters from both so the scene is revealed once,
	/// whichever path registered it.
	/// </summary>
	private void OnScreenAnimalLoaded(GameObject animal)
	{
		if (DialogSceneController != null)
		{
			DialogSceneController.PlayerAnimalLoadedEvent.UnRegister(OnScreenAnimalLoaded);
			DialogSceneController.LevelTypeAnimalLoadedEvent.UnRegister(OnScreenAnimalLoaded);

			DialogSceneController.RevealScene();
		}
	}

	/// <summary>
	/// Uses a scene keyed by the park unlock for this level, revealed when the player animal loads.
	/// The icon animation starts 1.25 s later and is keyed to the icon, so OnDestroy's cancel on
	/// the icon also removes it.
	/// </summary>
	private void LoadParkUnlockSequence()
	{
		if ( DialogSceneController != null )
		{
			DialogSceneController.PlayerAnimalLoadedEvent.Register (OnScreenAnimalLoaded);
			DialogSceneController.InitScene( SafariConfig.instance.GetUnlockKey(_gameInfo.level) );
		}

		LeanTween.delayedCall(PortraitParkUnlockIcon, 1.25f, this.doParkUnlockAnim);
	}

	/// <summary>
	/// Cancels and destroys each clone still alive, then drops the list.
	/// </summary>
	private void DestroyFlyingStars()
	{
		if (StarChestFlyingStars != null)
		{
			foreach (GameObject star in StarChestFlyingStars)
			{
				if (star != null)
				{
					LeanTween.cancel(star);
					Destroy(star);
				}
			}
		}
		StarChestFlyingStars = null;
	}
	
	/// <summary>
	/// Undoes Init's registrations and cancels the pending invokes and the tweens keyed to this
	/// object and its UI parts. It also destroys the bar effect, the flying stars and the chest
	/// idle effect.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (DeviceManager.instance != null)
		{
			DeviceManager.instance.DeviceOrientationChangedEvent.UnRegister(SetOrientation);
		}

		WorldEventManager.UnRegisterForEvent (WorldEventType.CHEST_MENU_CLOSED, OnStarChestMenuClosed);

		Util.CancelInvoke(this, PlayStarSound);
		Util.CancelInvoke(this, IncrementRewards);
		Util.CancelInvoke(this, FinishPostAnim);
		Util.CancelInvoke(this, CheckForUnlock);
		Util.CancelInvoke(this, PlaySafariTutorial);
		Util.CancelInvoke(this, AnimateLeafCollect);
		Util.CancelInvoke(this, AnimateOffScreenToBottom);
		Util.CancelInvoke(this, FlyStarChest);

		if (DialogSceneController != null)
		{
			DialogSceneController.LevelTypeAnimalLoadedEvent.UnRegister(OnScreenAnimalLoaded);
			DialogSceneController.PlayerAnimalLoadedEvent.UnRegister(OnScreenAnimalLoaded);
		}

		if (_starChest != null)
		{
			LeanTween.cancel(_starChest);
		}

		// Cancel out all this menu's tweens
		LeanTween.cancel(this.gameObject);
		
		if (PortraitParkUnlockIcon != null)
		{
			LeanTween.cancel(PortraitParkUnlockIcon);
		}

		if (PortraitScoreLabel != null)
		{
			LeanTween.cancel(PortraitScoreLabel.gameObject);
		}

		if (PortraitSafariPanel != null)
		{
			LeanTween.cancel(PortraitSafariPanel.gameObject);
		}

		if (LandscapeScoreLabel != null)
		{
			LeanTween.cancel(LandscapeScoreLabel.gameObject);
		}

		if (LandscapeSafariPanel != null)
		{
			LeanTween.cancel(LandscapeSafariPanel.gameObject);
		}

		if (StreakCloud != null)
		{
			LeanTween.cancel(StreakCloud.gameObject);
		}

		if (StreakLabel != null)
		{
			LeanTween.cancel(StreakLabel.gameObject);
		}

		if (PortraitStars != null)
		{
			for (int i = 0; i < PortraitStars.Length; i++)
			{
				LeanTween.cancel(PortraitStars[i]);
			}
		}

		if (CurrencyLabel != null)
		{
			LeanTween.cancel(CurrencyLabel.gameObject);
		}

		if (LandscapeStars != null)
		{
			for (int i = 0; i < LandscapeStars.Length; i++)
			{
				LeanTween.cancel(LandscapeStars[i]);
			}
		}

		if (StarChestBar != null)
		{
			LeanTween.cancel(StarChestBar.gameObject);
		}

		if (StarChestProgressLabel != null)
		{
			LeanTween.cancel(StarChestProgressLabel.gameObject);
		}

		if (_streakAnimal != null)
		{
			LeanTween.cancel(_streakAnimal.gameObject);
		}

		if (PortraitRewards != null)
		{
			for (int i = 0; i < PortraitRewards.Length; i++)
			{
				if (PortraitRewards[i].Panel != null)
				{
					LeanTween.cancel(PortraitRewards[i].Panel.gameObject);
				}

				if (PortraitRewards[i].Icon != null)
				{
					LeanTween.cancel(PortraitRewards[i].Icon.gameObject);
				}
			}
		}
		
		if (LandscapeRewards != null)
		{
			for (int i = 0; i < LandscapeRewards.Length; i++)
			{
				if (LandscapeRewards[i].Panel != null)
				{
					LeanTween.cancel(LandscapeRewards[i].Panel.gameObject);
				}
				
				if (LandscapeRewards[i].Icon != null)
				{
					LeanTween.cancel(LandscapeRewards[i].Icon.gameObject);
				}
			}
		}

		if (_barEffect != null)
		{
			Destroy(_barEffect.gameObject);
			_barEffect = null;
		}

		DestroyFlyingStars();

		if (_starChestIdleEffect != null)
		{
			Destroy(_starChestIdleEffect.gameObject);
			_starChestIdleEffect = null;
		}
	}
}
