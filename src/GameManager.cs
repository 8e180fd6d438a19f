/*
 * Holds the game's global session state in static members and drives play between the title
 * screen, the world map and board levels. Init creates three FSMs (world, action and soak) and a
 * GameRoot that carries this component. StartGame chains the title and world transitions onto
 * WorldFSM, LoadBoardLevel spawns a board, and OnGameFinished records results before
 * ExitBoardState chains the post-game actions onto ActionFSM. CheckIdle, CheckCleanup and
 * CheckReload act on flags or a pending board set earlier and do nothing until their condition
 * holds. Shutdown sets State to LIMBO, and the State setter then keeps it there until Init writes
 * the field directly.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;

/// <summary>
/// Game manager
/// </summary>
public class GameManager : MonoBehaviour
{

	/// <summary>
	/// Level number picked for play. EnterBoardState(int) sets it, and the parameterless
	/// LoadBoardLevel, OnGameFinished and OnQuit read it. With a value of 0, OnGameFinished skips
	/// all level bookkeeping unless the board is an infinite path.
	/// </summary>
	public static int SelectedLevel = 0;

	public static GameState State
	{
		get
		{
			return _state;
		}
		set
		{
			// Once the state is LIMBO, every assignment is ignored. Only Init and TestLevel leave
			// LIMBO, and they do it by writing _state directly, so they fire no change event.
			if (_state != GameState.LIMBO)
			{
				bool changed = _state != value;
				_state = value;
				// The event fires only on an actual change, so assigning the current value again
				// is silent.
				if (changed)
				{
					WorldEventManager.TriggerEvent(WorldEventType.GAME_STATE_CHANGED);
				}
			}
		}
	}

	/// <summary>
	/// Starts as LIMBO, so State writes are dropped until Init has run.
	/// </summary>
	private static GameState _state = GameState.LIMBO;

	public static bool Initialized { get; private set; }

	[HideInInspector]
	public static PostGameInfo PostGameInfo;

	public static HUDState HUDState
	{
		get
		{
			return _hudState;
		}
		set
		{
			// Unlike State, no value locks this property: the field always takes the new value,
			// and the event fires only on a change.
			bool changed = _hudState != value;
			_hudState = value;
			if (changed)
			{
				WorldEventManager.TriggerEvent(WorldEventType.HUD_STATE_CHANGED);
			}
		}
	}

	public static GameStateGroup StateGroup { get; set; }

	public static int LastLoadedLevelNumber { get; private set; }
	private static HUDState _hudState = HUDState.ALL;
	private static GameObject _boardKillMe = null;

	public static GameObject GameRoot;

	private static bool _requestIdleEvent = false;
	private static bool _requestReload = false;

	public static MapNode SelectedNode { get; set; }

	public static FSM WorldFSM = null;
	public static FSM ActionFSM = null;
	public static FSM SoakFSM = null;

	public static bool FirstPlay = false;
	public static bool SoakActive = false;
	public static bool TrueSoakActive = false;
	public static bool NeverEnd = false;
	public static bool IsReplay = false;
	public static bool GameStarted = false;
	public static bool ForceAllowPlayFromPark = false;
	public static bool ParkPlayReplaceMapButton = false;
	public static List<PregameItemType> PregameInventory = new List<PregameItemType>();
	public static List<PregameItemType> PlayOnInventory = new List<PregameItemType>();

	public static bool PendingOutOfLifeEngage { get; set; }
	public static bool PauseReload { get; set; }
	public static bool AnySoakActive
	{
		get
		{
			// IsFirstRun, IsSoftLaunchReset and RequestReload test only SoakActive, not this
			// combined flag.
			return SoakActive || TrueSoakActive;
		}
	}

	// Cached fast gameplay value
	// The intention of this caching is to prevent us from calling DeviceState.GetValue<bool>("fast_game")
	// until something explicitly changes the "fast_game" value in DeviceState.  In other words, we should cache the value once 
	// and only update it when we need to.  Since we know that the value in DeviceState can be changed only 
	// via "FastGameplay" property we will trigger cache refresh whenever somebody is trying to SET the property.  
	private static bool? _fastGameplayCached = null;
	public static bool FastGameplay
	{
		get
		{
			// The first read fills the cache with false when the key is absent, or with the stored
			// value otherwise. Later reads skip DeviceState until the setter runs.
			if (!_fastGameplayCached.HasValue)
			{
				_fastGameplayCached = false;
				if (DeviceState.HasValue<bool>("fast_game"))
				{
					_fastGameplayCached = DeviceState.GetValue<bool>("fast_game");
				}
			}
			return _fastGameplayCached.GetValueOrDefault();
		}
		set
		{
			// Writes the stored value and the cache together, so they agree after every set.
			DeviceState.SetValue("fast_game", value);
			_fastGameplayCached = value;
		}
	}

	public static void Init()
	{
		// Guarded by Initialized, so repeated calls do nothing until Shutdown clears the flag.
		// CheckReload relies on that to run Init again.
		if (!Initialized)
		{
			Initialized = true;
			ServiceManager.M3AClient.ConfigChangedEvent.Register(OnConfigChanged);
			// FirstPlay is true only on the first Init ever, because the key is written right
			// after it is checked and this class never removes it.
			FirstPlay = !PlayerState.HasValue("first_launch");
			PlayerState.SetValue("first_launch", 1);

			trackGameBalance();
			setInitialLives();
			initWinStreak();

			SelectedNode = null;
			// Written to the field rather than through State, because the setter refuses to move
			// off LIMBO. No GAME_STATE_CHANGED event fires here.
			_state = GameState.TITLE;

			GameRoot = GameObject.Find("GameRoot");
			if (GameRoot == null)
			{
				GameRoot = new GameObject();
				if (GameRoot != null)
				{
					GameRoot.name = "GameRoot";
					GameRoot.layer = LayerMask.NameToLayer("World");

					// A newly created root gets this component, so Unity messages such as
					// OnApplicationQuit reach this class even when the scene had no GameRoot.
					GameRoot.AddComponent<GameManager>();
				}
			}

			// StartGame, ExitBoardState, IsInteractive and the other methods that use WorldFSM or
			// ActionFSM without a null check need these FSMs to exist, so Init must run first.
			WorldFSM = FSMManager.CreateFSM();
			ActionFSM = FSMManager.CreateFSM();
			SoakFSM = FSMManager.CreateFSM();
		}
	}

	public static void CheckIdle()
	{
		if (_requestIdleEvent)
		{
			// The idle request stays pending across calls until no camera tween runs. It then
			// fires once and clears.
			if (!CameraManager.IsTweening())
			{
				_requestIdleEvent = false;
				WorldEventManager.TriggerEvent(WorldEventType.WORLD_IDLE);
			}
		}
	}

	public static void CheckCleanup()
	{
		if (_boardKillMe != null)
		{
			// Destroying the old board waits while the asset manager is busy. The spawn pools are
			// reset and unused assets unloaded only after the board object is gone.
			if (!ServiceManager.AssetManager.IsBusy())
			{
				Destroy(_boardKillMe);
				_boardKillMe = null;
				if (GameResourceManager.instance != null)
				{
					GameResourceManager.instance.ResetSpawnPool();
				}
				if (ParticleManager.instance != null)
				{
					ParticleManager.instance.ResetSpawnPool();
					ParticleManager.instance.ResetWarpEffect();
				}
				Resources.UnloadUnusedAssets();
			}
		}
	}

	private void RequestIdleEvent()
	{
		_requestIdleEvent = true;
	}

	public static bool IsShutdown()
	{
		// True only once State is LIMBO and any board handed over by ShutdownBoard has been
		// destroyed by CheckCleanup.
		return State == GameState.LIMBO && _boardKillMe == null;
	}

	public static bool IsInteractive()
	{
		bool canInteract = true;
		// Any one condition blocks input: a modal menu, a state other than WORLD or CONTENT_EVENT,
		// a camera tween that can't be interrupted, a running action, an open cheat console, or a
		// touch on UI. ActionFSM is dereferenced here without a check.
		if ((MenuManager.HasModal) ||
			(State != GameState.WORLD && State != GameState.CONTENT_EVENT) ||
			(CameraManager.IsTweening() && !CameraManager.CanInterruptTween()) ||
			(ActionFSM.GetState() != null) ||
			(CheatConsole.IsOpen) ||
			(InputController.TouchingUI))
			canInteract = false;

		return canInteract;
	}

	/// <summary>
	/// Idle while no action runs.
	/// </summary>
	public static bool IsIdle()
	{
		return !HasAction();
	}

	public static bool HasAction()
	{
		// Null-safe: before Init creates ActionFSM this reports no action, so IsIdle returns true.
		return (ActionFSM != null && ActionFSM.GetState() != null);
	}

	public static string TopActionName()
	{
		string ret = null;
		// Returns the text "Null", not a null reference, when no action runs or ActionFSM is
		// missing.
		if (ActionFSM != null && ActionFSM.GetState() != null)
			ret = ActionFSM.GetState().Name;
		else
			ret = "Null";

		return ret;
	}

	public static bool CanEnterBoardMode()
	{
		// Refuses while a camera tween runs, while an old board still waits for CheckCleanup to
		// destroy it, or while an object named BoardRoot exists.
		return (!CameraManager.IsTweening() && _boardKillMe == null && GameObject.Find("BoardRoot") == null);
	}

	public static string GetWorldStateName()
	{
		// Returns an empty string, not null, when there is no FSM or no current state.
		string name = string.Empty;
		if (WorldFSM != null)
		{
			FSMBase fsmBase = WorldFSM.GetState();
			if (fsmBase != null)
			{
				name = fsmBase.Name;
			}
		}
		return name;
	}

	public static void StartGame()
	{
		// Three paths. The first call with an empty WorldFSM builds the title-to-world chain. The
		// first call with a world state already present plays the title exit and, if no action
		// runs, pushes the map sale and map ready actions. Later calls only restore the HUD and
		// exit the title again.
		if (!GameStarted)
		{
			GameStarted = true;
			if (WorldFSM.GetState() == null)
			{
				// A config change noted by OnConfigChanged is applied here, before the world state
				// is built, and only on this path.
				CheckIfConfigIsDirtyAndUpdate();
				// First-run and soft-launch-reset players skip the leaves-in and title-exit
				// transitions and go straight to StateWorld.
				if (!IsFirstRun() && !IsSoftLaunchReset())
				{
					// queue up a transition off the titlescreen
					WorldFSM.Chain(new ActionLeavesIn());
					WorldFSM.Chain(new ActionExitTitle());
				}

				// transition into the world state
				WorldFSM.Chain(new StateWorld());
				// Every Chain call in this class is followed by one PushChain, which hands the
				// queued actions to the FSM.
				WorldFSM.PushChain(true);
			}
			else
			{
				WorldFSM.Chain(new ActionLeavesIn());
				WorldFSM.Chain(new ActionExitTitle());
				WorldFSM.Chain(new ActionLeavesOut());
				WorldFSM.PushChain(true);

				if (ActionFSM.GetState() == null)
				{
					ActionFSM.PushState(new ActionMapSale(), true);
					ActionFSM.PushState(new ActionMapReady(), true);
				}
			}
		}
		else
		{
			HUDState = HUDState.ALL;
			WorldFSM.Chain(new ActionExitTitle());
			WorldFSM.PushChain(true);
		}
	}

	public static bool IsFirstRun()
	{
		// Soak runs never count as a first run, even before the intro tutorial is completed.
		return (!SoakActive && !PlayerState.IsTutorialCompleted("GameIntro-1"));
	}

	public static bool IsSoftLaunchReset()
	{
		bool otherWorldsHaveProgress = false;
		// Looks for stars on levels strictly between VersionedProgress and MaxLevelCompleted.
		// Example: VersionedProgress 10 and MaxLevelCompleted 15 check levels 11 to 14, and level
		// 15 itself is not checked.
		if (PlayerState.VersionedProgress < PlayerState.MaxLevelCompleted)
		{
			for (int i = PlayerState.VersionedProgress + 1; i < PlayerState.MaxLevelCompleted; ++i)
			{
				LevelRecord level = PlayerState.GetLevelRecord(i);
				if (level != null && level.Stars != 0)
				{
					otherWorldsHaveProgress = true;
					break;
				}
			}
		}
		// Also true when the saved data has no leaves inventory key although some level was
		// completed. Soak runs always return false.
		return (!SoakActive && ((!PlayerState.HasValue("inventory.leaves") && PlayerState.MaxLevelCompleted > 0) || otherWorldsHaveProgress));
	}

	public static void EnterBoardState(int levelNumber)
	{
		IsReplay = false;
		// Only this numeric overload records SelectedLevel. The name overload leaves the previous
		// value in place, and OnGameFinished reads that value.
		SelectedLevel = levelNumber;
		WorldFSM.PushState(new StateBoard(levelNumber), true);
	}

	public static void EnterBoardState(string levelName)
	{
		IsReplay = false;
		WorldFSM.PushState(new StateBoard(levelName), true);
	}

	public static void PushState(FSMBase action, bool popAll = false)
	{
		if (ActionFSM != null)
		{
			// With popAll, the action FSM is emptied before the new action goes in.
			if (popAll)
				ActionFSM.PopAll();
			ActionFSM.PushState(action, true);
		}
	}

	public static void ExitInfinitePathBoardState()
	{
		// Infinite-path boards get their own exit chain with no stars, win streak or retry menu.
		// OnGameFinished calls this right after reporting the path tracker.
		ActionFSM.Chain(new ActionExitBoardMode());
		ActionFSM.Chain(new ActionEndOfContentEventMenu(false, true));
		ActionFSM.Chain(new ActionNotify());
		ActionFSM.Chain(new ActionMapSale());
		ActionFSM.Chain(new ActionMapReady());
		ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
		ActionFSM.PushChain(true);
	}

	public static void ExitBoardState(bool allowPrompt, bool wonGame)
	{
		// The post-game menus are chained only when prompts are allowed. OnGameFinished passes
		// showPost here.
		if (allowPrompt)
		{
			ActionFSM.Chain(new ActionRetryMenu());
			ActionFSM.Chain(new ActionPostPiggyBankMenu());
			ActionFSM.Chain(new ActionTotemMenu());
			ActionFSM.Chain(new ActionPostGameMenu());
		}

		ActionFSM.Chain(new ActionExitBoardMode());

		// Play-from-park-only mode uses a short sequence; otherwise the full post-level sequence
		// runs. In both, ActionOutOfLivesEngage is added only after a loss.
		if (GameConfig.instance.Board.PlayFromParkOnly)
		{
			ActionFSM.Chain(new ActionParkNotifyCheck());
			ActionFSM.Chain(new ActionNotify());
			if (!wonGame)
			{
				ActionFSM.Chain(new ActionOutOfLivesEngage());
			}
			ActionFSM.Chain(new ActionMapReady());
			ActionFSM.Chain(new ActionPreGame());
			ActionFSM.Chain(new ActionParkCheckCompleteStatus());
		}
		else
		{
			ActionFSM.Chain(new ActionWaitPlayerAnimal());
			ActionFSM.Chain(new ActionLevelStars());
			ActionFSM.Chain(new ActionAutoPopupTaskMenu());
			ActionFSM.Chain(new ActionWaitMapAnimalJump(true));
			ActionFSM.Chain(new ActionLevelNodeChestCheck());
			ActionFSM.Chain(new ActionEndOfWorldLeafCheck());
			ActionFSM.Chain(new ActionUpdatePlayer());
			ActionFSM.Chain(new ActionNotify());
			ActionFSM.Chain(new ActionShowNextLevelNodeChest());
			ActionFSM.Chain(new ActionWinStreakText());
			ActionFSM.Chain(new ActionEndOfContentMenu());
			ActionFSM.Chain(new ActionCalendarRewardsMenu());
			ServiceManager.SocialEventsManager.ChainEventDialogs();

			// Reads PostGameInfo, so OnGameFinished must fill it before calling this method.
			if (PostGameInfo.level == 6 && PostGameInfo.wonGame)
			{
				ActionFSM.Chain(new ActionQueueSafariDialogs(true));
			}

			ActionFSM.Chain(new ActionSafariTutorialCheck());
			ActionFSM.Chain(new ActionNoteOptinCheckMenu());
			if (!wonGame)
			{
				ActionFSM.Chain(new ActionOutOfLivesEngage());
				ActionFSM.Chain(new ActionBackToMap());
			}
			ActionFSM.Chain(new ActionMapSale());
			ActionFSM.Chain(new ActionSetPlayerNameMenu());
			ActionFSM.Chain(new ActionMapReady());

			if (PiggyBankManager.ShouldNotify(false))
			{
				ActionFSM.Chain(new ActionMenu("PiggyBankMenu", GameStateGroup.WORLD));
			}

			ActionFSM.Chain(new ActionPreGame());
			ActionFSM.Chain(new ActionParkCheckCompleteStatus());
			ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
			ActionFSM.Chain(new ActionParkNotifyCheck());
		}

		ActionFSM.PushChain(true);
	}

	public static void OnReturnFromSafariTutorial()
	{
		ActionFSM.Chain(new ActionIntroGameLoop(false));

		// A player who has completed the play-button tutorial is taken back to the node after the
		// highest completed level and to the usual map checks. Otherwise the tutorial is marked
		// completed and then played.
		if (PlayerState.IsTutorialCompleted("GameIntro-PlayButton"))
		{
			ActionFSM.Chain(new ActionCameraToLevelNode(PlayerState.MaxLevelCompleted + 1, CameraManager.MovementType.OFF_SPLINE, true));
			ActionFSM.Chain(new ActionEndOfWorldLeafCheck());
			ActionFSM.Chain(new ActionWaitMapAnimalJump(false));
			ActionFSM.Chain(new ActionParkNotifyCheck());
			ActionFSM.Chain(new ActionNoteOptinCheckMenu());
			ActionFSM.Chain(new ActionNotify());
			ActionFSM.Chain(new ActionMapSale());
			ActionFSM.Chain(new ActionMapReady());

			if (PiggyBankManager.ShouldNotify(false))
			{
				ActionFSM.Chain(new ActionMenu("PiggyBankMenu", GameStateGroup.WORLD));
			}

			ActionFSM.Chain(new ActionSetGameState(GameState.WORLD));
			ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
			ActionFSM.Chain(new ActionPreGame());
		}
		else
		{
			// Marked completed before it is played, so a later call takes the first branch.
			PlayerState.TutorialCompleted("GameIntro-PlayButton", true);
			ActionFSM.Chain(new ActionSetGameState(GameState.WORLD));
			ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
			ActionFSM.Chain(new ActionPlayTutorial("GameIntro-PlayButton"));
		}

		ActionFSM.PushChain(true);
	}

	public static void ExitContentEventBoardState(bool allowPrompt)
	{
		ActionFSM.PushState(new ActionNotify(), false);
		// Direct pushes rather than a chain. The flag passed with ActionExitBoardMode is the
		// inverse of allowPrompt, and RetryMenu is pushed only when prompting is allowed.
		ActionFSM.PushState(new ActionExitBoardMode(), !allowPrompt);
		if (allowPrompt)
		{
			ActionFSM.PushState(new ActionRetryMenu(), true);
		}
	}

	public static int GetPlayerWorldIndex()
	{
		// Falls back to 1 when the config or world list is missing, or when no world range
		// contains the current level.
		int world = 1; // default to world 1
		int level = PlayerState.CurrentLevel;
		if (SafariConfig.instance != null && SafariConfig.instance.WorldList != null)
		{
			for (int i = 0; i < SafariConfig.instance.WorldList.Count; ++i)
			{
				SafariData data = SafariConfig.instance.WorldList[i];
				// Picks the list index whose FirstLevel to LastLevel range holds the current
				// level, inclusive at both ends.
				if (level >= data.FirstLevel && level <= data.LastLevel)
				{
					world = i;
					break;
				}
			}

			// hasn't spent leaves to unlock? check the previous world(s)
			for (; world > 1; world--)
			{
				// Walks back while the previous index's park is not complete, but never goes below
				// 1. Example: the level is in index 3, the park at index 2 is incomplete and the
				// park at index 1 is complete, so world goes from 3 to 2 and returns 2.
				if (SafariManager.IsParkComplete(SafariConfig.instance.WorldList[world - 1].Name))
				{
					break;
				}
			}
		}
		return world;
	}

	public static bool IsContentEventLevel(int levelNumber)
	{
		// The event's map numbers its level nodes 1 to the count of its levels (SafariManager).
		ContentEvent contentEvent = ServiceManager.SocialEventsManager.GetActiveContentEvent();
		// Needs both an active event and a loaded content event menu; without the menu, every
		// level counts as regular.
		return contentEvent != null && ContentEventMenuController.instance != null && levelNumber >= 1 && levelNumber <= contentEvent.Levels.Count;
	}

	public static void LoadBoardLevel()
	{
		int levelIndex = SelectedLevel;
		LoadBoardLevel(levelIndex, false);
	}

	public static void LoadBoardLevel(int levelNumber, bool withOffset = false)
	{
		// Clamped to 0 through MaxPlayableLevel, so 0 passes here although ClampLevelGlobal's
		// floor is 1. Example: with MaxPlayableLevel 500, a request for 612 loads level 500 and
		// records 500 in LastLoadedLevelNumber.
		levelNumber = Mathf.Clamp(levelNumber, 0, MaxPlayableLevel);
		LastLoadedLevelNumber = levelNumber;
		InGameRoot.CurrentLevelSelection = new ResourceLevel(LevelConfig.GetLevelName(levelNumber), false);
		if (CommonStartup.instance != null)
		{
			if (CommonStartup.instance.BoardRootRef != null)
			{
				GameObject boardRoot = Instantiate(CommonStartup.instance.BoardRootRef);
				if (boardRoot != null)
				{
					boardRoot.name = "BoardRoot";

					// A life is spent and the state set to BOARD only when the board root was
					// created, and OnGameFinished gives one life back on a win. The State write is
					// dropped while in LIMBO.
					DeviceState.ConsumeLives(1);
					State = GameState.BOARD;

					bool contentEvent = IsContentEventLevel(levelNumber);
					ServiceManager.SocialEventsManager.StartLevel(levelNumber, contentEvent);
				}
			}
		}
	}

	public static void LoadBoardLevel(string levelName)
	{
		// Same as the numeric overload, but with no clamping, no LastLoadedLevelNumber and no
		// social-events level start.
		InGameRoot.CurrentLevelSelection = new ResourceLevel(levelName, false);
		if (CommonStartup.instance != null)
		{
			if (CommonStartup.instance.BoardRootRef != null)
			{
				GameObject boardRoot = Instantiate(CommonStartup.instance.BoardRootRef);
				if (boardRoot != null)
				{
					boardRoot.name = "BoardRoot";

					DeviceState.ConsumeLives(1);
					State = GameState.BOARD;
				}
			}
		}
	}

	public static void TestLevel()
	{
		// Writes the field directly, so it works even from LIMBO and fires no state change event.
		_state = GameState.BOARD;
	}

	public static int GetCurrentLevelNumber()
	{
		return SelectedLevel;
	}

	static private MovesModel.FinishType getFinishType(bool wonGame)
	{
		MovesModel.FinishType fType = MovesModel.FinishType.NONE;
		// Stays NONE when there is no in-game model or moves model.
		if (BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyMovesModel != null)
			fType = BoardUtil.InGameModel.MyMovesModel.GetFinishType(wonGame);
		return fType;
	}

	public static void OnGameFinished(RoundResultType result, int score, int movesLeft, int pathStepsRemaining, bool showPost = true, ResourceTrackerModel[] resourceTrackers = null)
	{
		// Infinite-path boards bypass SelectedLevel and all level records.
		if (BoardUtil.IsInfinitePath())
		{
			if (BoardUtil.InGameView != null)
				BoardUtil.InGameView.RemoveInfinityBg();

			EndOfContentEvent endOfWorldEvent = ServiceManager.SocialEventsManager.GetActiveEvent<EndOfContentEvent>();
			if (endOfWorldEvent != null)
			{
				endOfWorldEvent.CompleteLevel(BoardUtil.InGameModel.MyInfinitePathTracker);
			}
			ExitInfinitePathBoardState();
		}
		else if (SelectedLevel > 0)
		{
			bool wonGame = (result == RoundResultType.win);
			// Only a quit result sets this flag; a win or a loss clears it.
			PlayerState.HasQuitLastLevel = (result == RoundResultType.quit);

			bool contentEvent = IsContentEventLevel(SelectedLevel);
			ServiceManager.SocialEventsManager.CompleteLevel(wonGame, SelectedLevel, contentEvent);

			if (wonGame)
			{
				// Add Lives
				DeviceState.AddLives(1);
			}

			// Store Post Game Stats
			PostGameInfo.wonGame = wonGame;
			PostGameInfo.score = score;
			PostGameInfo.showPost = showPost;
			// Every field is reset first. The content-event path below fills none of them, so it
			// shows no values left from the previous game.
			PostGameInfo.scoreTiers = new int[3] { 0, 0, 0 };
			PostGameInfo.level = SelectedLevel;
			PostGameInfo.updateStars = false;
			PostGameInfo.wentToSafari = false;
			PostGameInfo.newHighScore = false;
			PostGameInfo.firstTimeLevelCompleted = false;
			PostGameInfo.priorStreak = PlayerState.GetWinStreak();
			PostGameInfo.finishType = getFinishType(wonGame);
			PostGameInfo.stars = 0;
			PostGameInfo.newStars = 0;
			PostGameInfo.infinitePath = false;

			// Must run before MaxLevelCompleted is raised below, because the streak counts only
			// wins on level MaxLevelCompleted + 1.
			updateWinStreak(SelectedLevel, wonGame);

			if (contentEvent)
			{
				ExitContentEventBoardState(true);
			}
			else
			{

				LevelDefinition level = null;
				InGameView view = BoardUtil.InGameView;
				string signature = string.Empty;
				if (view != null && view.MyInGameModel != null)
				{
					level = view.MyInGameModel.MyLevelDefinition;
					if (level != null)
					{
						PostGameInfo.scoreTiers = level.RewardScores;

						if (level.GetLevelType() == "race")
						{
							ServiceManager.Achievement.Stats.IncrementIntStat("win_trophies", 1);
						}
						signature = level.Signature;
					}
				}

				if (wonGame)
				{
					ServiceManager.CRM.CheckWonLevelTrigger(SelectedLevel);

					// MaxLevelCompleted only grows; replaying an earlier level never lowers it.
					if (SelectedLevel > PlayerState.MaxLevelCompleted)
					{
						PlayerState.MaxLevelCompleted = SelectedLevel;
						ServiceManager.Analytics.LevelUp(SelectedLevel);
					}

					int stars = GetStarsForCompletedLevel(score, level);
					PlayerState.CompleteLevel(SelectedLevel, score, stars, true);

					// Store information for post-game prompt
					PostGameInfo.stars = stars;
					// Read after CompleteLevel and clamped at 0. Example: 3 stars with a stored
					// previousStarCount of 1 gives 2 new stars, while 2 stars against a stored 3
					// gives 0.
					PostGameInfo.newStars = Mathf.Max(0, stars - PlayerState.GetInt("previousStarCount"));
				}
				else
				{
					// A loss records a score of zero and no stars.
					PlayerState.CompleteLevel(SelectedLevel, 0, 0, false);
					ServiceManager.CRM.CheckLostLevelTrigger(SelectedLevel);
				}

				LevelRecord lr = PlayerState.GetLevelRecord(SelectedLevel);
				ChestType chestRewardType = ChestType.None;
				if (view != null && view.InGameMenu != null)
				{
					// Stays None when there is no view or in-game menu.
					chestRewardType = view.InGameMenu.GetRandomChestReward();
				}

				// track the user ending the level
				ServiceManager.Analytics.RoundEnd(SelectedLevel, signature, result, score, movesLeft, pathStepsRemaining, lr, chestRewardType);

				ExitBoardState(showPost, wonGame);
			}
		}
	}

	static private void initWinStreak()
	{
		// A win-streak game still marked in progress at start-up resets the streak to 0.
		if (WinStreakUtils.IsRecordingWinStreak && PlayerState.IsWinStreakGameInProgress)
		{
			PlayerState.SetWinStreak(0);
		}
	}

	static private void updateWinStreak(int levelNumber, bool wonGame)
	{
		if (WinStreakUtils.IsRecordingWinStreak)
		{
			// Clears the in-progress flag that initWinStreak checks, so a level finished normally
			// never triggers that reset.
			PlayerState.IsWinStreakGameInProgress = false;

			// Example with MaxLevelCompleted 20: winning level 21 adds one and grants rewards, and
			// losing it resets the streak. Replaying level 10 leaves the streak alone on a win and
			// resets it on a loss. When recording is off, any finish resets the streak to 0.
			if (levelNumber == PlayerState.MaxLevelCompleted + 1)
			{
				if (wonGame)
				{
					PlayerState.IncrementWinStreak(1);
					WinStreakUtils.GrantInstantRewards();
				}
				else
				{
					PlayerState.SetWinStreak(0);
				}
			}
			else if (!wonGame)
			{
				PlayerState.SetWinStreak(0);
			}
		}
		else
		{
			PlayerState.SetWinStreak(0);
		}
	}

	private static int GetStarsForCompletedLevel(int score, LevelDefinition levelDef)
	{
		int stars = 0;
		// Without levelDef, stars stays 0 and the final asserts report it; 0 is returned if the
		// asserts don't stop execution.
		Assert.That((levelDef != null), "levelDef is null");
		Assert.That((score >= 0), "Score is negative.");
		if (levelDef != null)
		{
			Assert.That((levelDef.RewardScores.Length >= 3), "levelDef has an invalid number of star tiers: " + levelDef.RewardScores.Length);
			// Any finish earns one star. Tiers 1 and 2 each add one, stopping at the first tier
			// not reached, and tier 0 is never compared. Example: RewardScores {100, 500, 900}
			// give 1 star for 50, 2 for 600 and 3 for 950.
			stars = 1;
			for (int i = 1; i < 3; ++i)
			{
				if (score >= levelDef.RewardScores[i])
				{
					stars++;
				}
				else
				{
					break;
				}
			}
		}
		Assert.That((stars > 0), "Star rating was invalid: " + stars);
		Assert.That((stars <= 3), "Star rating was invalid: " + stars);

		return stars;
	}

	public static void ReturnToSplash()
	{
		GameManager.Shutdown();
		// Cleared after Shutdown, so CheckCleanup and IsShutdown no longer see a pending board.
		_boardKillMe = null;
		UnityEngine.SceneManagement.SceneManager.LoadScene("GameMain");
	}

	public static void RequestReload()
	{
		// Ignored during soak and on the title screen. Otherwise only a flag is set, and
		// CheckReload performs the reload.
		if ((!SoakActive) && (State != GameState.TITLE))
			_requestReload = true;
	}

	public static void CheckReload()
	{
		if (Initialized && _requestReload && !PauseReload)
		{
			// A pending reload waits until the state is WORLD, and PauseReload holds it off
			// regardless of state.
			if (State == GameState.WORLD)
			{
				_requestReload = false;
				// kill the tweens with callbacks
				LeanTween.cancelAll(false);
				MenuManager.PopAll();
				// Order matters: Shutdown clears Initialized and GameStarted, which lets Init
				// rebuild the FSMs and root and lets StartGame take its first-call path.
				CommonStartup.SpawnTitleScreen();
				Shutdown();
				UnloadUnused();
				Init();
				StartGame();
			}
		}
	}

	public static void ReturnToMainMenu()
	{
		// Goes through the properties, so both change events fire. From LIMBO, the State write is
		// dropped.
		GameManager.State = GameState.TITLE;
		GameManager.HUDState = HUDState.NONE;
		MenuManager.PushMenu("MainMenu", true);
	}

	public static void ShutdownBoard(bool keepLoaded = false)
	{
		if (Initialized)
		{
			ServiceManager.AdService.PlayTries = 0;
			SoundManager.StopSFX("hippo_loop");
			SoundManager.StopSting("sting_level_win_loop");

			// Every object under the board root stops its tweens. Pooled game pieces return to the
			// pool and other objects are deactivated. With keepLoaded, the objects named
			// BoardCamera and BoardRoot stay active.
			GameObject go = BoardUtil.BoardRoot;
			if (go != null)
			{
				Util.ForObjectAndChildren(go, delegate (GameObject obj)
				{
					LeanTween.cancel(obj);

					if (!keepLoaded || (obj.name != "BoardCamera" && obj.name != "BoardRoot"))
					{
						if (GameResourceManager.instance != null && GameResourceManager.instance.GamePiecePool.IsSpawned(obj))
						{
							GameResourceManager.instance.GamePiecePool.Despawn(obj, GameResourceManager.instance.gameObject.transform);
						}
						else
						{
							obj.SetActive(false);
						}
					}
				});

				// Without keepLoaded, the root is renamed so lookups of BoardRoot by name, as in
				// CanEnterBoardMode, no longer find it. It is then handed to CheckCleanup for
				// destruction.
				if (!keepLoaded)
				{
					go.name = "BoardRoot_del";
					_boardKillMe = go;
					BoardUtil.ClearRefs();
				}
			}
		}
	}

	public static void Shutdown()
	{
		if (Initialized)
		{
			// Initialized is cleared first, so a repeated call does nothing.
			Initialized = false;
			ShutdownBoard();

			ServiceManager.M3AClient.ConfigChangedEvent.UnRegister(OnConfigChanged);
			ActionFSM.Shutdown();
			WorldFSM.Shutdown();
			TrackManager.Shutdown();
			PlayerManager.Shutdown();
			CameraManager.Shutdown();
			SafariManager.Shutdown();

			if (GameRoot != null)
			{
				GameRoot.name = "GameRoot_del";
				Destroy(GameRoot);
				GameRoot = null;
			}

			// Set through the property while not yet in LIMBO, so the change event fires.
			// Afterwards State stays LIMBO until Init runs.
			State = GameState.LIMBO;
			GameStarted = false;
		}
	}

	// quit pressed
	public static bool OnQuit()
	{
		bool bRes = true;
		// Returns false when no level is selected. Otherwise it returns true, and the game is
		// completed only when both the view and the model exist.
		if (SelectedLevel > 0)
		{
			if (BoardUtil.InGameView != null)
			{
				if (BoardUtil.InGameModel != null)
				{
					// need this in case a user quits while the tap boosters are going
					BoardUtil.InGameView.CompleteGame(false, true);
				}
			}
		}
		else
			bRes = false;

		return bRes;
	}

	public static void NotifyWorldStateChanged()
	{
		ServiceManager.AssetManager.PCManager.CacheNext();
		WorldEventManager.TriggerEvent(WorldEventType.WORLD_STATE_CHANGED);
	}

	public static void SelectNode(MapNode node)
	{
		// The old node loses focus only if it differs from the new one and still holds focus.
		if (SelectedNode != null && SelectedNode != node && SelectedNode.HasFocus())
			SelectedNode.OnLoseFocus();

		SelectedNode = node;
		// A node that refuses focus is not kept, which leaves nothing selected.
		if (node != null)
			if (!node.OnGainFocus())
				SelectedNode = null;
	}

	public static void SelectPrevNode()
	{
	}

	public static void ClearActions()
	{
		if (ActionFSM != null)
			ActionFSM.PopAll();
	}

	public static bool CanJoinClan
	{
		get
		{
			return GameConfig.instance.Mode.ClansEnabled &&
				GameConfig.instance.LevelToJoinClans <= PlayerState.MaxLevelCompleted;
		}
	}

	public static bool CanJam
	{
		get
		{
			// A negative LevelToJamSocial disables the feature regardless of progress.
			return GameConfig.instance.LevelToJamSocial >= 0 &&
				GameConfig.instance.LevelToJamSocial <= PlayerState.MaxLevelCompleted &&
				GameConfig.instance.Mode.JamSocialEnabled;
		}
	}

	public static int MaxPlayableLevel
	{
		get
		{
			// Takes the lower of the two limits; for example, 600 available and 500 resident give
			// 500.
			return Mathf.Min(GameConfig.instance.MaxAvailableLevel, GameConfig.instance.MaxResidentLevel);
		}
	}

	public static int MaxLoadedLevel
	{
		get
		{
			return TrackManager.LastLevel;
		}
	}

	public static int ClampLevelGlobal(int levelNumber)
	{
		return Mathf.Clamp(levelNumber, 1, MaxPlayableLevel);
	}

	public static int ClampLevelLocal(int levelNumber)
	{
		// Keeps the number inside the level range that TrackManager currently holds.
		return Mathf.Clamp(levelNumber, TrackManager.FirstLevel, TrackManager.LastLevel);
	}

	public static void InitPrecaching()
	{
		LANVANIA.AssetManager.PrecacheManager.HasCachePriority = _hasCachePriorityCB;
		// Precaching needs both the config flag and the device quality check.
		LANVANIA.AssetManager.PrecacheManager.EnablePrecaching = GameConfig.instance.Mode.EnablePrecaching && QualityConfig.CanPrecache();
	}

	public static bool _hasCachePriorityCB(int priority)
	{
		// Priority p counts once MaxLevelCompleted is at least p - 1; for example, 9 completed
		// levels admit priorities up to 10.
		return PlayerState.MaxLevelCompleted >= priority - 1;
	}

	static bool _isConfigDirty = false;
	static void OnConfigChanged()
	{
		// The dirty flag is consumed by CheckIfConfigIsDirtyAndUpdate inside StartGame. The reload
		// request is itself ignored during soak or on the title screen.
		_isConfigDirty = true;
		UpdateBundleAdditions();
		ForceUpdate.CheckForceUpdate();
		RequestReload();
	}

	public static void UpdateBundleAdditions()
	{
		if (GameConfig.instance != null && GameConfig.instance.BundleAdditions != null)
		{
			string CLIENT_VERSION = DeviceManager.GetClientVersion();
			BundleOTA[] banks = GameConfig.instance.BundleAdditions;
			for (int i = 0; i < banks.Length; i++)
			{
				// Only entries whose GameVersion string exactly equals the client version are
				// appended.
				if (banks[i].GameVersion == CLIENT_VERSION)
				{
					ServiceManager.AssetManager.AppendBundle(banks[i].Name, banks[i].URL, banks[i].CRC, banks[i].Hash, banks[i].AssetList);
				}
			}
		}
	}

	public static Dictionary<string, string> GetBundleInfo(bool appendRuntime)
	{
		Dictionary<string, string> info = null;
		// The bundled JSON gives the base map, and the resource is unloaded once parsed.
		TextAsset ta = Resources.Load<TextAsset>("BundleConfig");
		if (ta != null)
		{
			info = Util.JsonToDict(ta.text);
			Resources.UnloadAsset(ta);
		}

		if (appendRuntime && GameConfig.instance != null && GameConfig.instance.BundleAdditions != null)
		{
			string CLIENT_VERSION = DeviceManager.GetClientVersion();
			for (int i = 0; i < GameConfig.instance.BundleAdditions.Length; i++)
			{
				BundleOTA b = GameConfig.instance.BundleAdditions[i];
				if (b.GameVersion == CLIENT_VERSION)
				{
					// Runtime entries for this client version override base entries with the same
					// name. Returns null when there is neither a resource nor a matching entry.
					if (info == null)
						info = new Dictionary<string, string>();
					if (info.ContainsKey(b.Name))
						info[b.Name] = b.Keys;
					else
						info.Add(b.Name, b.Keys);
				}
			}
		}

		return info;
	}

	public static bool HasLivesToPlay()
	{
		// Any nonzero count counts as available, and an active happy hour event allows play with
		// no lives at all.
		bool livesAvailable = (DeviceState.GetLives() != 0);
		bool hasHappyHourEvent = (ServiceManager.SocialEventsManager.GetActiveEvent<HappyHourEvent>() != null);
		return (livesAvailable || hasHappyHourEvent);
	}

	private static void CheckIfConfigIsDirtyAndUpdate()
	{
		// Recreates the config once per change notice, then clears the flag.
		if (_isConfigDirty)
		{
			GameConfig.CreateInstance();
			_isConfigDirty = false;
		}
	}

	private static void setInitialLives()
	{
		// Sets the default only when no lives value exists, so later launches keep the stored
		// count.
		if (!DeviceState.HasValue<int>("lives"))
		{
			DeviceState.SetValue("lives", GameConfig.instance.DEFAULT_LIVES_COUNT);
		}
	}

	public static int GetWorldStatus(string name)
	{
		// Returns 0 for unknown names or unfinished worlds, and 1 once MaxLevelCompleted reaches
		// the world's LastLevel.
		int status = 0;

		SafariData data = SafariConfig.GetSafariData(name);
		if (data != null)
		{
			if (PlayerState.MaxLevelCompleted >= data.LastLevel)
			{
				status = 1;
			}
		}

		return status;
	}

	public static bool IsWorldUnlocked(string name)
	{
		// Compares against GetPlayerWorldIndex, so a world beyond an incomplete park reads as
		// locked.
		return GetPlayerWorldIndex() >= SafariManager.GetWorldIndex(name);
	}

	public static bool CanPlayFromPark()
	{
		return (GameConfig.instance.Board.AllowPlayFromSafariPark || ForceAllowPlayFromPark);
	}

	public static bool IsHardLevel(int levelNum)
	{
		// True when the number appears anywhere in HardLevels.
		return !(Array.IndexOf(GameConfig.instance.HardLevels, levelNum) == -1);
	}

	public static void UnloadUnused()
	{
		Resources.UnloadUnusedAssets();
		// force a full Mono heap release
		GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
		// Waiting for finalizers between the two collections lets the second pass collect objects
		// released by finalizers.
		GC.WaitForPendingFinalizers();
		GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
	}

	public static void SkipToNextPark()
	{
		SafariData data = SafariManager.CurrentData;
		// Marks every stage, dialog and achievement of each unlock node in the current park as
		// done. AchievementOverride replaces the node id when it is set.
		foreach (SafariNodeData node in data.UnlockNodes)
		{
			string achievementId = node.UniqueID;
			if (!string.IsNullOrEmpty(node.AchievementOverride))
			{
				achievementId = node.AchievementOverride;
			}

			foreach (SafariNodeStageData stage in node.Stages)
			{
				PlayerState.CompleteParkStep(stage.StageId, true);
			}

			foreach (SafariDialog dlg in node.Dialogs)
			{
				PlayerState.CompleteParkStep(dlg.Id, true);
			}

			PlayerState.ForceCompleteAchievement(achievementId);
			PlayerState.UnlockAnimal(node.AnimalName);

			ServiceManager.Achievement.CollectAchievement(achievementId);
		}

		PlayerState.CompleteParkStep(data.GateUnlockStage.StageId, true);

		// Progress jumps to the park's last level, and leaves are cleared, before the door
		// transition runs.
		PlayerState.MaxLevelCompleted = data.LastLevel;

		PlayerState.DebugClearLeaves();

		if (GameConfig.instance.Mode.RewardForParkUnlock)
		{
			UnlimitedLivesItem giveaway = new UnlimitedLivesItem(GameConfig.instance.UnlimitedLifeRewardForParks);
			PlayerState.AddGameBonus(giveaway, "ParkUnlockReward", false);
		}

		// Index of the current park plus one; the chain below loads that world.
		int newIdx = SafariManager.GetWorldIndex(SafariManager.CurrentData.Name) + 1;

		ActionFSM.Chain(new ActionQueueGateDialogs(true));
		ActionFSM.Chain(new ActionDoorIn(newIdx));
		ActionFSM.Chain(new ActionLoadWorld(newIdx));
		ActionFSM.Chain(new ActionWaitLoading());
		ActionFSM.Chain(new ActionDoorOut(true));
		ActionFSM.Chain(new ActionParkText());
		if (GameConfig.instance.Mode.RewardForParkUnlock)
		{
			ActionFSM.Chain(new ActionMenu("ParkUnlockRewardPopup", GameStateGroup.NONE));
		}
		ActionFSM.Chain(new ActionCheckProgressionEvent());
		ActionFSM.Chain(new ActionQueueSafariDialogs(true));
		ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
		ActionFSM.Chain(new ActionParkNotifyCheck());
		ActionFSM.PushChain(true);

		// Fired after the chain is pushed, when the park's steps and achievements are already
		// recorded.
		WorldEventManager.TriggerEvent(WorldEventType.ACHIEVEMENT_CHECK);
	}

	// This is the unstated automatic engagement with the OS's close
	void OnApplicationQuit()
	{
		// Unity calls this on the GameManager component, such as the one Init adds to a new
		// GameRoot. It removes the Korean, Chinese and Japanese font assets from the localization
		// source.
		LocalizationManager.RemoveAssetFromSource("KoreanFont");
		LocalizationManager.RemoveAssetFromSource("KoreanBoldFont");

		LocalizationManager.RemoveAssetFromSource("ChineseSimpleFont");
		LocalizationManager.RemoveAssetFromSource("ChineseSimpleBoldFont");

		LocalizationManager.RemoveAssetFromSource("ChineseTraditionalFont");
		LocalizationManager.RemoveAssetFromSource("ChineseTraditionalBoldFont");

		LocalizationManager.RemoveAssetFromSource("JapaneseFont");
		LocalizationManager.RemoveAssetFromSource("JapaneseBoldFont");
	}

	private static void trackGameBalance()
	{
		// Gathers lifetime currency, booster, chest and animal counts into one analytics event.
		// Dictionary.Add throws on a repeated key, so every name set must produce distinct keys.
		Dictionary<string, object> stats = new Dictionary<string, object>();
		stats.Add("coins_earned", PlayerState.GetInt("lifetime_bonus_hard_currency"));
		stats.Add("coins_bought", PlayerState.GetInt("lifetime_paid_hard_currency"));
		stats.Add("coins_used", PlayerState.GetInt("lifetime_used_hard_currency"));
		stats.Add("leaves_earned", PlayerState.GetInt("lifetime_soft_currency"));
		stats.Add("leaves_used", PlayerState.GetInt("lifetime_used_soft_currency"));
		stats.Add("total_animals_unlocked", PlayerState.GetUnlockedAnimalCount());
		stats.Add("earned_hat_count", PlayerState.GetInt("earned_hat_count"));
		stats.Add("unique_hat_count", PlayerState.GetInt("unique_hat_count"));

		System.Collections.Generic.IEnumerable<string> nonNoneBoosterNames = System.Enum.GetNames(typeof(BoosterType)).Where(b => b != BoosterType.NONE.ToString()); //Grabs Booster Types that are not 'None'
		// Booster keys are lowercased, while chest names below keep the enum's own casing.
		System.Collections.Generic.IEnumerable<string> boosterLowercase = nonNoneBoosterNames.Select(b => b.ToLower());
		foreach (string boosterType in boosterLowercase)
		{
			stats.Add(boosterType + "_purchased", PlayerState.GetInt("boosters_lifetime." + boosterType + ".purchased"));
			stats.Add(boosterType + "_earned", PlayerState.GetInt("boosters_lifetime." + boosterType + ".bonus"));
			stats.Add(boosterType + "_used", PlayerState.GetInt("boosters_lifetime." + boosterType + ".used"));
			stats.Add(boosterType + "_balance", PlayerState.GetInt("inventory." + boosterType));
		}

		System.Collections.Generic.IEnumerable<string> nonNoneChestNames = System.Enum.GetNames(typeof(ChestType)).Where(b => b != ChestType.None.ToString()); //Grabs Chest Types that are not 'None'
		foreach (string chestType in nonNoneChestNames)
		{
			stats.Add(chestType + "_purchased", PlayerState.GetInt("chests_lifetime." + chestType + ".purchased"));
			stats.Add(chestType + "_earned", PlayerState.GetInt("chests_lifetime." + chestType + ".bonus"));
			stats.Add(chestType + "_opened", PlayerState.GetInt("chests_lifetime." + chestType + ".opened"));
		}

		System.Collections.Generic.IDictionary<string, object> animals = PlayerState.GetValue("animals") as System.Collections.Generic.IDictionary<string, object>;
		System.Collections.Generic.IDictionary<string, object> animalLifetime = PlayerState.GetValue("animals_lifetime") as System.Collections.Generic.IDictionary<string, object>;
		if (animals != null && animalLifetime != null)
		{
			// Union removes duplicates, so an animal present in both maps is added once. These
			// stats are skipped when either map is missing.
			System.Collections.Generic.IEnumerable<string> animalList = animals.Keys.Union(animalLifetime.Keys);
			foreach (string animal in animalList) // Grabs animal types
			{
				stats.Add(animal + "_leaves_spent", PlayerState.GetInt("animals_lifetime." + animal + ".leaves_spent"));
				stats.Add(animal + "_tokens_earned", PlayerState.GetInt("animals_lifetime." + animal + ".tokens_earned"));
				stats.Add(animal + "_tokens_spent", PlayerState.GetInt("animals_lifetime." + animal + ".tokens_spent"));
			}
		}
		stats.Add("winstreak", PlayerState.GetWinStreak());
		stats.Add("favorite", PlayerState.GetFavoriteCreature());

		int worlds = 0;
		if (SafariConfig.instance.WorldList != null)
		{
			// Counting starts at index 1, so the first world is never included in the park count.
			for (int i = 1; i < SafariConfig.instance.WorldList.Count; i++)
			{
				if (SafariConfig.instance.WorldList[i].IsUnlocked())
				{
					worlds++;
				}
			}
		}
		stats.Add("park", worlds);

		ServiceManager.Analytics.GameBalance(stats);
	}

}
