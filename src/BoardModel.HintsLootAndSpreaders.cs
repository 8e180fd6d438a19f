/*
 * Runs several board mechanics on the shared BoardModel state: a timed hint loop, loot drops,
 * clearing next to a match, and the per-turn tickers (cover cannons, obstacle carriers, adjacent
 * builders, zoom clouds), plus collection of multi-tile popsicles. The hint loop moves between
 * HintState values through LeanTween delayed calls on BoardUtil.BoardRoot; each call's id is kept
 * so PauseHintLoop can cancel it. Hint search swaps blocks on a SimpleBoardModel copy and keeps
 * only the hints of the best priority found in _activeHints. Loot is spawned in two steps:
 * DropLoot queues a LootDrop and raises NeedLootSpawn, and ProcessLootQueue later empties the
 * queue, places the blocks and notifies listeners through _spawnLoots. Most mechanics report
 * results through private events that start with an empty delegate, so raising them needs no null
 * check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

using TileOp = BoardModel.TileOp;

public partial class BoardModel : MatchFinderBoardContext
{
    /// <summary>
    /// Restarts the hint loop from whatever state is stored: pending delayed calls are cancelled
    /// first so the re-dispatch below does not leave two timers running, and the override flag is
    /// cleared so hints are recomputed again.
    /// </summary>
    public void EnableHintSystem()
    {
        PauseHintLoop();
        
        _isOverridden = false;
        OnCurrentHintStateChanged();
    }

    /// <summary>
    /// The states form a loop through the CurrentHintState assignments in the callbacks below:
    /// WAITING, then after the initial delay IN_PROGRESS, after 3 seconds BETWEEN_HINTS, after
    /// another 3 seconds CYCLING, then back to IN_PROGRESS with the next hint.
    /// </summary>
    private void OnCurrentHintStateChanged()
    {
        switch (_myHintState)
        {
            case HintState.HINT_WAITING:
                WaitForInitialHint();
                break;
            case HintState.HINT_PAUSED:
                PauseHintLoop();
                break;
            case HintState.HINT_IN_PROGRESS:
                AnimateActiveHint();
                break;
            case HintState.HINT_CYCLING:
                CycleActiveHint();
                break;
            case HintState.BETWEEN_HINTS:
                WaitForDelayBetweenHints();
                break;
            default:
                {
                    // Every HintState value needs its own case here, or reaching that state
                    // throws.
                    throw new Exception("Unhandled hint state");
                }
        }
    }

    /// <summary>
    /// Checks every cell in the active area against its right and upper neighbour, so each adjacent
    /// pair is visited once, and tries the swap in both directions. Only hints of the best priority
    /// seen so far are kept. The returned list is the _activeHints field itself, so its contents
    /// change on the next call.
    /// </summary>
    public List<Hint> FindAllActiveHints()
    {
        _activeHints.Clear();
        // Resets the best priority so this scan is not compared against the level left by the
        // previous scan.
        _activePriority = Hint.HintPriority.INVALID;

        // Temporary swaps are made on this copy so the live board and its blocks are never changed
        // by the search.
        SimpleBoardModel cloned = new SimpleBoardModel(this);
        Vector2Int[] directions = new Vector2Int[] { Vector2Int.right, Vector2Int.up };
        // Upper bounds are exclusive, and a neighbour can fall one past the active area; the
        // IsActiveRange checks below reject such pairs.
        for (int x = cloned.ActiveMinX; x < cloned.ActiveMaxX; ++x)
        {
            for (int y = cloned.ActiveMinY; y < cloned.ActiveMaxY; ++y)
            {
                for (int i = 0; i < 2; ++i)
                {
                    int toX = x + directions[i].x;
                    int toY = y + directions[i].y;

                    TileModel fromTile = cloned.GetTile(x, y);
                    TileModel toTile = cloned.GetTile(toX, toY);

                    // Both tiles must exist, be inside the active area and hold no container
                    // block; a tile with a container block never takes part in a hint.
                    if (fromTile != null && fromTile.ContainerBlock() == null && cloned.IsActiveRange(x, y)
                        && toTile != null && toTile.ContainerBlock() == null && cloned.IsActiveRange(toX, toY))
                    {
                        // Either block may be null when a tile has nothing swappable, in which
                        // case FindHintForSwap returns null and no hint is added.
                        BlockModel firstBlock = fromTile.SwappableBlock();
                        BlockModel secondBlock = toTile.SwappableBlock();

                        Hint firstHint = FindHintForSwap(cloned, firstBlock, secondBlock);
                        CheckHintPriorityAndAddToQueue(firstHint);

                        // Example: if moving the right block onto the left one gives
                        // POWERUP_COMBINE, trying the reverse would only produce the same pair
                        // again, so it is skipped.
                        if (firstHint == null || firstHint.Priority != Hint.HintPriority.POWERUP_COMBINE)
                        {
                            // Try the reverse swap unless its a powerup combine in which case reverse ordering is also suppressed
                            Hint secondHint = FindHintForSwap(cloned, secondBlock, firstBlock);
                            CheckHintPriorityAndAddToQueue(secondHint);
                        }
                    }
                }
            }
        }

        return _activeHints;
    }

    /// <summary>
    /// A null hint is ignored. A hint that compares higher than the current best replaces the whole
    /// list, an equal one is appended, and a lower one is dropped. Example: two hints are held at
    /// one level and a higher one arrives, so the list becomes just the new hint and
    /// _activePriority moves up to its level.
    /// </summary>
    private void CheckHintPriorityAndAddToQueue(Hint hint)
    {
        if (hint != null && _activeHints != null)
        {
            int priorityDifference = Hint.Compare(hint.Priority, _activePriority);
            if (priorityDifference > 0)
            {
                _activeHints.Clear();
                _activeHints.Add(hint);
                _activePriority = hint.Priority;
            }
            else if (hint.Priority == _activePriority)
            {
                _activeHints.Add(hint);
            }
        }
    }

    /// <summary>
    /// Returns a hint for moving blockToMove into blockToReplace's cell, or null. Two blocks that
    /// form a special match give a POWERUP_COMBINE hint without touching the board. Otherwise the
    /// swap is made on the copy, matches are looked for, and the swap is undone.
    /// </summary>
    private Hint FindHintForSwap(SimpleBoardModel board, BlockModel blockToMove, BlockModel blockToReplace)
    {
        Hint validHint = null;
        if (blockToMove != null && blockToReplace != null)
        {
            int fromX = blockToMove.X;
            int fromY = blockToMove.Y;
            int toX = blockToReplace.X;
            int toY = blockToReplace.Y;

            // Special matches are decided from the two block types only, so no board lookup is
            // needed for them.
            bool isSpecialMatch = _finder.IsSpecialMatch(blockToMove.Type, blockToReplace.Type);
            if (isSpecialMatch)
            {
                // Combining powerups is always a valid hint option
                List<BlockModel> matches = new List<BlockModel> { blockToMove, blockToReplace };
                List<BlockTypes> triggeringTypes = new List<BlockTypes> { blockToMove.Type, blockToReplace.Type };
                validHint = new Hint(matches, triggeringTypes, Hint.HintPriority.POWERUP_COMBINE, fromX, fromY, toX, toY);
            }
            else
            {
                // Temporarily swap blocks
                bool swapped = board.SimpleSwap(fromX, fromY, toX, toY);
                if (swapped == true)
                {
                    // We only need to happen for one swappable block, the finder will find all matches in the directions along which the operating block lies
                    List<BlockModel> matchesList = _finder.GetConnectedObjects(board, blockToMove);
                    MatchCombo matchCombo = _finder.GetMatch(board, matchesList);

                    if (matchCombo != null)
                    {
                        validHint = new Hint(matchCombo, fromX, fromY, toX, toY);
                    }

                    // Swap back
                    board.SimpleSwap(toX, toY, fromX, fromY);
                }
            }
        }

        return validHint;
    }

    /// <summary>
    /// While the override flag is set, the current list and index are left unchanged.
    /// </summary>
    public void RollHint()
    {
        if (!_isOverridden)
        {
            FindAllActiveHints();

            PickRandomHint();
        }
    }

    /// <summary>
    /// With no hints the index keeps its old value; the users of the index below first check that
    /// the list is not empty.
    /// </summary>
    private void PickRandomHint()
    {
        if (_activeHints.Count > 0)
        {
            _activeHintIndex = Random.Range(0, _activeHints.Count);
        }
    }

    /// <summary>
    /// Moves to the next hint and wraps to the start. Example: with 3 hints, index 2 becomes 3,
    /// which is past the end, so it resets to 0.
    /// </summary>
    private void CycleActiveHint()
    {
        _activeHintIndex++;
        if (_activeHintIndex >= _activeHints.Count)
        {
            _activeHintIndex = 0;
        }

        CurrentHintState = HintState.HINT_IN_PROGRESS;
    }

    /// <summary>
    /// With no BoardRoot nothing is scheduled and the loop stays in WAITING until it is dispatched
    /// again. The stored tween id lets PauseHintLoop cancel the call.
    /// </summary>
    private void WaitForInitialHint()
    {
        if (BoardUtil.BoardRoot != null)
        {
            _hintWaitingTween = LeanTween.delayedCall(BoardUtil.BoardRoot, HINT_INITIAL_DELAY_SECONDS, ()=> 
                {
                    if (!_isOverridden)
                    {
                        FindAllActiveHints();

                        PickRandomHint();
                    }

                    // The state moves on even when the override flag skipped the search, so an
                    // overriding hint list is still animated.
                    CurrentHintState = HintState.HINT_IN_PROGRESS;
                }).id;
        }
    }

    /// <summary>
    /// With no hints nothing is scheduled, so the loop stops here until something dispatches it
    /// again.
    /// </summary>
    private void WaitForDelayBetweenHints()
    {
        if (_activeHints.Count > 0 && BoardUtil.BoardRoot != null)
        {
            _betweenHintsTween = LeanTween.delayedCall(BoardUtil.BoardRoot, 3f, ()=>
                {
                    CurrentHintState = HintState.HINT_CYCLING;
                }).id;
        }
    }

    /// <summary>
    /// Stops the loop when there is nothing to show, the game is over or there is no root to attach
    /// the timer to. Otherwise it plays the sound, raises the swap event for the current hint and
    /// moves to BETWEEN_HINTS after 3 seconds.
    /// </summary>
    private void AnimateActiveHint()
    {
        if (_activeHints.Count > 0 && TopState != TopBoardState.GAMEOVER && BoardUtil.BoardRoot != null)
        {
            SoundManager.PlaySFX("match_hint");

            _hintSwapEvent(_activeHints[_activeHintIndex]);

            _hintInProgressTween = LeanTween.delayedCall(BoardUtil.BoardRoot, 3f, ()=> {
                CurrentHintState = HintState.BETWEEN_HINTS;
            }).id;
        }
    }

    /// <summary>
    /// A stored id of -1 means no call of that kind was scheduled. Only timers are cancelled; the
    /// stored state is left as it is, so EnableHintSystem can resume from it.
    /// </summary>
    private void PauseHintLoop()
    {
        if (_hintWaitingTween != -1)
        {
            LeanTween.cancel(BoardUtil.BoardRoot, _hintWaitingTween);
        }
        if (_hintInProgressTween != -1)
        {
            LeanTween.cancel(BoardUtil.BoardRoot, _hintInProgressTween);
        }
        if (_betweenHintsTween != -1)
        {
            LeanTween.cancel(BoardUtil.BoardRoot, _betweenHintsTween);
        }
        if (_hintOverrideDelayTween != -1)
        {
            LeanTween.cancel(BoardUtil.BoardRoot, _hintOverrideDelayTween);
        }
    }
    #region Loot Spawning
    /// <summary>
    /// Starting with an empty delegate lets _initLootSpawn raise the event even when no handler is
    /// registered.
    /// </summary>
    private event OnSpawnLoots _spawnLoots = delegate {};

    public void RegisterForSpawnLoots(OnSpawnLoots handler)
    {
        _spawnLoots += handler;
    }

    public void UnregisterForSpawnLoots(OnSpawnLoots handler)
    {
        _spawnLoots -= handler;
    }

    public Queue<LootDrop> LootSpawnQueue { get { return _lootSpawnQueue; } set { _lootSpawnQueue = value; } }

    public int RewardPoolId { get { return _rewardPoolId; } set { _rewardPoolId = value; } }
    public List<BlockValuePair> RewardLoots { get { return _rewardLoots; } set { _rewardLoots = value; } }
    public int PenaltyPoolId { get { return _penaltyPoolId; } set { _penaltyPoolId = value; } }
    public List<BlockValuePair> PenaltyLoots { get { return _penaltyLoots; } set { _penaltyLoots = value; } }
    public int DualAltLootPoolId { get { return _dualAltLootPoolId; } set { _dualAltLootPoolId = value; } }
    public int LargeLootPoolId { get { return _largeLootPoolId; } set { _largeLootPoolId = value; } }

    public List<List<BlockValuePair>> LootPools { get { return _lootPools; } set { _lootPools = value; } }

    /// <summary>
    /// Only a DUAL_ALTERNATOR or LARGE_LOOT block asking for a reward resolves a pool index. Every
    /// other case keeps -1, logs an error and returns null. A null block returns null without
    /// logging.
    /// </summary>
    private List<BlockValuePair> getPool(BlockModel block, bool isReward)
    {
        List<BlockValuePair> pool = null;
        if (block != null)
        {
            int index = -1;
            if (block.Type == BlockTypes.DUAL_ALTERNATOR)
            {
                if (isReward)
                {
					index = DualAltLootPoolId;
                }
            }
            else if (block.Type == BlockTypes.LARGE_LOOT)
            {
                if (isReward)
                {
					index = LargeLootPoolId;
                }
            }

            // Also guards against pool ids that point past the end of LootPools.
            if (index >= 0 && index < LootPools.Count)
            {
                pool = LootPools[index];
            }
            else
            {
                Log.Error(this, "Loot pool is not set for block type: " + block.Type.ToString());
            }
        }

        return pool;
    }
		
	/// <summary>
	/// Only queues the drop; nothing is placed until ProcessLootQueue runs. An explicit selections
	/// list is used in place of the spawner's pool. The drop is silently skipped when there is no
	/// queue, no pool or no tile at (x, y).
	/// </summary>
	public void DropLoot(int x, int y, int count, BlockModel spawner, bool isReward, List<BlockValuePair> selections = null, float delay = 0.0f)
	{
		if (_lootSpawnQueue != null)
		{
			List<BlockValuePair> pool = null;
			if (selections != null)
			{
				pool = selections;
			}
			else
			{
				pool = getPool(spawner, isReward);
			}

			if (pool != null)
			{
				// Queue it up
				TileModel tile = GetTile(x, y);
				if (tile != null)
				{
					_lootSpawnQueue.Enqueue(new LootDrop(tile, count, spawner, pool, delay));
					// Raised so the caller knows the queue has work; it is not cleared in this
					// code.
					NeedLootSpawn = true;
				}
            }
		}
	}

    /// <summary>
    /// Places count loot blocks and then notifies listeners once. The two arrays are parallel:
    /// entry i holds the loot and its tile, or both stay null when no destination was found for
    /// that drop.
    /// </summary>
    private void _initLootSpawn(TileModel origin, int count, BlockModel spawner, List<BlockValuePair> pool, float delay = 0.0f)
    {
        BlockModel[] loots = new BlockModel[count];
        TileModel[] destinations = new TileModel[count];

        // Determine where this spawner divides from
        TileModel[] spawnLocations;
        if (spawner.IsLarge)
        {
            // A large spawner is read as a LargeObstacleModel covering the 2x2 cells from its X,Y
            // to X+1,Y+1, and all four cells serve as possible starting points.
            LargeObstacleModel asLarge = spawner as LargeObstacleModel;
            spawnLocations = new TileModel[]
            {
                GetTile(asLarge.X, asLarge.Y),
                GetTile(asLarge.X+1, asLarge.Y),
                GetTile(asLarge.X, asLarge.Y+1),
                GetTile(asLarge.X+1, asLarge.Y+1)
            };
        }
        else
        {
            spawnLocations = new TileModel[]
            {
                origin
            };
        }

		string debug = string.Empty;
        for (int i = 0; i < count; ++i)
        {
            Log.Debug(this, spawnLocations.ToString());
            // Determine where to drop it and how many to drop
            TileModel destination = GetLootDestination(spawnLocations);

            // Create block
            if (destination != null)
            {
                // Colored loot takes the colour of the swappable block it lands on, so the drop
                // matches what it covers. On an empty destination the colour comes from
                // ColorRatios.
                BlockColors compareColor = BlockColors.NONE;
                if (destination.HasSwappableBlock())
                {
                    compareColor = destination.SwappableBlock().Color;
                }
                BlockModel newLoot = SelectRandomLoot(pool, ColorRatios, compareColor);

                loots[i] = newLoot;
                destinations[i] = destination;

                newLoot.stepCount = 0;
				// The existing block on the loot's layer is removed first, so the loot replaces it
				// rather than being stacked.
				destination.RemoveBlockFromLayer(newLoot.TileLayer);
				destination.SetBlockOnLayer(newLoot, newLoot.TileLayer);
				debug += "--Dropping loot: " + newLoot.ToString() + " to " + destination.ToString() + "\n";
            }
        }

        // Notify watchers of the dropped loot
        _spawnLoots(origin, loots, destinations, delay);
		Log.Debug(this, debug);
    }

    /// <summary>
    /// Empties the whole queue in FIFO order, so drops are placed in the order DropLoot queued
    /// them.
    /// </summary>
    public void ProcessLootQueue()
    {
        if (_lootSpawnQueue != null)
        {
            bool needsProcessing = _lootSpawnQueue.Count > 0;
            if (needsProcessing)
            {
                while (_lootSpawnQueue.Count > 0)
                {
                    LootDrop loot = _lootSpawnQueue.Dequeue();
                    _initLootSpawn(loot.Origin, loot.Count, loot.Spawner, loot.LootPool,  loot.Delay);
                }
            }
        }
    }

    /// <summary>
    /// Builds a weights array that mirrors the pool list, with 0 for null entries. Example: entries
    /// A with Value 1 and B with Value 3 give weights [1, 3], and ChooseFromWeight returns an index
    /// into that list. The chosen template is copied so the pool entry itself is never changed.
    /// </summary>
    public static BlockModel SelectRandomLoot(List<BlockValuePair> loots, Dictionary<string, float> colors, BlockColors setColor = BlockColors.NONE)
    {
        BlockModel selection = null;
        if (loots != null)
        {
            float[] weights = new float[loots.Count];
            for (int i = 0; i < weights.Length; ++i)
            {
                BlockValuePair pair = loots[i];
                if (pair != null)
                {
                    weights[i] = pair.Value;
                }
            }

            int weightedChoice = Util.ChooseFromWeight(weights);
            if (loots[weightedChoice].Block != null)
            {
                selection = loots[weightedChoice].Block.Copy();

                // Only colored types get a colour: setColor wins when given, otherwise the colour
                // is drawn from the ratio table.
                if (BlockModel.IsAnyColoredType(selection))
                {
                    if (setColor != BlockColors.NONE)
                    {
                        selection.Color = setColor;
                    }
                    else
                    {
                        selection.Color = SpawnerModel.GetColorFromRatio(colors);
                    }
                }
            }
        }

        return selection;
    }

    #endregion
    #region Build Step

    /// <summary>
    /// Instantly kills blocks next to the given X,Y if they are of the given color and destructable.
    /// </summary>
    /// <param name="x">the x component</param>
    /// <param name="y">the y component</param>
    /// <param name="color">the color to match in case we need to</param>
    /// <param name="delay">delay for animation</param>
    public void ClearAdjacentBlocks(int x, int y, MatchCombo combo, BlockColors color = BlockColors.NONE, float delay = 0.0f)
    {
        // GetActiveTile gives null outside the active area, so neighbours off the board or off the
        // active area are skipped.
        TileModel[] adjacentTiles = new TileModel[4];
        adjacentTiles[0] = GetActiveTile(x, y + 1);
        adjacentTiles[1] = GetActiveTile(x, y - 1);
        adjacentTiles[2] = GetActiveTile(x - 1, y);
        adjacentTiles[3] = GetActiveTile(x + 1, y);

        for (int i = 0; i < adjacentTiles.Length; ++i)
        {
            if (adjacentTiles[i] != null)
            {
                BlockModel[] blocks = adjacentTiles[i].Blocks;

                // Layers are walked from the highest index down, and the first block that reacts
                // ends the loop, so at most one block per neighbouring tile is hit. Example: a
                // tile with a breakable block on layer 2 and another on layer 0 loses only the
                // layer-2 block.
                for (int j = blocks.Length-1; j >= 0; --j)
                {
                    BlockModel block = blocks[j];
                    bool didSomething = false;

                    if (block != null)
                    {
                        bool partOfMatch = false;

                        // Neighbours whose cell holds a block from this combo are left alone here.
                        if (combo != null)
                        {
                            for (int k = 0; k < combo.matches.Count; ++k)
                            {
                                BlockModel matchBlock = combo.matches[k];
                                if (matchBlock != null && matchBlock.X == adjacentTiles[i].X && matchBlock.Y == adjacentTiles[i].Y)
                                {
                                    partOfMatch = true;
                                    break;
                                }
                            }
                        }

                        if (!partOfMatch)
                        {
                            // This block is part of no match, let's check for specials

                            // try top priority
                            if (block.Type == BlockTypes.COLORED_PIE)
                            {
                                ColoredPieModel pie = block as ColoredPieModel;
                                if (pie != null)
                                {
                                    pie.BreakForColor(color, new Vector2Int(x, y), delay);
                                    didSomething = true;
                                }
                            }
                            else if (block is LargeAmuletModel)
                            {
                                LargeAmuletModel cloud = block as LargeAmuletModel;
                                // Large models span several cells and can be next to more than one
                                // cleared cell; LayerRemoved makes them break only once.
                                if (cloud != null && !cloud.LayerRemoved)
                                {
                                    cloud.LayerRemoved = true;
                                    cloud.Break(delay);
                                    didSomething = true;
                                }
                            }
                            else if (block is LargeObstacleModel)
                            {
                                LayeredBlockModel larged = block as LargeObstacleModel;
                                if (larged != null && !larged.LayerRemoved)
                                {
                                    larged.LayerRemoved = true;
                                    larged.Break(delay); 
                                    didSomething = true;
                                }
                            }
                            else if (block is StationaryColorBlockModel)
                            {
                                LayeredBlockModel layered = block as LayeredBlockModel;
                                if (layered != null && layered.Color == color)
                                {
                                    layered.Break(delay);
                                    didSomething = true;
                                }
                            }
                            else if (block.Type == BlockTypes.STATIONARY_COLOR_BLOCK)
                            {
                                LayeredBlockModel layered = block as LayeredBlockModel;
                                if (layered != null && layered.Color == color)
                                {
                                    layered.Break(delay);
                                    didSomething = true;
                                }
                            }
                            else if (block.AdjacentlyBreakable)
                            {
                                block.Break(delay);
                                didSomething = true;
                            }
                            // this is saved for layered obstacles, we are not clearing more than one layer with this system
                        }
                    }

                    // Stops after the first block this tile reacted with; deeper layers are kept
                    // for later clears.
                    if (didSomething)
                    {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// After the delay, adds 4000 points when a game model exists, raises GoldCollectedEvent and
    /// reports an "egg" collection. The tween id is not kept, so PauseHintLoop cannot cancel this
    /// call.
    /// </summary>
    public void CollectEgg(float delay)
    {
        LeanTween.delayedCall(BoardUtil.BoardRoot, delay, ()=>
            {
                if (BoardUtil.InGameModel != null)
                {
                    BoardUtil.InGameModel.MyScoreModel.AddPoints(4000);
                }

                GoldCollectedEvent.Invoke();

				ServiceManager.SocialEventsManager.Collect("egg");
            }
        );
    }
    #endregion

    #region Cover cannons
    /// <summary>
    /// Each cannon in the active area counts down one tick and fires when it reaches 0. Returns
    /// true if any cannon fired. When AllowTickCoverCannons is false, this call ticks nothing and
    /// only sets it back to true. Example: after it is cleared, the first call skips the ticks and
    /// the second call ticks again.
    /// </summary>
    public bool shootCoverCannons()
    {
        bool hasFired = false;

        if (CoverCannonsOnBoard != null)
        {
            foreach (CoverCannonModel model in CoverCannonsOnBoard)
            {
                // Only count on-board cannons for the tick
                if (IsActiveRange(model.X, model.Y) && AllowTickCoverCannons)
                {
                    model.Tick();
                    if (model.Ticks == 0)
                    {
                        model.Fire();
                        hasFired = true;
                    }
                }
            }

            if (!AllowTickCoverCannons)
            {
                AllowTickCoverCannons = true;
            }
        }

        return hasFired;
    }
    #endregion
    #region Dynamic Obstacles

    /// <summary>
    /// All three spreader events start with empty delegates so they can be raised without a null
    /// check.
    /// </summary>
    private event HatchSpreaderEventHandler _obstacleSpreaderHatch = delegate {};

    public void RegisterForCarrierHatchEvent(HatchSpreaderEventHandler handler)
    {
        _obstacleSpreaderHatch += handler;
    }

    public void UnregisterForCarrierHatchEvent(HatchSpreaderEventHandler handler)
    {
        _obstacleSpreaderHatch -= handler;
    }

    private event MoveSpreaderEventHandler _obstacleSpreaderMove = delegate {};

    public void RegisterForCarrierMoveEvent(MoveSpreaderEventHandler handler)
    {
        _obstacleSpreaderMove += handler;
    }

    public void UnregisterForCarrierMoveEvent(MoveSpreaderEventHandler handler)
    {
        _obstacleSpreaderMove -= handler;
    }

    private event AdjacentBuilderHandler _adjacentBuildEvent = delegate {};

    public void RegisterForAdjacentBuildEvent(AdjacentBuilderHandler handler)
    {
        _adjacentBuildEvent += handler;
    }

    public void UnregisterForAdjacentBuildEvent(AdjacentBuilderHandler handler)
    {
        _adjacentBuildEvent -= handler;
    }

    /// <summary>
    /// MaxObstacleLayers and SpreaderSample are plain pass-throughs to their backing fields.
    /// </summary>
    public int MaxObstacleLayers { get { return _maxLayers; } set { _maxLayers = value; } }
    public BlockModel SpreaderSample { get { return _spreaderSample; } set { _spreaderSample = value; } }

    /// <summary>
    /// Replaces all four lists with new empty ones, dropping earlier contents. SpreaderSample is
    /// loaded only when the resource manager exists, and moveSource copies it for every new
    /// obstacle.
    /// </summary>
    private void initObstacleSpreaderManager()
    {
        if (GameResourceManager.instance != null)
        {
            SpreaderSample = GameResourceManager.instance.GetBlockModel("cocoon_1");
        }
        ObstacleSources = new List<ObstacleBuilderModel>();
        AdjacentBuilders = new List<AdjacentBuilderModel>();
        ZoomClouds = new List<ZoomCloudModel>();
        _hatchList = new List<TileModel>();
    }

    /// <summary>
    /// Appends without checking for duplicates, and does nothing until initObstacleSpreaderManager
    /// has created the list.
    /// </summary>
    public void MarkForHatch(TileModel spawn)
    {
        if (_hatchList != null)
        {
            _hatchList.Add(spawn);
        }
    }

    /// <summary>
    /// Matches by board position, not by reference. Only the last entry at that position is
    /// removed.
    /// </summary>
    public void RemoveSource(ObstacleCarrierModel source)
    {
        if (ObstacleSources != null)
        {
            for (int i = ObstacleSources.Count-1; i >= 0; --i)
            {
                if (ObstacleSources[i].X == source.X && ObstacleSources[i].Y == source.Y)
                {
                    ObstacleSources.RemoveAt(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Same rule as RemoveSource: matched by position, and only the last match is removed.
    /// </summary>
    public void RemoveZoomCloud(ZoomCloudModel cloud)
    {
        if (ZoomClouds != null)
        {
            for (int i = ZoomClouds.Count-1; i >= 0; --i)
            {
                if (ZoomClouds[i].X == cloud.X && ZoomClouds[i].Y == cloud.Y)
                {
                    ZoomClouds.RemoveAt(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Sources move in list order. moveSource never changes the list, so iterating by index is
    /// stable here.
    /// </summary>
    public void MoveObstacleSource()
    {
        if (ObstacleSources != null && ObstacleSources.Count > 0)// null check so we can re-use this model for other situations
        {
            for (int i = 0; i < ObstacleSources.Count; ++i)
            {
                moveSource(ObstacleSources[i]);
            }
        }
    }

    /// <summary>
    /// Builders inside the active area count down and build when they reach 0, using the active
    /// weight balance. If any built, the event fires once with the whole builder list rather than
    /// only those that built.
    /// </summary>
    public bool TriggerAdjacentBuilders()
    {
        bool builtCocoon = false;

		// only do this for carriers that are adjacent
		if (AdjacentBuilders != null)
		{
			for (int i = 0; i < AdjacentBuilders.Count; ++i)
			{
                if (IsActiveRange(AdjacentBuilders[i].X, AdjacentBuilders[i].Y)) 
                {
                    AdjacentBuilders[i].Tick();
                    if (AdjacentBuilders[i].Ticks == 0)
                    {
                        AdjacentBuilders[i].Build(_activeWeightBalance);
                        builtCocoon = true;
                    }
                }
			}

            if (builtCocoon)
            {
                _adjacentBuildEvent(AdjacentBuilders);
            }
		}

        return builtCocoon;
    }

    /// <summary>
    /// Same countdown as the adjacent builders, but a cloud that zooms raises no event here.
    /// </summary>
    public bool TriggerZoomClouds()
    {
        bool triggered = false;

        if (ZoomClouds != null)
        {
            for (int i = 0; i < ZoomClouds.Count; ++i)
            {
                if (IsActiveRange(ZoomClouds[i].X, ZoomClouds[i].Y))
                {
                    ZoomClouds[i].Tick();
                    if (ZoomClouds[i].Ticks == 0)
                    {
                        ZoomClouds[i].Zoom();
                        triggered = true;
                    }
                }
            }
        }

        return triggered;
    }

    /// <summary>
    /// Moves the carrier to a random valid tile, or leaves it in place when there is none, and then
    /// spreads on the destination. An empty destination gets a copy of SpreaderSample and counts
    /// toward weight-balance progress. A tile that already holds a spreading obstacle gets a 0.5
    /// layer instead. Listeners then get the old tile, the new tile and the carrier's layer.
    /// </summary>
    private void moveSource(ObstacleCarrierModel src)
    {
        if (src != null && IsActiveRange(src.X, src.Y))
        {
            TileModel spawn = GetTile(src.X, src.Y);
            TileModel destination = null;
            List<TileModel> validDestinations = src.FindValidDestinations();

            if (validDestinations != null && validDestinations.Count > 0)
            {
                // Remove the source from the board
                int destinationIndex = Random.Range(0, validDestinations.Count);
                spawn = GetTile(src.X, src.Y);
                destination = validDestinations[destinationIndex];

                // A single-use waypoint is used up when the carrier leaves it.
                if (spawn.IsSingleUseWayPoint())
                {
                    spawn.RemoveWayPoint();
                }

                // The old layer slot is cleared directly so the carrier is not held by two tiles
                // at once.
                spawn.Blocks[src.TileLayer] = null;
				destination.AddBlock(src);
            }
            else
            {
                // When the carrier cannot move, spawn and destination are the same tile, so the
                // obstacle spreads under the carrier itself.
                destination = spawn;
            }

            if (destination != null && spawn != null)
            {
                SpreadingObstacleModel alreadyThere = destination.ContainerBlock() as SpreadingObstacleModel;
                // Progress stays 0 when an existing obstacle only gains a layer or when there is
                // no weight balance, and 0 is still broadcast.
                float progress = 0.0f;
                if (alreadyThere == null)
                {
                    BlockModel sample = SpreaderSample.Copy();
                    destination.AddBlock(sample);
                    if (_activeWeightBalance != null)
                    {
                        progress = _activeWeightBalance.UpdateProgress(sample, false);
                    }
                }
                else
                {
                    alreadyThere.AddLayer(0.5f);
                }

                broadcastProgress( progress );

                _obstacleSpreaderMove(spawn, destination, src.TileLayer);
            }
        }
    }
    #endregion
    #region Popsicles
    /// <summary>
    /// Raised with no arguments once per popsicle collected in CheckPopsiclesRevealed.
    /// </summary>
    private event CollectPopsicleHandler _collectPopsicle = delegate {};

    public void RegisterForCollectPopsicleEvent(CollectPopsicleHandler handler)
    {
        _collectPopsicle += handler;
    }

    public void UnregisterForCollectPopsicleEvent(CollectPopsicleHandler handler)
    {
        _collectPopsicle -= handler;
    }

    /// <summary>
    /// Yields the popsicle's Width x Height rectangle row by row from its X,Y. Cells outside the
    /// active area come back as null, so every caller must handle null. It is lazy, so the tiles
    /// are looked up again on each loop.
    /// </summary>
    public IEnumerable<TileModel> PopsicleLocationIterator(PopsicleModel pm)
    {
        for (int y = pm.Y; y < pm.Y + pm.Height; ++y)
        {
            for (int x = pm.X; x < pm.X + pm.Width; ++x)
            {
                yield return GetActiveTile(x, y);
            }
        }
    }

    /// <summary>
    /// Only popsicles not yet collected count. Once a match is found the inner search is skipped,
    /// but the outer loop still runs to the end.
    /// </summary>
    public bool IsPopsicleHere(int x, int y)
    {
        bool flag = false;

        for (int i = 0; i < _popsicles.Count; ++i)
        {
            PopsicleModel m = _popsicles[i];
            if (!m.Collected())
            {
                if ( !flag )
                {
                    foreach (var iter in PopsicleLocationIterator(m))
                    {
                        TileModel model = iter as TileModel;
                        if ( model != null )
                        {
                            if (model.X == x && model.Y == y)
                            {
                                flag = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        return flag;
    }

    /// <summary>
    /// A popsicle is collected only when every cell it covers is in the active area and free of
    /// ice, and (x, y) is one of those cells. So clearing ice elsewhere never collects it.
    /// </summary>
    public void CheckPopsiclesRevealed(int x, int y)
    {
        for (int i = 0; i < _popsicles.Count; ++i)
        {
            PopsicleModel m = _popsicles[i];
            if (!m.Collected())
            {
                bool allFree = true;
                bool changeTile = false;
                foreach (var iter in PopsicleLocationIterator(m))
                {
                    TileModel model = iter as TileModel;
                    if ( model != null )
                    {
                        if (model.X == x && model.Y == y)
                        {
                            changeTile = true;
                        }
                        
                        if (model.GetIceBlock() != null)
                        {
                            allFree = false;
                            // Leaving at the first ice block may skip the cell that would set
                            // changeTile; this does not matter because allFree is already false.
                            break;
                        }
                    }
                    else
                    {
                        // A cell outside the active area counts as still covered.
                        allFree = false;
                    }
                }

                if (allFree == true)
                {
                    if (changeTile == true)
                    {
                        // With this config flag, every swappable block over the popsicle breaks
                        // with a 0.5 delay as it is collected.
                        if (GameConfig.instance.ArePopsiclesNukingBlocks)
                        {
                            foreach (TileModel model in PopsicleLocationIterator(m))
                            {
                                TileModel tile = model as TileModel;
                                if (tile != null && tile.HasSwappableBlock())
                                {
                                    BreakBlock(tile.X, tile.Y, 0.5f);
                                }
                            }
                        }

                        if (m.MyTileModel != null)
                        {
                            m.MyTileModel.RemovePopsicleBlock();
                        }
						// Collect marks the popsicle so later calls skip it. After that come the
						// stat, analytics and social report, the event and 5000 points.
						m.Collect();
						ServiceManager.Achievement.Stats.IncrementIntStat("collected_parakeets",1);
						ServiceManager.Analytics.PopsicleCollected(new Vector2Int(m.X, m.Y));
						ServiceManager.SocialEventsManager.Collect("parakeet");
                        _collectPopsicle();
                        // Score
                        if (BoardUtil.InGameModel != null)
                        {
                            BoardUtil.InGameModel.MyScoreModel.AddPoints(5000);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks collected popsicles too. The break leaves only the inner loop, so when several
    /// popsicles cover the cell the last one in the list wins. Example: popsicles 0 and 1 both
    /// cover (x, y), so 1 is returned.
    /// </summary>
    public PopsicleModel GetPopsicleIntersectingTile(int x, int y)
    {
        PopsicleModel result = null;
        for (int i = 0; i < _popsicles.Count; ++i)
        {
            foreach (var iter in PopsicleLocationIterator(_popsicles[i]))
            {
                TileModel tile = iter as TileModel;
                if (tile != null && tile.X == x && tile.Y == y)
                {
                    result = _popsicles[i];
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// True only when every cell of every popsicle, collected or not, is in the active area and
    /// holds ice. An empty list returns true.
    /// </summary>
    public bool ArePopsiclesCovered()
    {
        bool flag = true;

        for (int i = 0; i < _popsicles.Count; ++i)
        {
            if (!flag)
            {
                break;
            }

            PopsicleModel m = _popsicles[i];
            foreach (var iter in PopsicleLocationIterator(m))
            {
                TileModel model = iter as TileModel;
                if (model == null || model.GetIceBlock() == null)
                {
                    flag = false;
                    break;
                }
            }
        }

        return flag;
    }

    public bool HasPopsicles()
    {
        return _popsicles != null && _popsicles.Count > 0;
    }

    /// <summary>
    /// Unlike HasPopsicles, this expects _popsicles to be non-null.
    /// </summary>
    public int NumPopsicles()
    {
        return _popsicles.Count;
    }

    /// <summary>
    /// Rebuilds the list from tile layers in ForAllTiles order. Each entry gets a matching starting
    /// position at the same index in StartingPopsiclePositions.
    /// </summary>
    public void PopulatePopsicles()
    {
        StartingPopsiclePositions = new List<Vector2Int>();
        _popsicles.Clear();

        ForAllTiles(delegate(TileModel tile)
        {
            if (tile.HasPopsicleLayer())
            {
                PopsicleModel p = tile.PopsicleBlock();
                _popsicles.Add( p );

                StartingPopsiclePositions.Add( new Vector2Int(tile.X, tile.Y) );
            }
        });
    }

    public List<PopsicleModel> GetAllPopsicles()
    {
        return _popsicles;
    }

    /// <summary>
    /// Reads ids straight from tile layers rather than from _popsicles, so it works before
    /// PopulatePopsicles runs. Returns 0 when no tile has a popsicle.
    /// </summary>
    public int GetHighestPopsicleId()
    {
        int highest = 0;

        ForAllTiles(delegate(TileModel tile)
        {
            if (tile.HasPopsicleLayer())
            {
                PopsicleModel p = tile.PopsicleBlock();
                highest = Math.Max(p.PopsicleId, highest);
            }
        });

        return highest;
    }
    #endregion

    #region Fire Rockets
	/// <summary>
	/// Starts with an empty delegate like the other events, so it can be raised with no handlers
	/// registered.
	/// </summary>
	private event FireRocketHandler _breakRocketEvent = delegate{};

	public void RegisterForFireRocketEvent(FireRocketHandler handler)
	{
		_breakRocketEvent += handler;
	}

	public void UnregisterForFireRocketEvent(FireRocketHandler handler)
	{
		_breakRocketEvent -= handler;
	}
    #endregion
}
