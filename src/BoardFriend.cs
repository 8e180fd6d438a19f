/*
 * Connects the companion character view to board and world events. In Awake it gives the view the
 * 'tortoise' prefab name and the character and trophy columns. Once the view reports a spawn, it
 * subscribes to companion steps, rival moves, shoe pickups, pitfalls, the level intro, purchased
 * moves and focal shifts. Each step moves block views between tiles and hands the view a duration
 * and a count of steps ahead, and the view's completion event ends the walk and celebrates a
 * finished goal. Each frame, taps become pokes and game over can declare defeat.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardFriend : MonoBehaviour
{
    #region Members
    /// <summary>
    /// Must be assigned before Awake; while it is null, nothing is registered and Update does
    /// nothing.
    /// </summary>
    public BoardCharacterView _view;
    /// <summary>
    /// Read through BoardUtil on every access, so it follows the current board and may be null.
    /// </summary>
    BoardModel _boardModel
    {
        get
        {
            return BoardUtil.BoardModel;
        }
    }
    InGameView _inGameView
    {
        get
        {
            return BoardUtil.InGameView;
        }
    }
    #endregion Members
    #region Unity
    /// <summary>
    /// Only view events are registered here; board and world events wait for the view's spawn
    /// event, so steps are handled only after the animal load has answered.
    /// </summary>
    private void Awake()
    {
        if (_view != null)
        {
            _view.SpawnedEvent.Register(onSpawned);
            _view.DespawnedEvent.Register(onDespawned);
            _view.AnimationCompletedEvent.Register(onStepAnimationComplete);

            if (_boardModel != null)
            {
                _view.Init("tortoise", _boardModel.GetCompanionLocation().x, _boardModel.GetCompanionTrophyLocation().x);
            }
        }
    }

    /// <summary>
    /// Unregisters through onDespawned as well, since the object can be destroyed without its view
    /// despawning.
    /// </summary>
    private void OnDestroy()
    {
        onDespawned();
        StopAllCoroutines();
        LeanTween.cancel(gameObject);
    }

    private void Update()
    {
        if (_view != null)
        {
            if (ModeInputUtils.IsTouchUp(transform))
            {
                _view.Poke("turtle_tap");
            }

            // Checked every frame in the game-over state, so DeclareDefeat keeps re-setting the
            // same bool while a loss holds.
            if (_boardModel != null && 
                _boardModel.TopState == BoardModel.TopBoardState.GAMEOVER && 
                shouldDeclareDefeat())
            {
                _view.DeclareDefeat();
            }
        }
    }

    #endregion Unity

    #region Methods
    /// <summary>
    /// Board and world events are subscribed only when a board model exists.
    /// </summary>
    private void onSpawned()
    {
        if (_boardModel != null)
        {
            _boardModel.RegisterForAdvanceCompanionEvent(onStep);
            _boardModel.ShoeReceivedEvent.Register(onShoeCollected);
            _boardModel.RegisterForAdvanceRivalEvent(onRivalAdvance);
            _boardModel.RivalStepAddedEvent.Register(onMatchMade);
            _boardModel.PitfallEvent.Register(onPitfall);
            WorldEventManager.RegisterForEvent(WorldEventType.LEVEL_INTRO_READY, onIntroReady);
            WorldEventManager.RegisterForEvent(WorldEventType.MOVES_PURCHASED, onMovesPurchased);
            WorldEventManager.RegisterForEvent(WorldEventType.FOCAL_SHIFT_ENDED, onFocalPointShift);
        }

        if(BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyInfinitePathTracker != null)
        {
            BoardUtil.InGameModel.InfinitePathGoalCompletedEvent.Register(onInfinitePathGoalCompleted);

            // When boards have already been cleared, the intro plays at once; onIntroReady also
            // unregisters itself, so a later intro event does not replay it.
            if (BoardUtil.InGameModel.MyInfinitePathTracker.BoardsCleared > 0)
                onIntroReady(null);
        }
    }

    /// <summary>
    /// World events are unregistered even without a board model, unlike board events.
    /// </summary>
    private void onDespawned()
    {
        if (_boardModel != null)
        {
            _boardModel.UnregisterForAdvanceCompanionEvent(onStep);
            _boardModel.ShoeReceivedEvent.UnRegister(onShoeCollected);
            _boardModel.UnregisterForAdvanceRivalEvent(onRivalAdvance);
            _boardModel.RivalStepAddedEvent.UnRegister(onMatchMade);
            _boardModel.PitfallEvent.UnRegister(onPitfall);
        }

        WorldEventManager.UnRegisterForEvent(WorldEventType.LEVEL_INTRO_READY, onIntroReady);
        WorldEventManager.UnRegisterForEvent(WorldEventType.MOVES_PURCHASED, onMovesPurchased);
        WorldEventManager.UnRegisterForEvent(WorldEventType.FOCAL_SHIFT_ENDED, onFocalPointShift);

        if(BoardUtil.InGameModel != null)
        {
            BoardUtil.InGameModel.InfinitePathGoalCompletedEvent.UnRegister(onInfinitePathGoalCompleted);
        }
    }

    private void onInfinitePathGoalCompleted()
    {

    }

    private void onIntroReady(object param)
    {
        // Unregisters itself so the intro plays at most once per registration.
        WorldEventManager.UnRegisterForEvent(WorldEventType.LEVEL_INTRO_READY, onIntroReady);

        if (_view != null)
        {
            _view.PlayIntro();
        }
    }

    private void onMovesPurchased(object param)
    {
        if (_view != null)
        {
            // Clears the scared pose before the moves-purchased reaction.
            _view.SetScaredToLose(false);
            _view.PlayMovesPurchased();
        }
    }

    private void onShoeCollected()
    {
        if (_view != null)
        {
            _view.PlayShoeCollected();
        }
    }

    /// <summary>
    /// Only the scared check is used; the path and coordinates are ignored.
    /// </summary>
    private void onRivalAdvance(List<Vector2Int> path, int x1, int y1, int x2, int y2, int stepsLeft, bool blocked)
    {
        if (_view != null)
        {
            _view.PlayRivalAdvance(isScaredToLose());
        }
    }

    private void onFocalPointShift(object param)
    {
        if (_view != null)
        {
            _view.PlayFocalShift(_boardModel.GetCompanionLocation());
        }
    }

    /// <summary>
    /// Each added rival step counts as activity and restarts the view's sleep timer.
    /// </summary>
    private void onMatchMade()
    {
        if (_view != null)
        {
            _view.WakeUp();
        }
    }

    private void onPitfall(bool fallenIn)
    {
        if (_view != null)
        {
            if (fallenIn)
            {
                _view.PitfallIn();
            }
            else
            {
                _view.PitfallOut();
            }
        }
    }

    private void onStep(List<Vector2Int> path, int x1, int y1, int x2, int y2, int stepsLeft, bool blocked)
    {
        // The configured duration is divided by 1.5 when the companion takes more than one step,
        // matching the 1.5 Animator speed the view sets then. Example: 0.3 s becomes 0.2 s.
        float moveSeconds = GameConfig.instance.Board.CompanionMoveSeconds;

        if (_view != null && _boardModel != null)
        {
            TileView tileView1 = BoardCharacterUtils.GetTile(_inGameView, x1, y1);
            TileView tileView2 = BoardCharacterUtils.GetTile(_inGameView, x2, y2);

            if (_boardModel.TotalCompanionSteps > 1)
                moveSeconds /= 1.5f;

            // Runs before AnimateStep so tile records and the companion's position are updated
            // before the view offsets and tweens its creature.
            BoardCharacterUtils.MoveBlock(tileView1, tileView2, blocked, moveSeconds);
            // Zero or fewer steps left marks the last step, whose tween completion raises the
            // view's completion event.
            bool isLastStep = stepsLeft <= 0;
            int stepsLeftInDirection = 0;

            // Blocked steps animate with zero steps ahead. Otherwise the straight run along the
            // path is capped by the steps remaining: a path allowing 4 straight steps with
            // stepsLeft 2 gives 2.
            if (!blocked)
            {
                int actualStepsLeftInDirection =
                   BoardCharacterUtils.GetStepsLeftInDirectionOnPath(path, x1, y1, x2, y2);
                stepsLeftInDirection = Mathf.Min(actualStepsLeftInDirection, stepsLeft);
            }

            // True when the companion's column is at or left of the trophy's column; AnimateStep
            // receives it as isLeftOfTrophy.
            bool isTrophyLeftOfCharacter = _boardModel.GetCompanionLocation().x <= _boardModel.GetCompanionTrophyLocation().x;

            _view.AnimateStep(
                tileView1.transform.position,
                tileView2.transform.position,
                stepsLeftInDirection,
                moveSeconds,
                blocked,
                isLastStep,
                isTrophyLeftOfCharacter);

            // Poses are set after the step starts; both calls also mark the view as sleeping.
            _view.SetDetermined(isDetermined());
            _view.SetScaredToLose(isScaredToLose());
        }
    }

    private void onStepAnimationComplete()
    {
        if (_view != null && _boardModel != null)
        {
            _view.EndAnim(_boardModel.GetCompanionLocation().x);

            // Celebrates only when the companion goal is complete at the moment the step animation
            // ends.
            bool didGetShoe = _inGameView != null && _inGameView.MyInGameModel.MyBoardModel.CompanionGoalComplete;

            if (didGetShoe)
            {
                _view.Celebrate();
            }
        }
    }

    /// <summary>
    /// A loss means the rival reached its exit, or no moves are left with the companion goal
    /// unfinished. It returns false when the moves model cannot be reached, even if the rival has
    /// arrived.
    /// </summary>
    private bool shouldDeclareDefeat()
    {
        bool isLoss = false;
        bool isCompanionInSquare = _boardModel.RivalExitReached;

        if (_inGameView != null && _inGameView.MyInGameModel != null && _inGameView.MyInGameModel.MyMovesModel != null)
        {
            bool isAnimalOutOfMoves = _inGameView.MyInGameModel.MyMovesModel.MovesLeft == 0;
            bool isGoalComplete = _boardModel.CompanionGoalComplete;

            isLoss = (isCompanionInSquare || (!isGoalComplete && isAnimalOutOfMoves));
        }

        return isLoss;
    }

    /// <summary>
    /// Never scared while determined. In PATH mode the character is scared at 5 or fewer moves
    /// left, and in RACE mode when the rival is 3 or fewer tiles from its goal. Example: PATH with
    /// 5 moves left is scared at 3 steps from the goal, but not at 1 step, where it is determined
    /// instead.
    /// </summary>
    private bool isScaredToLose()
    {
        bool isScaredToLose = false;

        if (!isDetermined())
        {
            BoardModel boardModel = _boardModel;

            if (boardModel != null && _inGameView != null && _inGameView.MyInGameModel != null && _inGameView.MyInGameModel.MyMovesModel != null)
            {
                MovesModel movesModel = _inGameView.MyInGameModel.MyMovesModel;

                if (boardModel.MyCompanionMode == BoardModel.CompanionMode.PATH && movesModel.MovesLeft <= 5)
                {
                    isScaredToLose = true;
                }
                else if (boardModel.MyCompanionMode == BoardModel.CompanionMode.RACE && boardModel.GetRivalTilesFromGoal() <= 3)
                {
                    isScaredToLose = true;
                }
            }
        }

        return isScaredToLose;
    }

    /// <summary>
    /// True only at exactly one step from the goal; zero steps does not count.
    /// </summary>
    private bool isDetermined()
    {
        bool result = false;

        if (_boardModel != null && _boardModel.CompanionStepsFromGoal() == 1)
        {
            result = true;
        }

        return result;
    }

    #endregion //methods
}
