using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using JsonIgnoreAttribute = LitJson.JsonIgnoreAttribute;
using System.Xml.Linq;
using System.Diagnostics;

public partial class BoardModel : MatchFinderBoardContext 
{
    //This function returns whether or not the Rival is able to walk based on some factors
    //such as number of spaces, if the Rival has reached its last index, and if Rival mode is not activated.
    public bool RivalCanWalk()
    {
        bool canWalk = false;
        //If the RivalStepsLeft is not 0 or below, if rival mode is active and the Rival is not at their last index, the Rival can walk.
        if (RivalStepsLeft > 0 && RivalModeActive && RivalIndex < CurrentRivalPathForFocalPoint.Count - 1)
        {
            canWalk = true;
        }
        return canWalk;
    }
    public Vector2Int GetCompanionTrophyLocation()
    {
        // Returns (0,0) when there is no path, which callers cannot tell apart from a real tile at
        // (0,0).
        Vector2Int companionTrophyLoc = new Vector2Int();
        if (CurrentPathForFocalPoint != null && CurrentPathForFocalPoint.Count > 0)
        {
            companionTrophyLoc = CurrentPathForFocalPoint[CurrentPathForFocalPoint.Count - 1];
        }
        return companionTrophyLoc;
    }

    public Vector2Int GetRivalTrophyLocation()
    {
        Vector2Int rivalTrophyLoc = new Vector2Int();
        if (CurrentRivalPathForFocalPoint != null && CurrentRivalPathForFocalPoint.Count > 0)
        {
            rivalTrophyLoc = CurrentRivalPathForFocalPoint [CurrentRivalPathForFocalPoint.Count - 1];
        }
        return rivalTrophyLoc;
    }

    public Vector2Int GetCompanionLocation()
    {
        // Also returns (0,0) when CompanionIndex is past the end of the path.
        Vector2Int companionLoc = new Vector2Int();
        if (CurrentPathForFocalPoint != null && CompanionIndex < CurrentPathForFocalPoint.Count)
        {
            companionLoc = CurrentPathForFocalPoint[CompanionIndex];
        }
        return companionLoc;
    }

    public Vector2Int GetRivalLocation()
    {
        Vector2Int rivalLoc = new Vector2Int();
        if (CurrentRivalPathForFocalPoint != null && RivalIndex < CurrentRivalPathForFocalPoint.Count)
        {
            rivalLoc = CurrentRivalPathForFocalPoint[RivalIndex];
        }
        return rivalLoc;
    }

    public void SetRivalMovePattern(string movePatternStr)
    {
        if (string.IsNullOrEmpty(movePatternStr))
        {
            // A missing pattern means the rival gets one step on every swap.
            movePatternStr = "1";
        }

        RivalStepPattern = new int[movePatternStr.Length];
        for (int i = 0; i < movePatternStr.Length; i++)
        {
            int moveAmount = 0;
            // Each character is one entry, so values are limited to 0-9 and non-digits count as 1.
            // Example: "2x0" gives [2,1,0].
            if (int.TryParse(movePatternStr[i].ToString(), out moveAmount))
            {
                RivalStepPattern [i] = moveAmount;
            }
            else
            {
                RivalStepPattern [i] = 1;
            }
            
        }

        notifySwapsUntilMoveChanged();
    }

    public void NotifyRivalOfSwap()
    {
        // While in extra-moves mode, each swap only counts down ExtraMoveCount. The swap that
        // brings it to 0 leaves the mode and then also falls through to the normal branch below,
        // so that swap feeds the rival pattern too.
        if (IsInExtraMovesMode)
        {
            ExtraMoveCount--;
            if (ExtraMoveCount == 0)
            {
                IsInExtraMovesMode = false;
                RivalStepAddedEvent.Invoke();
            }
        }

        if (!IsInExtraMovesMode)
        {
            if (SwapsMade >= 0 && RivalStepPattern != null && RivalStepPattern.Length > 0)
            {
                // The pattern repeats by swap count. Example: "102" gives [1,0,2]; at SwapsMade 4
                // the index is 1, so this swap grants 0 steps.
                int indexInPattern = SwapsMade % RivalStepPattern.Length;
                RivalStepsLeft += RivalStepPattern[indexInPattern];
                RivalStepAddedEvent.Invoke();
            }

            // SwapsMade advances only outside extra-moves mode, so extra-move swaps never move the
            // rival's position in its pattern.
            SwapsMade++;
        }

        int swapsUntilRivalMove = GetSwapsUntilRivalMove();
        RivalSwapsUntilMoveChangedEvent.Invoke(ExtraMoveCount, swapsUntilRivalMove);
    }

    //This function calculates the amount of steps left for the Rival to achieve its goal.
    public int RivalTurnsFromGoal()
    {
        //Initializes the turnsFromGoal variable to 0.
        int turnsFromGoal = 0;
        //If the SwapsMade is 0 or above, the rival pattern isn't null, the pattern length is higher than 0, the pattern has a step above 0 (else the rival never reaches its goal), and the RivalIndex is lower than the count.
        if(SwapsMade >= 0 && RivalStepPattern != null && RivalStepPattern.Length > 0 && Array.Exists(RivalStepPattern, step => step > 0) && RivalIndex < CurrentRivalPathForFocalPoint.Count)
        {
            //Sets the cachedSwapsMade variable to pass the next step when moving.
            int cachedSwapsMade = SwapsMade;
            //Intializes the indexInPattern to always pass a positive number depending how high the SwapMade is divided by the RivalStepPatterns.
            int indexInPattern = cachedSwapsMade % RivalStepPattern.Length;

            //Creates a copy of the current rival index to set where they are now.
            int rivalIndexCopy = RivalIndex;

            //This while loop will run as long as the count from the CurrentRivalPathForFocalPoint - the rivalIndexCopy is higher than 0 (will not run if the result is less than 0.
            while (CurrentRivalPathForFocalPoint.Count - rivalIndexCopy - 1 > 0)
            {
                //The rival index copy (their location) will change by adding the indexInPattern at its current copied value.
                rivalIndexCopy += RivalStepPattern[indexInPattern];
                //The turnsFromGoal variable will increment by 1 each loop.
                turnsFromGoal++;
                //The indexInPattern will also increment by 1 each loop.
                indexInPattern++;

                //If the index in the pattern is equal to the RivalStepPattern count, it will be changed to 0.
                if (indexInPattern == RivalStepPattern.Length)
                {
                    indexInPattern = 0;
                }
            }
        }

        return turnsFromGoal;
    }

    public int GetRivalTilesFromGoal()
    {
        int rivalTilesFromGoal = RivalIndex;

        // Tiles between the rival and the last path point. Example: Count 5 and RivalIndex 1 give
        // 3.
        return CurrentRivalPathForFocalPoint.Count - rivalTilesFromGoal - 1;
    }

    public void PlayCompanionAnimation(string animName)
    {
        if (CompanionModeActive)
        {
            _companionAnimation(animName);
        }
    }

    public void PlayRivalAnimation(string animName)
    {
        if (RivalModeActive)
        {
            _rivalAnimation(animName);
        }
    }

    public void StartSteppingCompanionAndRival()
    {
        // Remembers how many steps this run started with, so StepCompanionAndRival can pick a
        // faster delay for multi-step runs.
        TotalCompanionSteps = StepsLeft;
        StepCompanionAndRival();
    }

    //This function defines the step action for the Character and Rival.
    public void StepCompanionAndRival()
    {
        //Intializes the shouldStepAgain variable.
        bool shouldStepAgain = false;

        //Calculates how long it takes to handle the time between the rival and companion's movement.
        float delay = Mathf.Max(GameConfig.instance.Board.RivalMoveSeconds, GameConfig.instance.Board.CompanionMoveSeconds);
        // Multi-step runs use a shorter per-step delay and ignore RivalMoveSeconds. Example:
        // CompanionMoveSeconds 0.6 gives 0.4 seconds.
        if (TotalCompanionSteps > 1)
        {
            delay = GameConfig.instance.Board.CompanionMoveSeconds / 1.5f;
        }

        //If the companion has steps left and their index is lower than 1 below the CurrentPathForFocalPoint count...
        if (StepsLeft > 0 && CompanionIndex < CurrentPathForFocalPoint.Count - 1)
        {
            //Intiailizes the curTile to the current index of the companion's location.
            TileModel curTile = GetActiveTile(CurrentPathForFocalPoint [CompanionIndex].x, CurrentPathForFocalPoint [CompanionIndex].y);
            //Intiailizes the nextTile to the next index the companion will move to, found from the CurrentPathForFocalPoint.
            TileModel nextTile = GetActiveTile(CurrentPathForFocalPoint [CompanionIndex + 1].x, CurrentPathForFocalPoint [CompanionIndex + 1].y);

            if (curTile != null && nextTile != null)
            {
                //If the companion is stuck in a pitfall, decrement the step left by one and set the stuck in pitfall to false.
                //Notify that the companion is escaping a pitfall.
                if (_stuckInPitfall)
                {
                    // Escaping a pitfall costs one step without moving. The rival still gets its
                    // turn in this same tick.
                    PitfallEvent.Invoke(false);
                    StepsLeft--;
                    if (StepsLeft > 0)
                    {
                        shouldStepAgain = true;
                    }
                    _stuckInPitfall = false;
                }
                //If the next tile has a stationary, or the next tile has a companion, the steps left decrements by 1.
                else if (nextTile.HasStationaryBlock() || nextTile.HasCompanionBlock())
                {
                    // A bump costs one step but does not by itself schedule another companion
                    // step, so any steps still left are not walked in this run.
                    StepsLeft--;
                    //Invokes this action.
                    _advanceCompanion(CurrentPathForFocalPoint, curTile.X, curTile.Y, nextTile.X, nextTile.Y, 0, true);

                    //If the next tile's block breaks from a race character, break it.
                    if (nextTile.HasBlockBreaksFromRaceChar())
                    {
                        BreakBlock(nextTile.X, nextTile.Y, 0.5f);
                    }
                }
                else
                {
                    //Cache the value of the current block inside curTile.
                    BlockModel tempCompanionModel = curTile.GetCompanionBlock();
                    //Cache the new tile's breakable block.
                    BlockModel temp = nextTile.SwappableBlock();

                    //Move the companion block to nextTile.
                    //Clear the curTile and clear the new tile's breakable block.
                    nextTile.SetCompanionBlock(tempCompanionModel);
                    curTile.RemoveCompanionBlock();
                    if (temp != null)
                    {
                        curTile.SetSwappableBlock(temp);
                        nextTile.RemoveBlock();
                    }

                    if (BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyInfinitePathTracker != null)
                    {
                        BoardUtil.InGameModel.MyInfinitePathTracker.IncrementSteps();
                    }

                    //Increases the companionIndex by 1.
                    CompanionIndex++;
                    //Sets the movedBlockRoutine variable to true.
                    _companionMoved = true;
                    //Decreases the steps left by 1.
                    StepsLeft--;

                    //If the companion is near the end of the curPathForFocalPoint...
                    if (CompanionIndex >= CurrentPathForFocalPoint.Count - 1)
                    {
                        //Companion steps will return to 0.
                        //The CompanionExitReached boolean is set to true.
                        StepsLeft = 0;
                        CompanionExitReached = true;

                        //If the companionIndex position is at the last index in CompanionPath...
                        if (CompanionPath[CompanionPath.Count - 1].x == nextTile.X && CompanionPath [CompanionPath.Count - 1].y == nextTile.Y)
                        {
                            //The companion goal is complete.
                            CompanionGoalComplete = true;
                            _trophyMoveEvent(false);
                        }
                    }
                    //If the companionSteps aren't 0...
                    else if(StepsLeft > 0)
                    {
                        //Set the shouldStepAgain boolean to true.
                        shouldStepAgain = true;
                    }

                    //Invoke this action.
                    _advanceCompanion(CurrentPathForFocalPoint, curTile.X, curTile.Y, nextTile.X, nextTile.Y, StepsLeft, false);
                }
            }
        }

        //This chunk of code will handle the rival stuns from some power up.
        if (RivalStuns > 0 && RivalStepsLeft > 0) 
        {
            RivalStepsLeft = 0;
            RivalStuns--;
            SwapsMade--;

            notifySwapsUntilMoveChanged();
        }

        //If the rival is able to walk...
        if (RivalStepsLeft > 0 && RivalIndex < CurrentRivalPathForFocalPoint.Count - 1)
        {
            //Sets the curTile to the current rival path index.
            TileModel curTile = GetActiveTile(CurrentRivalPathForFocalPoint[RivalIndex].x, CurrentRivalPathForFocalPoint[RivalIndex].y);
            //Sets the nextTile to the next rival path index.
            TileModel nextTile = GetActiveTile(CurrentRivalPathForFocalPoint[RivalIndex + 1].x, CurrentRivalPathForFocalPoint[RivalIndex + 1].y);

            if (curTile != null && nextTile != null)
            {
                //If the nextTile has stationary blocker or companion blocker...
                if (nextTile.HasStationaryBlock() || nextTile.HasCompanionBlock())
                {
                    //The rival loses its remaining steps and bumps into the blocker.
                    RivalStepsLeft = 0;
                    _advanceRival(CurrentRivalPathForFocalPoint, curTile.X, curTile.Y, nextTile.X, nextTile.Y, 0, true);

                    //Breaks the next block if it breaks from a race character.
                    if (nextTile.HasBlockBreaksFromRaceChar())
                    {
                        BreakBlock(nextTile.X, nextTile.Y, 0.5f);
                    }
                }
                //If the steps left is higher than 0 but the RivalIndex is at the end of the path for focal point...
                else if (RivalStepsLeft > 0 && RivalIndex == CurrentRivalPathForFocalPoint.Count - 2)
                {
                    //The Rival steps without the incrementing of the RivalIndex. As well as targets the Rival path.
                    RivalStepsLeft = 0;
                    RivalExitReached = true;
                    _advanceRival(CurrentRivalPathForFocalPoint, curTile.X, curTile.Y, nextTile.X, nextTile.Y, 0, true);
                }
                else
                {
                    //Cache the value of the current block inside curTile.
                    BlockModel tempRivalBlock = curTile.GetCompanionBlock();
                    //Cache the new tile's breakable block.
                    BlockModel temp = nextTile.SwappableBlock();

                    //Move the companion block to nextTile.
                    nextTile.SetCompanionBlock(tempRivalBlock);
                    curTile.RemoveCompanionBlock();

                    //Clear the curTile and clear the new tile's breakable block if the nextTile isn't null.
                    if (temp != null)
                    {
                        curTile.SetSwappableBlock(temp);
                        nextTile.RemoveBlock();
                    }

                    //Increasing the rivalIndex and decreasing the rivalStepsLeft
                    RivalIndex++;
                    // shouldStepAgain is shared by the companion and the rival. Both keep stepping
                    // in lockstep ticks until neither has steps left, and only then does
                    // ReduceMatches run.
                    RivalStepsLeft--;

                    //If the rival steps isn't 0...
                    if (RivalStepsLeft > 0)
                    {
                        //Sets the shouldStepAgain boolean to true, letting them step again.
                        shouldStepAgain = true;
                    }

                    _advanceRival(CurrentRivalPathForFocalPoint, curTile.X, curTile.Y, nextTile.X, nextTile.Y, RivalStepsLeft, false);
                }
            }
        }

        //Schedule the next action after the delay, as long as the board root exists.
        if (BoardUtil.BoardRoot != null)
        {
            //If there are still steps and the boolean shouldStepAgain is true...
            if (shouldStepAgain)
            {
            //The action is to invoke the StepCompanionAndRival() action.
                LeanTween.delayedCall(BoardUtil.BoardRoot, delay, StepCompanionAndRival);
            }
            //Otherwise...
            else
            {
                //The action is to invoke the ReduceMatches action after the delay.
                LeanTween.delayedCall(BoardUtil.BoardRoot, delay, ReduceMatches);
            }
        }
    }

    //This function will check where the companion is, and see if they can break out of a trap, or if they fall into one.
    public void CheckPitfalls()
    {
        //If the companion didn't move...
        if (!_companionMoved)
        {
            //It will see if their test is on a pitfall tile.
            Vector2Int companionLoc = GetCompanionLocation();
            TileModel tileModel = GetActiveTile(companionLoc.x, companionLoc.y);
            if (tileModel != null && tileModel.MyPitFall != null && tileModel.MyPitFall.MyState == PitfallModel.PitState.TRAPPED)
            {
                //If they are in a pitfall, the pitfall state is open and they will get stuck.
                PitfallEvent.Invoke(true);
                tileModel.MyPitFall.MyState = PitfallModel.PitState.OPEN;
                _stuckInPitfall = true;
            }
        }
    }


    //This function helps direct the rival to its goal block.
    //If the rival index is lower than the amount of paths saved in the CurrentRivalPathForFocalPoint...
    public void FinishRival() 
    {
        if (RivalIndex < CurrentRivalPathForFocalPoint.Count - 1)
        {
            //Sets the TileModel country3 to the current rival path index node.
            TileModel country3 = GetActiveTile(CurrentRivalPathForFocalPoint [RivalIndex].x, CurrentRivalPathForFocalPoint [RivalIndex].y);
            {
                //Sets the country4 variable to the next index in the CurrentRivalPathForFocalPoint.
                TileModel country4 = GetActiveTile(CurrentRivalPathForFocalPoint [RivalIndex + 1].x, CurrentRivalPathForFocalPoint [RivalIndex + 1].y);

                //Notifies that the rival reached its goal, then steps the rival from its
                //current tile onto the next one with no steps left.
                _trophyMoveEvent(true);
                _advanceRival(CurrentRivalPathForFocalPoint, country3.X, country3.Y, country4.X, country4.Y, 0, false);
            }
        }
    }

    //This function will return the amount of path positions needed for the Character to reach its goal.
    //Essentially, it is measuring how many steps they will take to achieve their goal.
    public int CompanionStepsFromGoal()
    {
        //The amount of places they are from their goal.
        int count = 0;
        //For the companion index, the index will continue until it reaches the last path in the CurrentPathForFocalPoint..
        for (int i = CompanionIndex; i < CurrentPathForFocalPoint.Count - 1; i++) 
        {
            //Creates a TileModel to hold the counted tile by x and y of the CurrentPathForFocalPoint.
            TileModel tile = GetTile(CurrentPathForFocalPoint [i].x, CurrentPathForFocalPoint [i].y);

            //If the tile is not null, their is a LayeredModel which will be the stationary block, and the steps. Breaks are added only if bigger than 0.
            if (tile != null)
            {
                LayeredBlockModel stationaryBlockModel = tile.GetStationaryBlock();

                if (stationaryBlockModel != null)
                {
                    count += stationaryBlockModel.Breaks;
                }
            }

            //The amount of location counted here will add by 1 each run. 
            count++;
        }
        return count;
    }

    // The SetupCompanionModeForActiveArea function will loop through the CompanionPath again
    // It will check if each index point is within the active area, then it will add that index's x & y value as a Vector2Int
    // to a List of active range paths. This List is also the CurrentPathForFocalPoint.
    // After the CurrentPathForFocalPoint holds those path values, it will clear the CurrentRivalPathForFocalPoint
    // and fill it the same way from the rival path.
    // 
    // Lastly, InitCompanionMode(lastFocal) will invoke.

    public void SetupCompanionModeForActiveArea(bool lastFocal = true)
    {
        // CompanionIndex and RivalIndex index these filtered lists, not CompanionPath or
        // RivalPath. Path order is kept.
        CurrentPathForFocalPoint.Clear ();
        for (int i = 0; i < CompanionPath.Count; i++) 
        {
            if (IsActiveRange(CompanionPath[i].x, CompanionPath[i].y)) 
            {
                CurrentPathForFocalPoint.Add (new Vector2Int (CompanionPath [i].x, CompanionPath [i].y));
            }
        }

        CurrentRivalPathForFocalPoint.Clear ();
        for (int i = 0; i < RivalPath.Count; i++) 
        {
            if (IsActiveRange(RivalPath[i].x, RivalPath[i].y)) 
            {
                CurrentRivalPathForFocalPoint.Add (new Vector2Int (RivalPath [i].x, RivalPath [i].y));
            }
        }

        InitCompanionMode(lastFocal);
    }

    //This function helps get paths for the focal point only.
    public List<Vector2Int> GetPathForFocalPoint(BoardFocalPointModel fp)
    {
        List<Vector2Int> retVal = new List<Vector2Int> ();
        for (int i = 0; i < CompanionPath.Count; i++) 
        {
            // Min bounds are inclusive and max bounds exclusive. Example: ActiveMinX 0 and
            // ActiveMaxX 9 keep x from 0 to 8.
            if (CompanionPath [i].x >= fp.ActiveMinX() && CompanionPath [i].x < fp.ActiveMaxX ()) 
            {
                if (CompanionPath [i].y >= fp.ActiveMinY () && CompanionPath [i].y < fp.ActiveMaxY ()) 
                {
                    retVal.Add (new Vector2Int (CompanionPath [i].x, CompanionPath [i].y));
                }
            }
        }
        return retVal;
    }

    //This function helps get Rival (the AI) paths for the focal point only.
    //If the focal point is less than or equal to the path's coordinates, then it will add the path's x & y.
    //If the focal point is higher than or none, then it will move on and check the next path's coordinates as given in the loop.
    //The paths that show up are ones within the focal point.
    public List<Vector2Int> GetRivalPathForFocalPoint(BoardFocalPointModel fp)
    {
        List<Vector2Int> retVal = new List<Vector2Int> ();
        for (int i = 0; i < RivalPath.Count; i++) 
        {
            if (RivalPath [i].x >= fp.ActiveMinX() && RivalPath [i].x < fp.ActiveMaxX ()) 
            {
                if (RivalPath [i].y >= fp.ActiveMinY () && RivalPath [i].y < fp.ActiveMaxY ()) 
                {
                    retVal.Add (new Vector2Int (RivalPath [i].x, RivalPath [i].y));
                }
            }
        }
        return retVal;
    }

    public bool IsRivalFacingVertical()
    {
        bool retVal = false;
        // At the last point there is no next point, so the result is false.
        if (RivalIndex < RivalPath.Count - 1) 
        {
            Vector2Int riv = RivalPath [RivalIndex];
            if (riv.x == RivalPath [RivalIndex + 1].x) // if next index has the same x value
            { 
                retVal = true;
            }
        }
        return retVal;
    }

    //This function will gather the total amount of swaps until the Rival moves.
    public int GetSwapsUntilRivalMove()
    {
        int nUntilMove = 0;
        if (RivalStepPattern != null) //If the RivalStepPattern is not null...
        {
            int cachedSwapMade = SwapsMade;
            // Counts the swaps, including the next one, until the pattern hits an entry of exactly
            // 1. Entries of 0 or 2 and up are passed over. Example: [0,0,1] at SwapsMade 0 gives
            // 3. A pattern with no 1 returns its length. A null or empty pattern returns 0.
            while (nUntilMove < RivalStepPattern.Length) // run this loop at most once over the whole pattern.
            {
                int index = (cachedSwapMade + nUntilMove) % RivalStepPattern.Length; //The index will be positive because of the modulus, and gather the amount of moves for the Rival.
                nUntilMove++;
                if (RivalStepPattern [index] == 1) //check when the value is 1 from the RivalStepPattern.
                {
                    break; //Ends the while loop and return the assigned value inside nUntilMove.
                } 
            }
        }
        return nUntilMove;
    }
    //This is when changes are made to the Rival's move patterns.
    private void notifySwapsUntilMoveChanged() //This invokes when the SetRivalMovePattern() void function is called.
    {
        int swapsUntilRivalMove = GetSwapsUntilRivalMove();
        RivalSwapsUntilMoveChangedEvent.Invoke(ExtraMoveCount, swapsUntilRivalMove);
    }

    //Handles events that are relating to boards that move in and out of place according to their
    //role or behavior.

    private event MovingContainerJump _containerMove;

    public void RegisterForContainerMoveEvent(MovingContainerJump handler) {
        _containerMove += handler;
    }

    public void UnregisterForContainerMoveEvent(MovingContainerJump handler) {
        _containerMove -= handler;
    }

    //Allows other classes to access a list of containers that have moved locks.
    public List<MovingContainerModel> MovingLocks {
        get { return _movingLocks; }
        set { _movingLocks = value; }
    }

    //Allows other classes to access a list of all vines in the game.
    public List<VineModel> VinesOnBoard {
        get { return _vinesOnBoard; }
        set { _vinesOnBoard = value; }
    }

    //Starts with a fresh list of moving locks and turns vine spreading on.
    private void initContainerManager() {
        MovingLocks = new List<MovingContainerModel> ();
        // We want vines to always spread unless set by the level design to respect a max vine value
        WillSpreadVines = true; 
    }

    // For any moving container on the board, checks if it can 
    // move to a connected empty space. Returns true if any jumps occured.
    private bool moveLocks() {
        
        bool containersMoved = false;

        // If there are moving locks on the board
        if (_movingLocks != null) {
            // Loop through locks in reverse so we can remove
            for (int i = _movingLocks.Count - 1; i >= 0; i--) {
                MovingContainerModel movingLock = _movingLocks [i];
                // Ensure lock has not been broken
                if (movingLock != null && !movingLock.Broken) {
                    TileModel sourceTile = movingLock.MyTileModel;
                    // Find a new target and lock it
                    TileModel newTargetTile = movingLock.FindAndLockNewTarget ();
                    // If a new target exists
                    if (newTargetTile != null) {
                        // Notify event for animation to jump
                        _containerMove(sourceTile, newTargetTile);
                        // We did move containers
                        containersMoved = true;
                    }
                } else {
                    // If there's no hope in moving the lock, remove it from list
                    _movingLocks.RemoveAt(i);
                }
            }
        }
        return containersMoved;
    }

    // Spreads vine blocks to an empty adjacent tile if one exists
    private bool spreadVines() {
        bool vinesSpread = false;

        List<TileModel> spreadTargets = null;
        // Loop through all vines on the board, get adjacent empty tiles
        if (_vinesOnBoard != null) {
            for (int i = 0; i < _vinesOnBoard.Count; i++) {
                VineModel vine = _vinesOnBoard[i];
                if (vine != null) {
                    TileModel[] adjacentTiles = vine.MyTileModel.GetAdjacentTiles ();
                    if (adjacentTiles != null) {
                        // Collect empty tiles
                        for (int j = 0; j < adjacentTiles.Length; j++) {
                            if (adjacentTiles [j] != null) {
                                if (adjacentTiles [j].CanHaveVine ()) {
                                    if (spreadTargets == null) {
                                        spreadTargets = new List<TileModel>();
                                    }
                                    // Each empty tile is listed once even when it touches several
                                    // vines, so every candidate has the same chance.
                                    if (!spreadTargets.Contains(adjacentTiles[j])) {
                                        spreadTargets.Add (adjacentTiles [j]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Grab a random target and set as new vine
            if (spreadTargets != null && spreadTargets.Count > 0) {
                // The int overload of Random.Range excludes the upper bound, so any index in the
                // list can be picked. At most one new vine appears per call.
                TileModel targetTile = spreadTargets[UnityEngine.Random.Range(0, spreadTargets.Count)];
                VineModel newVine = GameResourceManager.instance.GetBlockModel ("vine") as VineModel;
                // addBlock will layer vine on top without removing stationary blocks
                targetTile.AddBlock (newVine, false, false);
                _vinesOnBoard.Add (newVine);
                VineSpreadEvent.Invoke(targetTile);
            }
        }
        return vinesSpread;
    }

    //Handles events that apply to conveyor system and board change behavior.
    public void RegisterForConveyorShiftEvent(ConveyorShiftEventHandler handler) {
        _conveyorShift += handler;
    }
    
    public void UnregisterForConveyorShiftEvent(ConveyorShiftEventHandler handler) {
        _conveyorShift -= handler;
    }
    
    private event ConveyorShiftEventHandler _conveyorShift;
    
    public void InitConveyorSystem() {
        // Explicit links are applied first. They set NextX/NextY, so the direction-based
        // connecting below skips those pieces.
        if(ConveyorLinks != null) {
            for(int i = 0; i < ConveyorLinks.Count; ++i) {
                ConveyorLink link = ConveyorLinks [i];
                if (link != null) {
                    ConveyorModel conveyorFrom = getConveyorAt (link.FromX, link.FromY);
                    ConveyorModel conveyorTo = getConveyorAt (link.ToX, link.ToY);
                    conveyorFrom.NextX = conveyorTo.X;
                    conveyorFrom.NextY = conveyorTo.Y;
                    conveyorFrom.NextConveyor = conveyorTo;
                }
            }
        }
        
        if(ConveyorBelts != null) {
            List<ConveyorModel> tempConveyorList = new List<ConveyorModel>(ConveyorBelts);
            List<ConveyorModel> associatedList = new List<ConveyorModel> ();
            // Each pass takes the last unassigned conveyor and follows NextConveyor until it
            // returns to the start or runs out. Members are removed from the pending list, so each
            // conveyor joins one cycle.
            while (tempConveyorList.Count > 0) {
                // Plop from the end
                ConveyorModel startConveyor = tempConveyorList [tempConveyorList.Count - 1];
                if (startConveyor != null) {
                    
                    // Make sure the start conveyor is connected
                    if (startConveyor.NextX == -1 || startConveyor.NextY == -1) {
                        connectNextConveyor (startConveyor);
                    }
                    startConveyor.NextConveyor = getConveyorAt(startConveyor.NextX, startConveyor.NextY);
                    
                    // Start a new cycle
                    ConveyorCycleModel ccm = new ConveyorCycleModel ();
                    ccm.AddConveyor (startConveyor);
                    for (ConveyorModel cur = startConveyor.NextConveyor; cur != null && cur != startConveyor; cur = cur.NextConveyor) {
                        ccm.AddConveyor (cur);
                        tempConveyorList.Remove (cur);
                        if (cur.NextX == -1 || cur.NextY == -1) {
                            connectNextConveyor (cur);
                        }
                        cur.NextConveyor = getConveyorAt(cur.NextX, cur.NextY);
                        associatedList.Add(cur);
                        // associatedList spans all cycles. Reaching a conveyor already visited, in
                        // this walk or an earlier one, empties this cycle and logs an error. The
                        // empty cycle is still added below.
                        if(associatedList.Contains(cur.NextConveyor)) {
                            Log.Error(this, "Conveyor cycle might be broken at: " + cur.X + ", " + cur.Y);
                            ccm.ConveyorPieces.Clear();
                            break;
                        }
                    }
                    ConveyorCycles.Add (ccm);
                }
                // The start conveyor is still last here, because the walk only removed other
                // pieces.
                tempConveyorList.RemoveAt (tempConveyorList.Count - 1);
            }
            PrintConveyors();
        }
    }
    
    public void ReinitConveyorConnections() {
        if(ConveyorBelts != null) {
            for(int i = 0; i < ConveyorBelts.Count;++i) {
                ConveyorModel cm =  ConveyorBelts[i];
                cm.NextConveyor = getConveyorAt(cm.NextX, cm.NextY);
            }
        }
    }
    
    public void AddConveyorPiece(ConveyorModel cm) {
        if (ConveyorBelts != null) {
            bool duplicate = false;
            for (int i = 0; i < ConveyorBelts.Count; ++i) {
                // Duplicates are detected by position. A second piece on the same tile is ignored.
                if (ConveyorBelts [i] != null && ConveyorBelts [i].X == cm.X && ConveyorBelts [i].Y == cm.Y) {
                    duplicate = true;
                }
            }
            if (!duplicate) {
                connectPreviousConveyor (cm);
                connectNextConveyor (cm);
                ConveyorBelts.Add (cm);
            }
        }
    }
    
    private BoardFocalPointModel getConveyorFocalPoint(ConveyorModel cm) {
        BoardFocalPointModel retVal = null;
        if (cm != null && FocalPoints != null) {
            for (int i = 0; i < FocalPoints.Count; ++i) {
                if (FocalPoints [i] != null) {
                    if (cm.X >= FocalPoints [i].ActiveMinX() && cm.X < FocalPoints [i].ActiveMaxX ()) {
                        if (cm.Y >= FocalPoints [i].ActiveMinY () && cm.Y < FocalPoints [i].ActiveMaxY ()) {
                            retVal = FocalPoints[i];
                            break;
                        }
                    }
                }
            }
        }
        return retVal;
    }
    
    public void CheckFocalSeparatedConveyors() {
        if(ConveyorBelts != null) {
            for(int i = 0; i < ConveyorBelts.Count; ++i) {
                ConveyorModel cm = ConveyorBelts[i];
                if (cm != null) {
                    ConveyorModel nextConveyor = getConveyorAt (cm.NextX, cm.NextY);
                    BoardFocalPointModel cmFP = getConveyorFocalPoint (cm);
                    BoardFocalPointModel conveyorFP = getConveyorFocalPoint (nextConveyor);
                    if (cmFP != null && conveyorFP != null) {
                        // Focal points are compared by their min corner only. A mismatch only logs
                        // a warning.
                        if (cmFP.ActiveMinX () != conveyorFP.ActiveMinX () || cmFP.ActiveMinY () != conveyorFP.ActiveMinY ()) {
                            Log.Warning (BoardUtil.BoardRoot, "Conveyor Belts are not located inside same focal point at: " + cm.PrintMe () + " and " + nextConveyor.PrintMe ());
                        }
                    }
                }
            }
        }
    }
    
    // Conveyors store their pointing direction. The conveyor piece infront of them will be
    // set as its next conveyor.
    private void connectNextConveyor(ConveyorModel cm) {
        if (cm != null) {
            TileModel nextTile = null;
            switch (cm.Direction) {
                case Direction.UP: // mUp corresponds to + in y-axis
                    nextTile = GetActiveTile(cm.X, cm.Y + 1);
                    break;
                case Direction.LEFT: // left is - in x-axis
                    nextTile = GetActiveTile (cm.X - 1, cm.Y);
                    break;
                case Direction.DOWN: // Down is - in y-axis
                    nextTile = GetActiveTile (cm.X, cm.Y - 1);
                    break;
                case Direction.RIGHT: // Right is + in x-axis
                    nextTile = GetActiveTile (cm.X + 1, cm.Y);
                    break;
            }
            // When no conveyor is in front, NextX/NextY are left as they were.
            if(nextTile != null) {
                ConveyorModel nextConveyor = nextTile.GetBlockFromLayer(5) as ConveyorModel; // conveyor layer
                if(nextConveyor != null) {
                    cm.NextX = nextConveyor.X;
                    cm.NextY = nextConveyor.Y;
                }
            }
        }
    }
    
    // The first pretenders are the ones that will link to this conveyor as their next.
    // There must always be one unique pretender that will link to this conveyor.
    private void connectPreviousConveyor(ConveyorModel cm) {
        if (cm != null) {
            TileModel[] tiles = new TileModel[4];
            tiles [0] = GetActiveTile (cm.X, cm.Y + 1);
            tiles [1] = GetActiveTile (cm.X - 1, cm.Y);
            tiles [2] = GetActiveTile (cm.X, cm.Y - 1);
            tiles [3] = GetActiveTile (cm.X + 1, cm.Y);
            ConveyorModel[] pretendingConveyors = new ConveyorModel[4];
            for(int i = 0; i < 4; ++i) {
                if (tiles [i] != null) {
                    pretendingConveyors [i] = tiles [i].GetBlockFromLayer (5) as ConveyorModel; // conveyor layer
                }
            }
            // Only one neighbour is relinked, checked in the order above, left, below, right. Each
            // must be pointing at this piece, e.g. the one above must face DOWN.
            ConveyorModel prevConveyor = null;
            if (pretendingConveyors [0] != null && pretendingConveyors [0].Direction == Direction.DOWN) {
                prevConveyor = pretendingConveyors [0];
            } else if (pretendingConveyors [1] != null && pretendingConveyors [1].Direction == Direction.RIGHT) {
                prevConveyor = pretendingConveyors [1];
            } else if (pretendingConveyors [2] != null && pretendingConveyors [2].Direction == Direction.UP) {
                prevConveyor = pretendingConveyors [2];
            } else if (pretendingConveyors [3] != null && pretendingConveyors [3].Direction == Direction.LEFT) {
                prevConveyor = pretendingConveyors [3];
            }
            if (prevConveyor != null) {
                prevConveyor.NextX = cm.X;
                prevConveyor.NextY = cm.Y;
            }
        }
    }
    
    public void RemoveConveyorPiece(ConveyorModel cm) {
        if (cm != null && ConveyorBelts != null) {
            for (int i = 0; i < ConveyorBelts.Count; ++i) {
                if(ConveyorBelts[i] != null && ConveyorBelts[i].NextX == cm.X && ConveyorBelts[i].NextY == cm.Y) {
                    // The conveyor that pointed at the removed piece is marked unlinked with -1,
                    // so connectNextConveyor can relink it later.
                    ConveyorBelts[i].NextX = -1;
                    ConveyorBelts[i].NextY = -1;
                    ConveyorBelts.Remove (cm);
                    break;
                }
            }
        }
    }
    
    // Conveyors might contain a tile that contains an uneffected block or a broken container with a block in it
    // which should freeze the conveyor cycle from moving.
    private void markStuckCycles() {
        if (ConveyorCycles != null) {
            for (int i = 0; i < ConveyorCycles.Count; ++i) {
                ConveyorCycleModel ccm = ConveyorCycles [i];
                if (ccm != null && ccm.ConveyorPieces != null) {
                    // Recomputed on every shift. One non-transportable stationary or container
                    // block anywhere in a cycle freezes the whole cycle.
                    ccm.BlockedOff = false;
                    for (int j = 0; j < ccm.ConveyorPieces.Count; ++j) {
                        ConveyorModel cm = ccm.ConveyorPieces [j];
                        if (cm != null) {
                            TileModel tm = GetActiveTile (cm.X, cm.Y);
                            if (tm != null) {
                                BlockModel statB = tm.GetStationaryBlock ();
                                BlockModel containerB = tm.ContainerBlock ();
                                if ((statB != null && !statB.Transportable) || (containerB != null && !containerB.Transportable)) {
                                    ccm.BlockedOff = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    
    private void moveConveyorCycle(ConveyorCycleModel ccm) {
        if (ccm != null && !ccm.BlockedOff) {
            List<ConveyorModel> conveyorList = ccm.ConveyorPieces;
            if (conveyorList != null && conveyorList.Count > 0 && conveyorList [0] != null) {
                List<Vector2Int> shiftPositions = new List<Vector2Int>();
                ConveyorModel first = conveyorList [0];
                ConveyorModel nextConveyor = first.NextConveyor;
                Assert.That(nextConveyor != null, "A conveyor is disconnected at " + first.PrintMe());
                if (nextConveyor != null) {
                    shiftPositions.Add(new Vector2Int(first.X, first.Y));
                    // Hold onto first block to chain
                    BlockModel hangingBlock = getBlockForTransport (first.X, first.Y);
                    // Walks NextConveyor, not the ConveyorPieces order. Each block moves one piece
                    // forward and the last wraps to the first. Example: A→B→C→A holding a, b, c
                    // ends as A c, B a, C b. Empty slots rotate the same way as nulls.
                    for (; nextConveyor.X != first.X || nextConveyor.Y != first.Y; nextConveyor = nextConveyor.NextConveyor) {
                        BlockModel newHangingBlock = getBlockForTransport (nextConveyor.X, nextConveyor.Y);
                        shiftPositions.Add(new Vector2Int(nextConveyor.X, nextConveyor.Y));
                        placeTransportableAt (hangingBlock, nextConveyor.X, nextConveyor.Y);
                        hangingBlock = newHangingBlock;
                    }
                    placeTransportableAt (hangingBlock, first.X, first.Y);
                    
                    // The caller waits CONVEY_TIME for the shift animation.
                    maxDelay = CONVEY_TIME;
                    _conveyorShift(shiftPositions);
                }
            }
        }
    }
    
    // Places the given block as the transportable block of the tile at x, y.
    private void placeTransportableAt(BlockModel bm, int x, int y) {
        TileModel tm = GetActiveTile (x, y);
        if (tm != null) {
            tm.SetTransportableBlock (bm);
        }
    }
    
    private BlockModel getBlockForTransport(int x, int y) {
        BlockModel retVal = null;
        TileModel targetTile = GetActiveTile (x, y);
        if (targetTile != null) {
            retVal = targetTile.TransportableBlock ();
            // The block leaves its tile here. The tile stays empty until placeTransportableAt
            // fills it again during the rotation.
            targetTile.RemoveTransportableBlock ();
        }
        return retVal;
    }
    
    private ConveyorModel getConveyorAt(int x, int y) {
        ConveyorModel retVal = null;
        TileModel tm = GetActiveTile (x, y);
        if (tm != null) {
            retVal = tm.GetBlockFromLayer (5) as ConveyorModel; // conveyor layer
        }
        return retVal;
    }
    
    public bool conveyorShift() {
        bool activeConveyors = false;
        markStuckCycles ();
        
        // Returns true whenever any cycle exists, even if every cycle is blocked and nothing
        // moved.
        if (ConveyorCycles != null && ConveyorCycles.Count > 0) {
            activeConveyors = true; // shows that there are active conveyors
            for (int i = 0; i < ConveyorCycles.Count; ++i) {
                moveConveyorCycle (ConveyorCycles [i]);
            }
        }
        return activeConveyors;
    }
    
    public void PrintConveyors() {
        if(ConveyorCycles != null) {
            for(int i = 0; i < ConveyorCycles.Count; ++i) {
                if (ConveyorCycles [i] != null) {
                    Log.Debug (this, "------CONVEYOR CYCLE " + i + "-------");
                    List<ConveyorModel> conveyorCycle = ConveyorCycles [i].ConveyorPieces;
                    for (int j = 0; j < conveyorCycle.Count; ++j) {
                        if (conveyorCycle [j] != null) {
                            TileModel tmv = GetActiveTile (conveyorCycle [j].X, conveyorCycle [j].Y);
                            if (tmv != null) {
                                BlockModel targetB = tmv.TransportableBlock ();
                                string blockstr = "Empty";
                                if (targetB != null) {
                                    blockstr = targetB.ToString ();
                                }
                                Log.Debug (this, conveyorCycle [j].PrintMe () + " : " + blockstr);
                            }
                        }
                    }
                }
            }
        }
    }
    
    private event HintDisabledEventHandler _hintStateChangeEvent;

    
    public HintState CurrentHintState
    {
        get { return _myHintState; }
        set
        {
            HintState oldState = _myHintState;
            _myHintState = value;

            // Listeners are told only on a real change. OnCurrentHintStateChanged runs before the
            // external event.
            if (_myHintState != oldState)
            {
                OnCurrentHintStateChanged();
                _hintStateChangeEvent(_myHintState);
            }
        }
    }
    
    public void RegisterForHintStateChangeEvent(HintDisabledEventHandler handler) {
        _hintStateChangeEvent += handler;
    }
    
    public void UnregisterForHintStateChangeEvent(HintDisabledEventHandler handler) {
        _hintStateChangeEvent -= handler;
    }

    [JsonIgnore]
    public Hint ActiveHint
    {
        get
        {
            // Null when there are no hints or the index is out of range.
            if (_activeHints.Count == 0 || _activeHintIndex < 0 || _activeHintIndex >= _activeHints.Count)
            {
                return null;
            }
            else
            {
                return _activeHints[_activeHintIndex];
            }
        }
    }
    
    public void OverrideHintSystem(Hint hint, float showDelay)
    {
        if (hint != null)
        {
            _isOverridden = true;
            PauseHintLoop();

            // The list is cleared at once, so ActiveHint is null until the delayed hint is
            // activated.
            _activeHints.Clear(); // We only care about this hint
            
            // If we don't need to show the hint, just override
            if (showDelay < float.Epsilon)
            {
                activateHint(hint);
            }
            else // show the hint after a delay
            {
                // The tween id is kept in _hintOverrideDelayTween.
                _hintOverrideDelayTween = LeanTween.delayedCall(BoardUtil.BoardRoot, showDelay, () =>  activateHint(hint)).id;
            }
        }
    }

    private void activateHint(Hint hint)
    {
        // Appends to the list and points the index at the first entry, which after an override is
        // this hint.
        _activeHints.Add(hint);
        _activeHintIndex = 0;
        AnimateActiveHint();
    }

    public void DisableHintSystem()
    {
        PauseHintLoop();

        _activeHints.Clear();
        _activeHintIndex = 0;
        // Disabling sets the same _isOverridden flag as an override.
        _isOverridden = true;
    }
}
