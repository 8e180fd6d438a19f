/*
 * Counts moves for one level. InitFromInGameModel sets the starting budget and subscribes OnSwap
 * to the board's swap event; after that each swap spends one move and raises MovesLeftChangedEvent
 * with the old value, the new value and a delay. Bonus moves and fanfare moves change the count
 * through their own methods. IsOutOfMoves and GetFinishType read the board reference, so
 * InitFromInGameModel or ReRegister must run first, and GetFinishType also needs the snapshot
 * taken by SaveMovesLeftBeforeFanfare.
 */
using System;

public class MovesModel 
{
	public enum FinishType
	{
		NONE,
        LAST_MOVE_WIN,
		CLOSE_WIN,
		BIG_WIN,
		TIED_HARE_WIN,
		CLOSE_FAIL,
		WIN_STREAK_MAX,
	}

	// Variables ============================
    private int _movesMade;
    private int _totalMovesInLevel;
    private int _movesLeft;
    private int _bonusMovesReceived;
    private bool _usingFanfareMove = false;
    private BoardModel _boardModelRef;
    /// <summary>
    /// Holds the snapshot from SaveMovesLeftBeforeFanfare; GetFinishType grades wins by this value
    /// rather than by the live count.
    /// </summary>
    private int _moveLeftBeforeFanfare;

    public readonly LANVANIAEvent OutOfMovesEvent = new LANVANIAEvent();
    public readonly LANVANIAEvent<int, int, float> MovesLeftChangedEvent = new LANVANIAEvent<int, int, float>();
    public readonly LANVANIAEvent MovesAddedEvent = new LANVANIAEvent();

	// Constructor ==========================
    public MovesModel() { }

	public MovesModel(InGameModel igm)
    {
        InitFromInGameModel(igm);
	}

	// Properties ===========================
    public int MovesMade { get { return _movesMade; } }
    public int TotalMovesInLevel { get { return _totalMovesInLevel; } }
    public int MovesLeft { get { return _movesLeft; } }
    public int BonusMovesReceived { get { return _bonusMovesReceived; } }

    /// <summary>
    /// Picks the budget by board mode. An infinite path uses the active EndOfContentEvent's moves
    /// when there is one, a race uses the rival's turns from goal, and every other board uses the
    /// level's Moves. Without a level definition it only logs an error and leaves the state as it
    /// was.
    /// </summary>
    public void InitFromInGameModel(InGameModel igm)
	{
		if (igm != null && igm.MyLevelDefinition != null) {

            if (igm.MyBoardModel.IsInfinitePath) {
                var evt = ServiceManager.SocialEventsManager.GetActiveEvent<EndOfContentEvent>();
                if (evt != null) {
                    _totalMovesInLevel = _movesLeft = evt.Moves;
                } else {
                    _totalMovesInLevel = _movesLeft = igm.MyLevelDefinition.Moves;
                }
            } else if (igm.MyBoardModel.MyCompanionMode == BoardModel.CompanionMode.RACE) {
                _totalMovesInLevel = _movesLeft = igm.MyBoardModel.RivalTurnsFromGoal();
            } else {
                _totalMovesInLevel = _movesLeft = igm.MyLevelDefinition.Moves;
            }
            
            _movesMade = 0;
            _bonusMovesReceived = 0;
            this._usingFanfareMove = false;
            this._boardModelRef = igm.MyBoardModel;
            RegisterForEvents();
        }
        else {
			Log.Error(typeof(MovesModel), "No InGameModel passed to MoveModel.Init");
		}
	}

    public void RegisterForEvents()
    {
        if (_boardModelRef != null)
        {
            _boardModelRef.RegisterForSwapEvent(OnSwap);
        }
    }

    public void ReRegister(BoardModel bm) {
        _boardModelRef = bm;
        RegisterForEvents();
    }
    
    public void DebugSetMovesLeft(int movesLeft)
    {
        // Raises the change event before storing the new count, so listeners still see the old
        // count in the model.
        MovesLeftChangedEvent.Invoke(_movesLeft, movesLeft, 0.0f);
        _movesLeft = movesLeft;
    }

	/// <summary>
	/// In rival mode the move count is ignored and the level ends only when the rival reaches the
	/// exit. Otherwise zero or fewer moves ends it, unless GameManager.NeverEnd is set.
	/// </summary>
	public bool IsOutOfMoves()
	{
        bool isOutOfMoves = false;

        if(_boardModelRef.RivalModeActive)
        {
            isOutOfMoves = _boardModelRef.RivalExitReached;
            return isOutOfMoves;
        }

        isOutOfMoves = (_movesLeft <= 0 && !GameManager.NeverEnd); // GameManager.NeverEnd indicates we are in a practice mode (CompanionMode)

        return isOutOfMoves;
    }

    public void RegisterForOutOfMovesEvent(LANVANIAEvent.EventHandler handler)
    {
        OutOfMovesEvent.Register(handler);
    }

    public void UnregisterForOutOfMovesEvent(LANVANIAEvent.EventHandler handler)
    {
        OutOfMovesEvent.UnRegister(handler);
    }

    public void TriggerOutOfMovesEvent()
    {
        OutOfMovesEvent.Invoke();
    }

    public void TriggerMovesLeftChanged(int oldValue = 0, int newValue = 0)
    {
        MovesLeftChangedEvent.Invoke(oldValue, newValue, 0.0f);
    }

    public bool IsUsingFanfareMoves()
    {
        return this._usingFanfareMove;
    }

    public void SetUsingFanfareMoves(bool flag)
    {
        this._usingFanfareMove = flag;
    }

    // so MovesLeftChangedEvent only happens after Match objects are activated
    public void UseFanFareMove()
    {
        // Unlike OnSwap, this does not count a move as made and does not update colour ratios.
        _movesLeft--;
        MovesLeftChangedEvent.Invoke(_movesLeft+1, _movesLeft, 0.0f);
    }

	public void AddBonusMoves(int movesToAdd, float delay = 0.0f)
	{
		// Only positive amounts are accepted; the added moves are also totalled in
		// BonusMovesReceived.
		Assert.That(movesToAdd > 0, "Moves to add is " + movesToAdd);

		_movesLeft += movesToAdd;
        _bonusMovesReceived += movesToAdd;

        MovesLeftChangedEvent.Invoke(_movesLeft+1, _movesLeft, delay);
        MovesAddedEvent.Invoke();
	}

    /// <summary>
    /// Swap handler subscribed in RegisterForEvents; with the god-mode cheat on, swaps cost
    /// nothing. The new moves-made count is passed to the board's UpdateColorRatios.
    /// </summary>
    private void OnSwap(int x1, int y1, int x2, int y2)
    {
        if (_boardModelRef == null || !_boardModelRef.GodModeCheat)
        {
            _movesMade++;
            _movesLeft--;

            MovesLeftChangedEvent.Invoke(_movesLeft+1, _movesLeft, 0.0f);
            
            if(_boardModelRef != null)
                _boardModelRef.UpdateColorRatios(_movesMade);
        }
    }

    public void SaveMovesLeftBeforeFanfare()
    {
        _moveLeftBeforeFanfare = this.MovesLeft;
    }

    /// <summary>
    /// Wins are graded by the snapshot. A snapshot of 0 or fewer gives LAST_MOVE_WIN (TIED_HARE_WIN
    /// in a race), 1 to 3 gives CLOSE_WIN and 8 or more gives BIG_WIN; 4 to 7 gives WIN_STREAK_MAX
    /// at the maximum win streak and NONE otherwise. A loss is CLOSE_FAIL when a companion mode is
    /// under 3 steps from goal, or, without a companion, when the first goal tracker's progress
    /// percentage meets the configured requirement.
    /// </summary>
    public FinishType GetFinishType(bool won)
    {
        FinishType type = FinishType.NONE;
        if (_boardModelRef != null)
        {
            if (won)
            {
                if (_moveLeftBeforeFanfare <= 0)
                {
                    if (_boardModelRef.MyCompanionMode  == BoardModel.CompanionMode.RACE)
                    {
                        type = FinishType.TIED_HARE_WIN;
                    }
                    else
                    {
                        type = FinishType.LAST_MOVE_WIN;
                    }
                }
                else if (_moveLeftBeforeFanfare < 4)
                {
                    type = FinishType.CLOSE_WIN;
                }
                else if (_moveLeftBeforeFanfare > 7)
                {
                    type = FinishType.BIG_WIN;
                }
                else if (WinStreakUtils.IsMaxWinStreak())
                {
                    type = FinishType.WIN_STREAK_MAX;
                }
            }
            else
            {
                if (_boardModelRef.MyCompanionMode != BoardModel.CompanionMode.NONE)
                {
                    if (_boardModelRef.CompanionStepsFromGoal() < 3)
                    {
                        type = FinishType.CLOSE_FAIL;
                    }
                }
                else if (_boardModelRef.MyGoalTrackers != null &&
                    _boardModelRef.MyGoalTrackers.Count > 0)
                {
                    var tracker = _boardModelRef.MyGoalTrackers[0];
                    if (tracker != null && tracker.MyGoal != null && tracker.MyGoal.Value > 0)
                    {
                        // Progress 18 on a goal of 20 gives 90, which is a close fail if the
                        // requirement is 90 or lower; the Value > 0 check above keeps this from
                        // dividing by zero.
                        float tilesDestroyedPercentage = 100.0f * ((float)tracker.Progress / (float)tracker.MyGoal.Value);
                        if (tilesDestroyedPercentage >= GameConfig.instance.Board.SoClosePercentageRequirement)
                        {
                            type = FinishType.CLOSE_FAIL;
                        }
                    }
                }
            }
        }

        return type;
    }
}
