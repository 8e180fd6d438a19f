/*
 * Runs a level in progress on top of a BoardModel. It builds goal trackers from the level
 * definition and steps through focal points, which are sub-areas of the board that may carry their
 * own goals. After each board balance it decides whether to wait for the next move, enter the next
 * area, end on goals met, or end on moves exhausted. InitFromBoardModel or InitFromNewBoard must
 * run first, since they attach the private handlers to board events; UnregisterForEvents detaches
 * them. Goal completion and force coaching go out as events, and _currentFocalPoint links
 * InitNextFocalPoint to OnBalanceDone.
 */
using System;
using System.Collections.Generic;

public class InGameModel
{
    public BoardFocalPointModel MyFocalPoint;
    public int TotalFocalPoints;
    public const float SHIFT_BOARD_TIME = 2.00f;

    /// <summary>
    /// Rebuilt by SetupCoachingConditions to hold only the conditions that apply to the current
    /// level number, then checked every time the board reaches AWAITING_MOVE.
    /// </summary>
    private List<CoachingCondition> _coachingConditions;
    /// <summary>
    /// Makes StartForceCoaching raise its event once; a valid swap or StopForceCoaching clears the
    /// flag so it can fire again.
    /// </summary>
    private bool _isForceCoachingInProgress;
    /// <summary>
    /// Counts invalid swaps since the last valid one, since OnValidSwap resets it to zero, and is
    /// handed to each coaching check.
    /// </summary>
    private int _numInvalidSwaps;

    /// <summary>
    /// Index of the next focal point to enter, not the one in play: InitNextFocalPoint reads it and
    /// then increments it. With 3 points it is 1 after entering the first, and at 3 no areas
    /// remain.
    /// </summary>
    private int _currentFocalPoint;

    private BoardModel _myBoardModel;
    public BoardModel MyBoardModel
    {
        get { return _myBoardModel; }
        set { _myBoardModel = value; }
    }

    private ScoreModel _myScoreModel;
    public ScoreModel MyScoreModel
    {
        get { return _myScoreModel; }
        set { _myScoreModel = value; }
    }

    private MovesModel _myMovesModel;
    public MovesModel MyMovesModel
    {
        get { return _myMovesModel; }
        set { _myMovesModel = value; }
    }

    public LevelDefinition MyLevelDefinition;

    private GoalTrackerModel[] _goalTrackers;
    public GoalTrackerModel[] GoalTrackers
    {
            get { return _goalTrackers; }
        set { _goalTrackers = value; }
    }

    /// <summary>
    /// Replaced only when an entered focal point has non-null Goals; entering a point without goals
    /// leaves the previous array in place.
    /// </summary>
    private GoalTrackerModel[] _focalPointGoalTrackers;
    public GoalTrackerModel[] FocalPointGoalTrackers
    {
        get { return _focalPointGoalTrackers; }
        set { _focalPointGoalTrackers = value; }
    }

    public InfinitePathTracker MyInfinitePathTracker;

    private ResourceTrackerModel[] _resourceTrackers;
    public ResourceTrackerModel[] ResourceTrackers
    {
        get { return _resourceTrackers; }
        set { _resourceTrackers = value; }
    }

    #region Events
    /// <summary>
    /// GoalCompletedEvent is raised by HandleGoalsMet and InfinitePathGoalCompletedEvent by
    /// handleInfinitePathFinish, each after the board's TopState has been set.
    /// </summary>
    public LANVANIAEvent GoalCompletedEvent = new LANVANIAEvent();
    public LANVANIAEvent InfinitePathGoalCompletedEvent = new LANVANIAEvent();
    public void RegisterForGoalsCompletedEvent(LANVANIAEvent.EventHandler handler)
    {
        GoalCompletedEvent.Register(handler);
    }
    public void UnregisterForGoalsCompletedEvent(LANVANIAEvent.EventHandler handler)
    {
        GoalCompletedEvent.UnRegister(handler);
    }

    public delegate void rivalFinishedEventHandler();
    /// <summary>
    /// This event and the private events below start with an empty delegate, so they can be invoked
    /// with no subscribers and no null check.
    /// </summary>
    private event rivalFinishedEventHandler _rivalFinishedEvent = delegate { };
    public void RegisterForRivalFinishedEvent(rivalFinishedEventHandler handler)
    {
        _rivalFinishedEvent += handler;
    }
    public void UnregisterForRivalFinishedEvent(rivalFinishedEventHandler handler)
    {
        _rivalFinishedEvent -= handler;
    }

    public delegate void goalsChangedHandler();
    private event goalsChangedHandler _goalsChangedEvent = delegate { };
    public void RegisterForGoalsChangedEvent(goalsChangedHandler handler)
    {
        _goalsChangedEvent += handler;
    }
    public void UnregisterForGoalsChangedEvent(goalsChangedHandler handler)
    {
        _goalsChangedEvent -= handler;
    }

    public delegate void GoToFocalPointHandler();
    private event GoToFocalPointHandler _goToFocalPointEvent = delegate { };
    public void RegisterForGoToFocalPointEvent(GoToFocalPointHandler handler)
    {
        _goToFocalPointEvent += handler;
    }
    public void UnregisterForGoToFocalPointEvent(GoToFocalPointHandler handler)
    {
        _goToFocalPointEvent -= handler;
    }

    public delegate void ForceCoachingEventHandler();
    private event ForceCoachingEventHandler _forceCoachingEvent = delegate { };
    public void RegisterForForceCoachingEvent(ForceCoachingEventHandler handler)
    {
        _forceCoachingEvent += handler;
    }
    public void UnregisterForForceCoachingEvent(ForceCoachingEventHandler handler)
    {
        _forceCoachingEvent -= handler;
    }
    #endregion

    /// <summary>
    /// Creates one tracker per level goal, in the same order as MyLevelDefinition.Goals, then gives
    /// the whole array to the board. With zero goals the array is empty.
    /// </summary>
    private void SetupGoalTrackers()
    {
        GoalTrackers = new GoalTrackerModel[MyLevelDefinition.Goals.Length];
        for (int i = 0; i < MyLevelDefinition.Goals.Length; ++i)
        {
            GoalTrackers[i] = new GoalTrackerModel(this, MyLevelDefinition.Goals[i]);
        }
        MyBoardModel.UpdateGoalTrackers(GoalTrackers);
    }

    /// <summary>
    /// Builds a fresh tracker array for the entered area's goals, then has the board recount goals
    /// against it.
    /// </summary>
    public void SetupFocalGoalTrackersFromGoals(Goal[] goals)
    {
        FocalPointGoalTrackers = new GoalTrackerModel[goals.Length];
        for (int i = 0; i < goals.Length; ++i)
        {
            FocalPointGoalTrackers[i] = new GoalTrackerModel(this, goals[i]);
        }
        MyBoardModel.CountGoals();
    }

    /// <summary>
    /// Has three outcomes. With focal points left, it enters the next one. With a focal point list
    /// but no points left, it goes to HandleGoalsMet; a non-null empty list also takes that branch.
    /// With no list at all, the board stays whole and goes straight to AWAITING_MOVE.
    /// </summary>
    public void InitNextFocalPoint(bool first = false)
    {
        if (MyLevelDefinition.FocalPoints != null)
        {
            if (MyLevelDefinition.FocalPoints.Count > 0 && _currentFocalPoint < MyLevelDefinition.FocalPoints.Count)
            {
                MyFocalPoint = MyLevelDefinition.FocalPoints[_currentFocalPoint];
                // Receives the index before the increment, which is the index of the area being
                // entered.
                MyBoardModel.SendBlocksToNextArea(_currentFocalPoint);
                ++_currentFocalPoint;
                // With 3 points, entering index 2 raises the counter to 3, so isLastPoint is true
                // and companion mode is set up for the final area.
                bool isLastPoint = _currentFocalPoint >= MyLevelDefinition.FocalPoints.Count;

                // The arguments are x start, x end, y start, y end. A point at (4,0) with width 5
                // and height 9 gives x 4 to 9 and y 0 to 9.
                MyBoardModel.SetActiveBoardArea(MyFocalPoint.Point.x, MyFocalPoint.Point.x + MyFocalPoint.Width, MyFocalPoint.Point.y, MyFocalPoint.Point.y + MyFocalPoint.Height);
                MyBoardModel.RecountOnBoardForSpecialSpawners();
                MyBoardModel.SetupCompanionModeForActiveArea(isLastPoint);
                MyBoardModel.InitTimedBlockManagerData(); 
                if (MyBoardModel.HippoModeMgr != null)
                {
                    // Merges the board's animal managers into the focal point's manager. A type
                    // the point lacks is added with the board's entry. A type it already has keeps
                    // its own entry but takes the board's spawner mode and spawns.
                    foreach (var animalType in MyBoardModel.HippoModeMgr.AnimalManagerDict.Keys)
                    {
                        if (!MyFocalPoint.HippoModeMgr.AnimalManagerDict.ContainsKey(animalType))
                        {
                            MyFocalPoint.HippoModeMgr.AnimalManagerDict.Add(animalType,
                                MyBoardModel.HippoModeMgr.AnimalManagerDict[animalType]);
                        }
                        else
                        {
                            MyFocalPoint.HippoModeMgr.AnimalManagerDict[animalType].NumberedSpawnerMode =
                                MyBoardModel.HippoModeMgr.AnimalManagerDict[animalType].NumberedSpawnerMode;
                            MyFocalPoint.HippoModeMgr.AnimalManagerDict[animalType].AnimalSpawns =
                                MyBoardModel.HippoModeMgr.AnimalManagerDict[animalType].AnimalSpawns;
                        }
                    }
                    // After the merge, the focal point's manager becomes the board's active one.
                    MyBoardModel.HippoModeMgr = MyFocalPoint.HippoModeMgr;
                }

                MyBoardModel.SetObjectWeightForFocalPoint(MyFocalPoint.ObjectiveWeight);
                if (MyFocalPoint.Goals != null)
                {
                    SetupFocalGoalTrackersFromGoals(MyFocalPoint.Goals.ToArray());
                }
                //if you arent first, shift the board, and let the visualBoard handle the rest;
                if (!first && MyBoardModel != null)
                {
                    // The state is set to SHIFTING before the event fires, so handlers already see
                    // the board as shifting.
                    MyBoardModel.MyState = BoardModel.BoardState.SHIFTING;
                    _goToFocalPointEvent();
                }
            }
            else
            {
                // All previous goals have been met, we resolve any ice on the board (in several steps),
                // while out of any specific board area.
                HandleGoalsMet();
            }
        }
        else
        {
            MyBoardModel.SetObjectWeightForFocalPoint(null);
            MyBoardModel.SetupCompanionModeForActiveArea(true);
            MyBoardModel.MyState = BoardModel.BoardState.AWAITING_MOVE;
        }
    }

    /// <summary>
    /// True only for more than one focal point; a level with a single focal point does not count as
    /// large.
    /// </summary>
    public bool IsLargeBoard()
    {
        bool ret = false;
        if (MyLevelDefinition.FocalPoints != null && MyLevelDefinition.FocalPoints.Count > 1)
            ret = true;
        return ret;
    }

    /// <summary>
    /// Nothing else happens while ResolveIce returns true. The generator, spawner, gateway,
    /// power-up and game-over steps run only on a call where it returns false.
    /// </summary>
    private void HandleGoalsMet()
    {
        if (!MyBoardModel.ResolveIce())
        {
            MyBoardModel.DeactivateGenerators();
            MyBoardModel.NormalizeSpawners();
            MyBoardModel.DeactivateGateways();

            if (MyBoardModel.HasPowerUp())
            {
                MyBoardModel.QueuePowerUps();
            }

            // GAMEOVER is set before the event so handlers observe the finished state.
            MyBoardModel.TopState = BoardModel.TopBoardState.GAMEOVER;
            GoalCompletedEvent.Invoke();
        }
    }

    /// <summary>
    /// Finishes an infinite-path level by adding a move and marking the board UNPLAYABLE rather
    /// than GAMEOVER.
    /// </summary>
    private void handleInfinitePathFinish()
    {
        MyBoardModel.AddMoveForInfinitePathGoal();
        MyBoardModel.TopState = BoardModel.TopBoardState.UNPLAYABLE;
        InfinitePathGoalCompletedEvent.Invoke();
    }

    /// <summary>
    /// The branch order matters. Fanfare moves skip every goal check, and goals are tested before
    /// running out of moves, so meeting the goals on the last move ends in success rather than
    /// out-of-moves.
    /// </summary>
    private void OnBalanceDone()
    {
        if (_myMovesModel != null && MyBoardModel != null)
        {
            if (_myMovesModel.IsUsingFanfareMoves())
            {
                MyBoardModel.MyState = BoardModel.BoardState.AWAITING_MOVE;
            }
            else if (IsInfinitePath() && AreAllGoalsComplete())
            {
                handleInfinitePathFinish();
            }
            else if (MyLevelDefinition.FocalPoints == null && AreAllGoalsComplete())
            {
                HandleGoalsMet();
            }
            else if (MyLevelDefinition.FocalPoints != null && AreFocalGoalsComplete())
            {
                // if we have one left, shift the board and iterate the state
                if (_currentFocalPoint < MyLevelDefinition.FocalPoints.Count)
                {
                    // While ResolveIce returns true the next area is not entered. The focal index
                    // and goal state stay unchanged, so a later balance comes back to this branch.
                    if (!MyBoardModel.ResolveIce())
                    {
                        InitNextFocalPoint();
                    }
                    //if we are shifting, the _goToFocalPoint event will be triggered, then the VisualBoard will
                    //wait for Board to become "Animating", then the visual board will wait SHIFT_BOARD_TIME before
                    //setting the Board's state to IN_PROGRESS and calling "ResetVisualBoard"
                }
                    // otherwise, the game is over, move out of here
                else
                {
                    HandleGoalsMet();
                }
            }
            else if (_myMovesModel.IsOutOfMoves())
            {
                // Game over by moves is set before TriggerOutOfMovesEvent, matching the order used
                // in HandleGoalsMet.
                MyBoardModel.TopState = BoardModel.TopBoardState.GAMEOVER;
                _myMovesModel.TriggerOutOfMovesEvent();
            }
            else
            {
                MyBoardModel.MyState = BoardModel.BoardState.AWAITING_MOVE;
            }
        }
    }

    /// <summary>
    /// GameManager.NeverEnd forces false. A null tracker array counts as complete. With companion
    /// mode active, the companion exit must also be reached: two complete trackers with the exit
    /// not reached give false.
    /// </summary>
    public Boolean AreAllGoalsComplete()
    {
        Boolean retVal = true;
        
        if(GameManager.NeverEnd)
        {
            retVal = false;
        }
        else
        {
            if (GoalTrackers != null)
            {
                for (Int32 i = 0 ; i < GoalTrackers.Length; ++i)
                {
                    if (! GoalTrackers[i].IsComplete())
                    {
                        retVal = false;
                        break;
                    }
                }
            }

            if (MyBoardModel.CompanionModeActive)
            {
                if(MyBoardModel.CompanionExitReached && retVal != false)
                {
                    retVal = true;
                }
                else
                {
                    retVal = false;
                }
            }
        }
        
        return retVal;
    }

    /// <summary>
    /// Same rules as AreAllGoalsComplete, but checked against the current area's trackers instead
    /// of the level-wide ones.
    /// </summary>
    public bool AreFocalGoalsComplete()
    {
        bool retVal = true;

        if (GameManager.NeverEnd)
        {
            retVal = false;
        }
        else
        {
            if (FocalPointGoalTrackers != null)
            {
                for (int i = 0; i < FocalPointGoalTrackers.Length; ++i)
                {
                    if (!FocalPointGoalTrackers[i].IsComplete())
                    {
                        retVal = false;
                        break;
                    }
                }
            }

            if (MyBoardModel.CompanionModeActive)
            {
                if (MyBoardModel.CompanionExitReached && retVal != false)
                {
                    retVal = true;
                }
                else
                {
                    retVal = false;
                }
            }
        }

        return retVal;
    }

    //after the board is set up, set up a bunch of other stuff
    public void InitFromBoardModel(BoardModel bm, LevelDefinition levelDef = null)
    {
        // The order matters. Goal trackers exist before the ScoreModel and board setup, and the
        // board learns IsInfinitePath before InitBoardInGame. Blocks are replaced after the
        // initial color ratio is set, because areas without their own ratio use it. The board's
        // event handlers are attached last.
        MyBoardModel = bm;
        MyBoardModel.InitGoalTracker();
        MyLevelDefinition = levelDef;
        
        // A null definition is logged and replaced with a default one, so later reads of its
        // fields have an object to work on.
        if (MyLevelDefinition == null )
        {
            Log.Warning(this, "null level definition passed");
            MyLevelDefinition = new LevelDefinition();
        }
        
        SetupGoalTrackers();
        SetupCoachingConditions();
        _myScoreModel = new ScoreModel(this, MyLevelDefinition.RewardScores);
        bm.IsInfinitePath = IsInfinitePath();
        bm.InitBoardInGame();
        bm.RegisterForEvents();
        bm.SetInitialColorRatio();
        ReplaceAnyBlocksByFocalPoint();
        bm.CountGoals();
        // Defaults to 1 for a level without focal points; a level with 4 points gives 4.
        TotalFocalPoints = 1;
        if (MyLevelDefinition.FocalPoints != null && MyLevelDefinition.FocalPoints.Count > 0)
        {
            TotalFocalPoints = MyLevelDefinition.FocalPoints.Count;
        }
        // Passes true, so with focal points the first point is entered without SHIFTING or the
        // go-to event.
        InitNextFocalPoint(true);
        MyBoardModel.SetRivalMovePattern(MyLevelDefinition.MovePattern);
        _myMovesModel = new MovesModel(this);
        if ( IsInfinitePath() )
        {
            // The tracker is created only for infinite-path levels and stays null otherwise.
            MyInfinitePathTracker = new InfinitePathTracker();
        }

        MyBoardModel.RegisterForBalanceDoneEvent(OnBalanceDone);
        MyBoardModel.RegisterForAddMovesEvent(OnAddMoves);
        MyBoardModel.RegisterForStunRivalEvent(OnStunRival);
        MyBoardModel.RegisterForInvalidSwapEvent(OnInvalidSwap);
        MyBoardModel.RegisterForSwapEvent(OnValidSwap);
        MyBoardModel.RegisterForBoardStateChangeEvent(OnBoardStateChanged);
    }

    public bool IsInfinitePath()
    {
        bool ret = MyLevelDefinition != null && MyLevelDefinition.InfinitePath;
        return ret;
    }
    
    //called as a helper function to rest after a level is up
    public void InitFromNewBoard(BoardModel bm, LevelDefinition levelDef)
    {
        // Keeps the current MyLevelDefinition and TotalFocalPoints. It reuses the existing score
        // and moves models, re-registering them with the new board instead of creating new ones.
        MyBoardModel = bm;
        bm.IsInfinitePath = IsInfinitePath();
        MyBoardModel.InitGoalTracker();
        SetupGoalTrackers();
        SetupCoachingConditions();
        bm.InitBoardInGame();
        bm.RegisterForEvents();
        bm.SetInitialColorRatio();
        ReplaceAnyBlocksByFocalPoint();
        bm.CountGoals();
        // A new board starts again from its first focal point.
        _currentFocalPoint = 0;
        // Called with first left false, so with focal points the first area is entered with
        // SHIFTING set and the go-to event raised.
        InitNextFocalPoint();
        MyBoardModel.SetRivalMovePattern(MyLevelDefinition.MovePattern);

        // These are guarded because the models exist only if InitFromBoardModel has run.
        if(_myMovesModel != null) _myMovesModel.ReRegister(MyBoardModel);
        if(_myScoreModel != null) _myScoreModel.ReRegister(MyBoardModel);
        
        MyBoardModel.RegisterForBalanceDoneEvent(OnBalanceDone);
        MyBoardModel.RegisterForAddMovesEvent(OnAddMoves);
        MyBoardModel.RegisterForStunRivalEvent(OnStunRival);
        MyBoardModel.RegisterForInvalidSwapEvent(OnInvalidSwap);
        MyBoardModel.RegisterForSwapEvent(OnValidSwap);
        MyBoardModel.RegisterForBoardStateChangeEvent(OnBoardStateChanged);
    }

    public void UnregisterForEvents()
    {
        // Clears the board's own registrations, then removes each handler the Init methods
        // attached.
        MyBoardModel.UnregisterForEvents();
        MyBoardModel.UnregisterForBalanceDoneEvent(OnBalanceDone);
        MyBoardModel.UnregisterForAddMovesEvent(OnAddMoves);
        MyBoardModel.UnregisterForInvalidSwapEvent(OnInvalidSwap);
        MyBoardModel.UnregisterForSwapEvent(OnValidSwap);
        MyBoardModel.UnregisterForBoardStateChangeEvent(OnBoardStateChanged);
        MyBoardModel.UnregisterForStunRivalEvent(OnStunRival);
    }

    //the following functions are event handling

    private void OnAddMoves(int n)
    {
        if (MyMovesModel != null)
        {
            // Adds the requested number of bonus moves; the stun handler below instead adds one
            // move with 0f as the second argument.
            MyMovesModel.AddBonusMoves(n, 1f);
        }
    }

    private void OnStunRival(int x, int y, int rx, int ry)
    {
        if (MyMovesModel != null)
        {
            MyMovesModel.AddBonusMoves(1, 0f);
        }
    }

    protected void OnInvalidSwap(int x1, int y1, int x2, int y2)
    {
        // Keeps counting until a valid swap resets it, so coaching conditions can react to
        // repeated invalid swaps.
        _numInvalidSwaps++;
    }

    protected void OnValidSwap(int x1, int y1, int x2, int y2)
    {
        // A valid swap resets the invalid count and ends any force coaching in progress.
        _numInvalidSwaps = 0;

        if (_isForceCoachingInProgress)
        {
            StopForceCoaching();
        }
    }

    private void OnBoardStateChanged(BoardModel.BoardState state)
    {
        // Coaching is checked only when the board is waiting for player input.
        if (state == BoardModel.BoardState.AWAITING_MOVE)
        {
            CheckCoachingConditions();
        }
    }

    #region Initialization Utilities

    /// <summary>
    /// Makes each focal area active in turn and replaces its blocks using the area's own color
    /// ratio, or the board's ratio when the area has none. It then restores the full board as the
    /// active area, so later setup sees the whole board until InitNextFocalPoint narrows it again.
    /// </summary>
    private void ReplaceAnyBlocksByFocalPoint()
    {
        if (MyLevelDefinition.FocalPoints != null && MyLevelDefinition.FocalPoints.Count > 0)
        {
            for (int i = 0; i < MyLevelDefinition.FocalPoints.Count; ++i)
            {
                BoardFocalPointModel point = MyLevelDefinition.FocalPoints[i];

                MyBoardModel.SetActiveBoardArea(point.Point.x, point.Point.x + point.Width, point.Point.y, point.Point.y + point.Height);
                if (point.InitialColorRatio != null)
                {
                    MyBoardModel.ReplaceAnyBlocks(point.InitialColorRatio);
                }
                else
                {
                    MyBoardModel.ReplaceAnyBlocks(MyBoardModel.InitialColorRatio);
                }
            }
        }
        else
        {
            MyBoardModel.ReplaceAnyBlocks(MyBoardModel.InitialColorRatio);
        }
        MyBoardModel.SetActiveBoardArea(0, MyBoardModel.TileWidth, 0, MyBoardModel.TileHeight);
    }

    private void SetupCoachingConditions()
    {
        // A new list on each call means a board reinitialized through InitFromNewBoard does not
        // stack duplicate conditions.
        _coachingConditions = new List<CoachingCondition>();

        List<CoachingCondition> conditions = new List<CoachingCondition>();
        conditions.Add(new BasicMatchingCondition());
        conditions.Add(new ButterflyMatchingCondition());

        foreach(CoachingCondition condition in conditions)
        {
            if (condition.IsCoachingLevel(MyLevelDefinition.LevelNumber))
            {
                _coachingConditions.Add(condition);
            }
        }
    }

    #endregion

    #region Force Coaching Utilities

    private void CheckCoachingConditions()
    {
        // A fresh context is built on each check, so conditions see the current board, moves and
        // invalid-swap count.
        CoachingConditionContext context = new CoachingConditionContext(_myBoardModel, _myMovesModel, MyLevelDefinition.LevelNumber, _numInvalidSwaps);

        for (int i = 0; i < _coachingConditions.Count; ++i) {
            CoachingCondition condition = _coachingConditions[i];

            // Every condition that is met runs its coaching, not just the first one found.
            if (condition.IsConditionMet(context)) {
                condition.ExecuteCoaching(this);
            }
        }
    }

    public void StartForceCoaching()
    {
        // The event fires only on the change from not coaching to coaching; repeated calls while
        // coaching are ignored.
        if (!_isForceCoachingInProgress)
        {
            _isForceCoachingInProgress = true;
            _forceCoachingEvent();
        }
    }

    public void StopForceCoaching()
    {
        // Only clears the flag and raises no event.
        _isForceCoachingInProgress = false;
    }

    #endregion
}
