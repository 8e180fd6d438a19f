/*
 * BoardStartupManager steps a level through its opening sequence, from waiting on dependencies to
 * a playable board. AdvanceState moves a static state one step along the enum and runs that step's
 * entry work. Some entry methods advance again at once. Others leave the state in place until
 * Update's polling, an event or another caller advances it. The state and two flags are static, so
 * they are shared by every caller and reset by Awake each time a manager is created.
 */
using System;
using UnityEngine;

public class BoardStartupManager : MonoBehaviour
{
    /// <summary>
    /// Order matters: AdvanceState increments the value, so the declaration order is the order in
    /// which steps run, and PLAY_BOARD must stay last.
    /// </summary>
    public enum BoardStartupState
    {
        WAIT_DEPENDENCIES = 0,
        LOAD_AND_POPULATE,
        FINISH_LOADING,
        PREVIEW_BOARD,
        LUCKY_CHEST,
        PRE_TUTORIAL,
        WAIT_SETTLE,
        PRE_GAME_GIFTS,
        SHOW_TUTORIAL,
        POST_TUTORIAL,
        PLAY_BOARD,
    }

    private static BoardStartupState _state;
    /// <summary>
    /// These two flags form a handshake between the BOARD_ANIMAL_RETURNED event and the
    /// PRE_GAME_GIFTS step; whichever happens second hands out the gifts.
    /// </summary>
    private static bool _mapAnimalAppeared;
    private static bool _pregamePlayed;

    /// <summary>
    /// Resets the shared static state for a new level and starts the LoadLevel timer that Update
    /// stops after loading.
    /// </summary>
    private void Awake()
    {
        WorldEventManager.RegisterForEvent(WorldEventType.BOARD_ANIMAL_RETURNED, mapAnimalHasAppeared);
        _mapAnimalAppeared = false;
        _pregamePlayed = false;
        _state = BoardStartupState.WAIT_DEPENDENCIES;
        ProfileTimer.StartTimer("LoadLevel");
    }

    private void OnDestroy()
    {
        WorldEventManager.UnRegisterForEvent(WorldEventType.BOARD_ANIMAL_RETURNED, mapAnimalHasAppeared);
    }

    public static BoardStartupState GetState()
    {
        return _state;
    }

    public static bool IsPlayable()
    {
        return GetState() == BoardStartupState.PLAY_BOARD;
    }

    public static bool IsPostTutorial()
    {
        return _state == BoardStartupState.POST_TUTORIAL;
    }

    /// <summary>
    /// Does nothing while the level editor is active. Below PLAY_BOARD it steps forward once and
    /// runs the new state's entry action. Entry actions may call back into this method, so several
    /// steps can pass in one call. Once at PLAY_BOARD, further calls only put the board model back
    /// to AWAITING_MOVE.
    /// </summary>
    public static void AdvanceState()
    {
        if (LevelEditor.LevelEditorController.Active)
        {
            return;
        }
        if (_state < BoardStartupState.PLAY_BOARD)
        {
            _state++;
            switch (_state)
            {
                case BoardStartupState.WAIT_DEPENDENCIES:
                    break;
                case BoardStartupState.LOAD_AND_POPULATE:
                    LoadAndPopulate();
                    break;
                case BoardStartupState.FINISH_LOADING:
                    break;
                case BoardStartupState.PREVIEW_BOARD:
                    PreviewBoard();
                    break;
                case BoardStartupState.LUCKY_CHEST:
                    ShowLuckyChest();
                    break;
                case BoardStartupState.PRE_TUTORIAL:
                    PreTutorial();
                    break;
                case BoardStartupState.WAIT_SETTLE:
                    // Update leaves WAIT_SETTLE only once the board reports its blocks falling:
                    // StartBoard's balance, BALANCING_SWAP_LAYER.
                    if (BoardUtil.BoardModel != null)
                    {
                        BoardUtil.BoardModel.StartBoard();
                    }
                    break;
                case BoardStartupState.PRE_GAME_GIFTS:
                    GivePreGameBoosterGifts();
                    break;
                case BoardStartupState.SHOW_TUTORIAL:
                    WorldEventManager.TriggerEvent(WorldEventType.BOARD_TUTORIAL_STATE, null);
                    ShowTutorial();
                    break;
                case BoardStartupState.POST_TUTORIAL:
                    PostTutorial();
                    break;
                case BoardStartupState.PLAY_BOARD:
                    PlayBoard();
                    break;
                default:
                    Log.Warning(typeof(BoardStartupManager), "Invalid BoardStartupManager state.");
                    break;
            }
        }
        else if (BoardUtil.BoardModel != null)
        {
            BoardUtil.BoardModel.MyState = BoardModel.BoardState.AWAITING_MOVE;
        }
    }

    /// <summary>
    /// Polls the three waiting states and advances each one only when its conditions hold.
    /// FINISH_LOADING needs the board view populated, boosters ready and the asset manager idle. It
    /// also ends the LoadLevel timer and reports load end for the level number.
    /// </summary>
    private void Update()
    {
        if (_state == BoardStartupState.WAIT_DEPENDENCIES && InGameRoot.instance != null && TutorialManager.instance != null && GameResourceManager.instance != null && GameResourceManager.instance.IsReady && InGameRoot.CurrentLevelSelection != null)
        {
            AdvanceState();
        }
        if (_state == BoardStartupState.FINISH_LOADING && BoardUtil.BoardView != null && BoardUtil.BoardView.IsPopulated && BoosterController.instance != null && BoosterController.instance.IsReady && !ServiceManager.AssetManager.IsBusy())
        {
            if (BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyLevelDefinition != null)
            {
                ProfileTimer.StopTimer("LoadLevel");
                ServiceManager.Analytics.AppItemLoadEnd(BoardUtil.InGameModel.MyLevelDefinition.LevelNumber);
            }
            AdvanceState();
        }
        if (_state == BoardStartupState.WAIT_SETTLE && BoardUtil.BoardModel != null && BoardUtil.BoardModel.MyState == BoardModel.BoardState.BALANCING_SWAP_LAYER)
        {
            AdvanceState();
        }
    }

    private static void LoadAndPopulate()
    {
        if (InGameRoot.instance != null)
        {
            InGameRoot.instance.InitFromLevelName(InGameRoot.CurrentLevelSelection);
        }
    }

    /// <summary>
    /// Unregisters itself, so only the first animal-returned event counts. It gives gifts only if
    /// the PRE_GAME_GIFTS step was already reached and held back waiting for this event.
    /// </summary>
    private void mapAnimalHasAppeared(object param)
    {
        WorldEventManager.UnRegisterForEvent(WorldEventType.BOARD_ANIMAL_RETURNED, mapAnimalHasAppeared);
        _mapAnimalAppeared = true;
        if (_pregamePlayed)
        {
            GivePreGameBoosterGifts();
        }
    }

    /// <summary>
    /// Wires the board model into the tutorial and booster controllers and starts the reveal. It
    /// does not advance, so PREVIEW_BOARD holds until another caller moves on.
    /// </summary>
    private static void PreviewBoard()
    {
        if (TutorialManager.instance != null)
        {
            TutorialManager.instance.MyBoardModel = BoardUtil.BoardModel;
        }
        if (BoosterController.instance != null)
        {
            BoosterController.instance.Board = BoardUtil.BoardModel;
            BoosterController.instance.RegisterForEvents();
        }
        if (BoardUtil.BoardView != null && !GameManager.IsReplay)
        {
            BoardUtil.BoardView.HideActiveClouds();
        }
        if (BoardUtil.InGameView != null)
        {
            BoardRevealEffect.DoReveal();
            BoardUtil.InGameView.BoardPreview();
        }
    }

    /// <summary>
    /// Advances at once in replays, or when there is no trophy highlight and the cloud highlight
    /// reports a duration of 0. Because that advance comes before the BOARD_START and
    /// LEVEL_INTRO_READY events, StartBoard for WAIT_SETTLE runs before those events fire. With no
    /// board view, nothing happens and the state stays.
    /// </summary>
    private static void PreTutorial()
    {
        if (BoardUtil.BoardView != null)
        {
            if (!GameManager.IsReplay)
            {
                if (!BoardUtil.BoardView.HighlightTrophy() && BoardUtil.BoardView.HighlightClouds(true) == 0f)
                {
                    AdvanceState();
                }
            }
            else
            {
                AdvanceState();
            }
            if (BoardUtil.BoardModel != null)
            {
                WorldEventManager.TriggerEvent(WorldEventType.BOARD_START, null);
            }
            WorldEventManager.TriggerEvent(WorldEventType.LEVEL_INTRO_READY, null);
        }
    }

    /// <summary>
    /// Starts the tutorial without advancing; SHOW_TUTORIAL holds until another caller advances.
    /// </summary>
    private static void ShowTutorial()
    {
        if (BoardUtil.BoardView != null)
        {
            BoardUtil.BoardView.StartTutorial();
        }
    }

    /// <summary>
    /// In companion mode it shows highlights and waits; otherwise it moves straight on. With no
    /// view or model it returns and the sequence stays in POST_TUTORIAL.
    /// </summary>
    private static void PostTutorial()
    {
        if (BoardUtil.BoardView == null || BoardUtil.BoardModel == null)
        {
            return;
        }
        if (BoardUtil.BoardModel.CompanionModeActive)
        {
            BoardUtil.BoardView.DoShoeAndPathHighlights();
        }
        else
        {
            AdvanceState();
        }
    }

    /// <summary>
    /// Picks a chest unless soak mode is on or the player has a node chest for this level. A low
    /// lucky chest in the pregame inventory forces the low tier; otherwise the gacha service
    /// chooses. If a popup is shown, the state waits here; in every other case it advances at once.
    /// </summary>
    private static void ShowLuckyChest()
    {
        bool chestShown = false;
        bool hasNodeChest = false;
        if (!GameManager.SoakActive)
        {
            if (BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyLevelDefinition != null && PlayerManager.LocalPlayer != null)
            {
                hasNodeChest = PlayerManager.LocalPlayer.HasNodeChest(BoardUtil.InGameModel.MyLevelDefinition.LevelNumber);
            }
            if (!hasNodeChest)
            {
                bool hasLowLuckyChest = false;
                if (BoardUtil.BoardModel != null && GameManager.PregameInventory.Count > 0)
                {
                    foreach (PregameItemType item in GameManager.PregameInventory)
                    {
                        if (item == PregameItemType.PregameLowLuckyChest)
                        {
                            hasLowLuckyChest = true;
                            break;
                        }
                    }
                }
                ChestType chestType = ChestType.None;
                if (hasLowLuckyChest)
                {
                    chestType = ChestType.ChestLowTier;
                }
                else
                {
                    RandomChestCategory randomChest = ServiceManager.GachaService.GetRandomChest();
                    if (randomChest != null)
                    {
                        chestType = randomChest.Type;
                    }
                }
                if (chestType != ChestType.None && BoardUtil.InGameView != null)
                {
                    InGameMenuController inGameMenu = BoardUtil.InGameView.InGameMenu;
                    if (inGameMenu != null)
                    {
                        chestShown = true;
                        inGameMenu.ShowRandomChestPopup(chestType);
                    }
                }
            }
        }
        if (!chestShown)
        {
            AdvanceState();
        }
    }

    /// <summary>
    /// Always disables boosters and marks the pregame step as reached, but returns early until the
    /// animal has appeared. An inventory that holds only a low lucky chest advances directly, since
    /// that item was used at LUCKY_CHEST. Otherwise win-streak actions are applied and the
    /// inventory is cleared. The state then advances after the delay those actions return. An empty
    /// inventory or missing board advances immediately.
    /// </summary>
    public static void GivePreGameBoosterGifts()
    {
        if (BoosterController.instance != null)
        {
            BoosterController.instance.DisableBoosters();
        }
        _pregamePlayed = true;
        if (!_mapAnimalAppeared)
        {
            return;
        }
        ServiceManager.ClanGiftingService.AwardPreGameGift();
        if (BoardUtil.BoardModel != null && GameManager.PregameInventory.Count > 0)
        {
            if (GameManager.PregameInventory.Count == 1 && GameManager.PregameInventory[0] == PregameItemType.PregameLowLuckyChest)
            {
                AdvanceState();
            }
            else
            {
                float delay = BoardUtil.BoardModel.DoWinStreakActionsToBoard(GameManager.PregameInventory);
                GameManager.PregameInventory.Clear();
                LeanTween.delayedCall(BoardUtil.BoardRoot, delay, () =>
                {
                    AdvanceState();
                });
            }
        }
        else
        {
            AdvanceState();
        }
    }

    /// <summary>
    /// Marks boosters ready and, when a board model exists, sets it PLAYABLE and fires
    /// BOARD_PLAYABLE.
    /// </summary>
    private static void PlayBoard()
    {
        if (BoosterController.instance != null)
        {
            BoosterController.instance.SetAllBoardReady(isReady: true);
        }
        if (BoardUtil.BoardModel != null)
        {
            BoardUtil.BoardModel.TopState = BoardModel.TopBoardState.PLAYABLE;
            WorldEventManager.TriggerEvent(WorldEventType.BOARD_PLAYABLE, null);
        }
    }
}
