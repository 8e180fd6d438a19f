/*
 * Runs the model side of a match-three board: spawner setup and per-move tuning, goal and obstacle
 * counting, tile lookups, swap testing and execution, match reduction, and the gravity pass that
 * refills the board. A valid Swap schedules ReduceMatches, which breaks matched blocks, places any
 * power-ups the matches create and schedules StartSwapBalance. StartSwapBalance calls
 * MoveBlocksDown repeatedly through BalanceStep until nothing moves, and then hands off to the
 * fall animation or to BalanceDone. These steps share MyState, maxDelay, balanceStepCount,
 * balanceTime, ExplodeQueue, LargeObstacles and SpawnersOnBoard. InitGoalTracker must run before
 * SetGoalTrackers or UpdateGoalTrackers, and UpdateDefaultSpawners fills the spawner list that
 * RegisterForEvents and BalanceStep walk.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public partial class BoardModel : MatchFinderBoardContext
{
    //=================================================
    // public functions
    //=================================================
    #region public_functions
    /// <summary>
    /// Resolves ice (spreadable obstacles) on the active board.
    /// </summary>
    public bool ResolveIce()
    {
        // Set by the delegate when at least one spreadable obstacle is broken, so the follow-up
        // reduction runs only when the board actually changed.
        bool result = false;
        ForAllActiveTiles(delegate(TileModel tile)
        {
            if (tile.ContainerBlock() != null && tile.ContainerBlock().Type == BlockTypes.SPREADABLE)
            {
                SpreadingObstacleModel so = tile.ContainerBlock() as SpreadingObstacleModel;
                // The break count is set to 1 just before tile.Break, so Break sees a single
                // remaining break whatever count the obstacle held.
                so.Breaks = 1;

                tile.Break(0.0f, true);

                result = true;
            }
        });

        if (result)
        {
            // Passing null means there is no special combo to resolve. ReduceMatches then
            // schedules the balance pass that refills the cells the ice left.
            ReduceMatches(null);
        }

        return result;
    }

    /// <summary>
    /// Rebuilds every cell of the full grid, not only the active range. Blocks, spawners and
    /// obstacles on the old tiles are dropped with them, and each new tile gets a back-reference to
    /// this board.
    /// </summary>
    public void ResetToEmptyBoard()
    {
        for (int y = 0; y < TileHeight; y++)
        {
            for (int x = 0; x < TileWidth; x++)
            {
                Tiles[x, y] = new TileModel(x, y);
                Tiles[x, y].MyBoardModel = this;
            }
        }
    }

    /// <summary>
    /// Subscribes OnTimedBlockSpawned on each non-null spawner in SpawnersOnBoard, which
    /// UpdateDefaultSpawners fills. UnregisterForEvents walks the same list, so the list should not
    /// change between the two calls.
    /// </summary>
    public void RegisterForEvents()
    {
        if (SpawnersOnBoard != null)
        {
            for (int i = 0; i < SpawnersOnBoard.Count; i++)
            {
                if (SpawnersOnBoard[i] != null)
                {
                    SpawnersOnBoard[i].RegisterForTimedBlockSpawnedEvent(OnTimedBlockSpawned);
                }
            }
        }
    }

    public void UnregisterForEvents()
    {
        if (SpawnersOnBoard != null)
        {
            for (int i = 0; i < SpawnersOnBoard.Count; i++)
            {
                if (SpawnersOnBoard[i] != null)
                {
                    SpawnersOnBoard[i].UnregisterForTimedBlockSpawnedEvent(OnTimedBlockSpawned);
                }
            }
        }
    }

    /// <summary>
    /// For each active column, scans from the highest active y toward ActiveMinY and gives the
    /// first Active tile it finds a spawner built from the board-level ratio map, spawn table and
    /// forced queue. The break limits each column to one spawner.
    /// </summary>
    public void CreateDefaultSpawners()
    {
        for (int x = ActiveMinX; x < ActiveMaxX; x++)
        {
            for (int y = ActiveMaxY - 1; y >= ActiveMinY; y--)
            {
                TileModel tile = GetActiveTile(x, y);

                if (tile.Active)
                {
                    tile.SetSpawner(new SpawnerModel(ColorRatioMap, SpawnTable, ForcedQueue));
                    // The "default" name is what UpdateDefaultSpawners and MoveBlocksDown test to
                    // tell these spawners from level-authored ones.
                    tile.GetSpawnerTop().Name = "default";
                    break;
                }
            }
        }
    }

    public void InitGoalTracker()
    {
        // MyGoalTrackers is only created here; SetGoalTrackers and CountGoals use it without a
        // null check.
        if (MyGoalTrackers == null)
            MyGoalTrackers = new List<GoalTrackerModel>();
    }

    /// <summary>
    /// Appends rather than replaces, so calling it twice with the same array lists each tracker
    /// twice.
    /// </summary>
    public void SetGoalTrackers(GoalTrackerModel[] goalTrackers)
    {
        for (int i = 0; i < goalTrackers.Length; i++)
        {
            MyGoalTrackers.Add(goalTrackers[i]);
        }
    }

    /// <summary>
    /// Every spawner ends up holding the same list reference as MyGoalTrackers, so trackers added
    /// to the board later are also seen by the spawners.
    /// </summary>
    public void UpdateGoalTrackers(GoalTrackerModel[] trackers)
    {
        SetGoalTrackers(trackers);
        // only update tiles with spawner (i.e. the ones on active range in most cases)
        for (int y = 0; y < TileHeight; y++)
        {
            for (int x = 0; x < TileWidth; x++)
            {
                // The loop covers the full grid, but GetActiveTile returns null outside the active
                // range, so only active tiles are visited.
                TileModel tile = GetActiveTile(x, y);

                if (tile != null)
                {
                    SpawnerModel spawner = tile.GetSpawnerTop();
                    if (spawner != null)
                    {
                        spawner.GoalTrackers = MyGoalTrackers;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks up per-move overrides by the move number as a string key. For example, move 5 looks
    /// for key "5" in each spawner's dynamic color ratio map and in its dynamic spawn table.
    /// </summary>
    public void UpdateColorRatios(int move)
    {
        for (int y = 0; y < TileHeight; y++)
        {
            for (int x = 0; x < TileWidth; x++)
            {
                TileModel tile = GetActiveTile(x, y);
                if (tile != null)
                {
                    SpawnerModel spawner = tile.GetSpawnerTop();
                    if (spawner != null)
                    {
                        // update dynamic color ratio if exists
                        if (spawner.DColorRatioMap != null)
                        {
                            string s = move.ToString();
                            if (spawner.DColorRatioMap.ContainsKey(s))
                            {
                                // if spawner has an empty color ratio then use world color ratio
                                if (spawner.HasEmptyColorRatio(s))
                                {
                                    // An empty entry for this move falls back to the board-wide
                                    // ColorRatios instead of leaving the spawner with nothing to
                                    // draw from.
                                    spawner.ColorRatios = ColorRatios;
                                }
                                // otherwise, use the local move color ratio
                                else
                                {
                                    spawner.UpdateMoveColorRatio(s);
                                }
                            }
                        }

                        // update dynamic spawn table (in move balance mode)
                        if (spawner.DynamicSpawnTable != null && spawner.DynamicBalanceMode == SpawnerModel.ColorBalanceMode.MOVE)
                        {
                            string s = move.ToString();
                            if (spawner.DynamicSpawnTable.ContainsKey(s))
                            {
                                // The spawn table is swapped only in MOVE balance mode.
                                // UpdateDefaultSpawners sets that mode on every spawner it visits,
                                // so after it runs this branch applies to all of them.
                                spawner.SpawnTable = spawner.DynamicSpawnTable[s];
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Update spawners on the board which doesn't have any SO/DO settings.
    /// </summary>
    public void UpdateDefaultSpawners()
    {
        // Spawners named "default" are rebound to the board-level ratio map, spawn table and
        // forced queue. Every spawner, default or not, gets the shared ShoeMgr, MOVE mode and an
        // entry in SpawnersOnBoard.
        for (int y = 0; y < TileHeight; y++)
        {
            for (int x = 0; x < TileWidth; x++)
            {
                TileModel tile = GetActiveTile(x, y);
                SpawnerModel spawner = tile != null ? tile.GetSpawnerTop() : null;
                if (spawner != null)
                {
                    if (spawner.Name == "default")
                    {
                        spawner.DColorRatioMap = ColorRatioMap;
                        spawner.SpawnTable = SpawnTable;
                        spawner.ForcedQueue = ForcedQueue;
                    }
                    // A spawner with no ratios for move "0" starts from the board-wide ratios.
                    if (spawner.HasEmptyColorRatio("0"))
                    {
                        spawner.ColorRatios = ColorRatios;
                    }
                    spawner.ShoeMgr = ShoeMgr;
                    spawner.DynamicBalanceMode = SpawnerModel.ColorBalanceMode.MOVE;

                    // Nothing here checks for earlier entries, so calling this method more than
                    // once adds each spawner again.
                    SpawnersOnBoard.Add(spawner);

                    // initializes spawner fixedcount dictionary
                    spawner.InitColorRatio();
                }
            }
        }
    }
    
    /// <summary>
    /// Removes spawners from every tile in the active rectangle, whether or not the tile is flagged
    /// Active.
    /// </summary>
    public void RemoveSpawners()
    {
        for (int x = ActiveMinX; x < ActiveMaxX; x++)
        {
            for (int y = ActiveMinY; y < ActiveMaxY; y++)
            {
                TileModel tile = GetActiveTile(x, y);
                tile.RemoveSpawners();
            }
        }
    }

    /// <summary>
    /// Adds to GoalsOnBoard and each tracker's OnBoard without resetting them first, so the totals
    /// grow with every call. A block that fits several trackers is counted once per tracker.
    /// </summary>
    public void CountGoals()
    {
        for (int x = ActiveMinX; x < ActiveMaxX; x++)
        {
            for (int y = ActiveMinY; y < ActiveMaxY; y++)
            {
                BlockModel block = GetSwappableBlock(x, y);
                if (block != null)
                {
                    for (int i = 0; i < MyGoalTrackers.Count; i++)
                    {
                        if (block.Type == MyGoalTrackers[i].MyGoal.BlockType)
                        {
                            // if color matches or the goal has no color
                            if (block.Color == MyGoalTrackers[i].MyGoal.Color ||
                                MyGoalTrackers[i].MyGoal.Color == BlockColors.NONE)
                            {
                                // A plain goal block counts as one. A layered one counts its
                                // remaining breaks, so a layered goal block with Breaks of 3 adds
                                // 3.
                                int breaks = 1;
                                if (block.IsLayered)
                                {
                                    LayeredBlockModel lb = block as LayeredBlockModel;
                                    breaks = lb.Breaks;
                                }

                                GoalsOnBoard += breaks;
                                MyGoalTrackers[i].OnBoard += breaks;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scans the half-open rectangle [xi, xf) by [yi, yf) through GetTile, so tiles outside the
    /// active area but inside the board are also counted. Every block layer of each tile is
    /// checked, and only blocks already present as keys are incremented; nothing is added to the
    /// dictionary.
    /// </summary>
    public void CountTypesWithInRange(int xi, int yi, int xf, int yf, ref Dictionary<BlockModel, int> counts)
    {
        if (counts != null)
        {
            for (int x = xi; x < xf; x++)
            {
                for (int y = yi; y < yf; y++)
                {
                    TileModel tile = GetTile(x, y);
                    if (tile != null)
                    {
                        for (int i = 0; i < tile.Blocks.Length; i++)
                        {
                            BlockModel block = tile.Blocks[i];
                            if (block != null && counts.ContainsKey(block))
                            {
                                counts[block] = counts[block] + 1;
                            }
                            else
                            {
                                // this is a hack for multiple types of mini amulet
                                foreach (BlockModel keys in counts.Keys)
                                {
                                    if (keys.Type == BlockTypes.MINI_AMULET && block != null &&
                                        block.Type == BlockTypes.MINI_AMULET)
                                    {
                                        counts[keys] = counts[keys] + 1;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Used when breaking the small frozen blocks to unfreeze the ice lock blocks 
    /// </summary>
    public void UnfreezeBlocks()
    {
        // Marks each listed block breakable. The list itself is left as is.
        if (FrozenBlocks != null)
        {
            for (int i = 0; i < FrozenBlocks.Count; i++)
            {
                BlockModel block = FrozenBlocks[i];
                if (block != null)
                {
                    block.Breakable = true;
                }
            }
        }
    }

    /// <summary>
    /// Counts blocks of type DROPDOWN in the swappable layer of the active rectangle.
    /// </summary>
    public int NumDropDownsOnBoard()
    {
        int result = 0;

        for (int x = ActiveMinX; x < ActiveMaxX; x++)
        {
            for (int y = ActiveMinY; y < ActiveMaxY; y++)
            {
                BlockModel block = GetSwappableBlock(x, y);

                if (block != null && block.Type == BlockTypes.DROPDOWN)
                {
                    result++;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Only each obstacle's anchor X,Y is tested against the active range, so a hippo whose anchor
    /// lies outside it is not counted.
    /// </summary>
    public int NumHippoOnBoard()
    {
        int result = 0;

        if (LargeObstacles != null && LargeObstacles.Count > 0)
        {
            for (int i = 0; i < LargeObstacles.Count; i++)
            {
                if (LargeObstacles[i].Type == BlockTypes.HIPPO && IsActiveRange(LargeObstacles[i].X, LargeObstacles[i].Y))
                {
                    result++;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Counts SHOE blocks in the swappable layer of the active rectangle. The shoe manager updates
    /// below rely on this count.
    /// </summary>
    public int NumShoesOnBoard()
    {
        int result = 0;

        for (int x = ActiveMinX; x < ActiveMaxX; x++)
        {
            for (int y = ActiveMinY; y < ActiveMaxY; y++)
            {
                BlockModel block = GetSwappableBlock(x, y);

                if (block != null && block.Type == BlockTypes.SHOE)
                {
                    result++;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Post move data manipulation for dynamic balance within special spawner.
    /// </summary>
    public void FixSpecialDropSpawners()
    {
        // do not do anything if necessary manager is null
        if (ShoeMgr != null)
        {
            // NotSpawned is derived from the fresh count. For example, TotalDropdowns of 10 with 3
            // shoes on the board leaves 7 not spawned.
            ShoeMgr.OnBoard = NumShoesOnBoard();
            ShoeMgr.NotSpawned = ShoeMgr.TotalDropdowns - ShoeMgr.OnBoard;
        }
    }

    /// <summary>
    /// No fudging manipulation, needed if you want to insert a fake move. (e.g. command move)
    /// </summary>
    public void RecountOnBoardForSpecialSpawners()
    {
        // Only OnBoard is refreshed, and NotSpawned keeps its previous value.
        if (ShoeMgr != null)
        {
            ShoeMgr.OnBoard = NumShoesOnBoard();
        }
    }

    /// <summary>
    /// Returns null outside the active range or for an empty cell. Most loops in this file rely on
    /// that null to skip cells.
    /// </summary>
    public TileModel GetActiveTile(int x, int y)
    {
        TileModel result = null;
        if (IsActiveRange(x, y) && Tiles[x, y] != null)
        {
            result = Tiles[x, y];
        }

        return result;

    }
    /// <summary>
    /// Used for checking obstacles
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public TileModel GetTile(int x, int y)
    {
        TileModel result = null;
        if (IsBoardRange(x, y) && Tiles[x, y] != null)
        {
            result = Tiles[x, y];
        }

        return result;
    }

    /// <summary>
    /// Checks raw grid bounds instead of IsBoardRange or IsActiveRange, so any in-grid cell
    /// qualifies. Returns null when the cell or its swappable block is missing.
    /// </summary>
    public BlockModel GetSwappableBlock(int x, int y)
    {
        BlockModel result = null;
        TileModel tile = null;
        if (x >= 0 && x < TileWidth && y >= 0 && y < TileHeight && Tiles[x, y] != null)
        {
            tile = Tiles[x, y];
            result = tile.SwappableBlock();
        }

        return result;
    }

    /// <summary>
    /// Same as GetSwappableBlock but with active range check
    /// </summary>
    public BlockModel GetActiveSwappableBlock(int x, int y)
    {
        BlockModel result = null;
        TileModel tile = null;
        if (IsActiveRange(x, y) && Tiles[x, y] != null)
        {
            tile = Tiles[x, y];
            result = tile.SwappableBlock();
        }

        return result;
    }

    /// <summary>
    /// The block is dropped without any notice when the tile is outside the active range or not
    /// Active.
    /// </summary>
    public void AddBlockAt(int x, int y, BlockModel bm)
    {
        TileModel tm = GetActiveTile(x, y);
        if (tm != null && tm.Active == true)
        {
            tm.AddBlock(bm);
        }
    }

    /// <summary>
    /// Anchors the obstacle at x,y and writes the same obstacle reference into every tile listed in
    /// Locations.
    /// </summary>
    public void AddLargeObstacleAt(int x, int y, LargeObstacleModel obstacle)
    {
        if (obstacle != null)
        {
            obstacle.X = x;
            obstacle.Y = y;
            obstacle.MyTileModel = GetTile(x, y);
            obstacle.MyBoardModel = this;

            if (obstacle.Locations != null)
            {
                for (int i = 0; i < obstacle.Locations.Count; i++)
                {
                    Vector2Int v = obstacle.Locations[i];
                    TileModel tm = GetTile(v.x, v.y);
                    if (tm != null)
                    {
                        // A large amulet clears only the block RemoveBlock takes. Any other
                        // obstacle clears every block on the tile it covers.
                        if (obstacle is LargeAmuletModel)
                            tm.RemoveBlock();
                        else
                            tm.RemoveAllBlocks();

                        tm.Blocks[6] = obstacle;
                    }
                    else
                    {
                        // A covered location without a tile is logged, but the obstacle is still
                        // added to LargeObstacles below.
                        Log.Error(typeof(BoardModel), "Detecting illegal placement of a large square block: " + obstacle + " at X:" + x + ", Y: " + y);
                    }
                }
            }

            LargeObstacles.Add(obstacle);
        }
    }

    /// <summary>
    /// This function is to make the specified large obstacle non-existant on the board.
    /// Sample use cases: large amulet/hippo blasting, large amulet/hippo detonating.
    /// </summary>
    public void RemoveLargeObstacle(LargeObstacleModel obstacle, float delay = 0.0f)
    {
        if (obstacle.Locations != null)
        {
            for (int i = 0; i < obstacle.Locations.Count; i++)
            {
                Vector2Int v = obstacle.Locations[i];
                TileModel tm = GetTile(v.x, v.y);
                if (tm != null)
                {
                    tm.RemoveBlockFromLayer(obstacle.TileLayer);
                }
            }
        }

        if (BlockModel.IsAnimalType(obstacle.Type) && HippoModeMgr != null)
        {
            HippoModeMgr.OnBoard--;
            HippoModeMgr.DecrementOnBoardForType(obstacle.ManagerType());

            // Counters and analytics change only for animal types, and only when HippoModeMgr
            // exists.
            ServiceManager.Analytics.HippoDespawned(new Vector2Int(obstacle.X, obstacle.Y));
        }

        if (LargeObstacles != null)
        {
            for (int i = 0; i < LargeObstacles.Count; i++)
            {
                if (LargeObstacles[i] != null && LargeObstacles[i].X == obstacle.X && LargeObstacles[i].Y == obstacle.Y)
                {
                    LargeObstacles[i] = null;
                    LargeObstacles.RemoveAt(i);
                    break;
                }
            }
        }

        // Do this even if delay is 0, be consistent.
        _destroyLargeBlock(obstacle, delay);
    }

    /// <summary>
    /// Swaps the two swappable blocks in place, asks the finder about a normal or special match,
    /// then swaps them back, so the board is left unchanged. Both tiles must be active and hold
    /// swappable blocks, or the result is false.
    /// </summary>
    public bool IsValidSwap(int x1, int y1, int x2, int y2)
    {
        bool result = false;
        TileModel tile1 = GetActiveTile(x1, y1);
        TileModel tile2 = GetActiveTile(x2, y2);

        if (tile1 != null && tile2 != null && tile1.HasSwappableBlock() && tile2.HasSwappableBlock())
        {
            BlockModel block1 = tile1.SwappableBlock();
            BlockModel block2 = tile2.SwappableBlock();

            tile1.SetSwappableBlock(block2);
            tile2.SetSwappableBlock(block1);


            // The special-match check uses only the two block types, while MatchExistsFromSwap
            // needs the blocks already in their swapped tiles.
            bool isSpecialMatch = finder.IsSpecialMatch(block1.Type, block2.Type);
            if (MatchExistsFromSwap(block1, block2) || isSpecialMatch)
            {
                result = true;
            }

            // restore back
            tile1.SetSwappableBlock(block1);
            tile2.SetSwappableBlock(block2);
        }

        return result;
    }

    /// <summary>
    /// Same in-place swap and restore as IsValidSwap, but reports only a special combination of the
    /// two types.
    /// </summary>
    public bool IsSpecialSwap(int x1, int y1, int x2, int y2)
    {
        bool result = false;
        TileModel tile1 = GetActiveTile(x1, y1);
        TileModel tile2 = GetActiveTile(x2, y2);

        if (tile1 != null && tile2 != null && tile1.HasSwappableBlock() && tile2.HasSwappableBlock())
        {
            BlockModel block1 = tile1.SwappableBlock();
            BlockModel block2 = tile2.SwappableBlock();

            tile1.SetSwappableBlock(block2);
            tile2.SetSwappableBlock(block1);

            result = finder.IsSpecialMatch(block1.Type, block2.Type);

            // restore back
            tile1.SetSwappableBlock(block1);
            tile2.SetSwappableBlock(block2);
        }

        return result;

    }

    /// <summary>
    /// True when either block is a power-up. No match is checked.
    /// </summary>
    public bool IsPowerUpMatch(int x1, int y1, int x2, int y2)
    {
        bool result = false;
        TileModel tile1 = GetActiveTile(x1, y1);
        TileModel tile2 = GetActiveTile(x2, y2);

        if (tile1 != null && tile2 != null && tile1.HasSwappableBlock() && tile2.HasSwappableBlock())
        {
            BlockModel block1 = tile1.SwappableBlock();
            BlockModel block2 = tile2.SwappableBlock();

            tile1.SetSwappableBlock(block2);
            tile2.SetSwappableBlock(block1);

            result = block1.IsPowerUp || block2.IsPowerUp;

            // restore back
            tile1.SetSwappableBlock(block1);
            tile2.SetSwappableBlock(block2);
        }

        return result;
    }

    public void IncrementMovesSinceLastCollected()
    {
        if (ShoeMgr != null)
        {
            ShoeMgr.MovesSinceLastCollect++;
        }
    }

    /// <summary>
    /// Acts only while the board is AWAITING_MOVE. It returns true only for a swap that leads to a
    /// reduction, and then the state becomes SWAPPING until the cascade ends.
    /// </summary>
    public bool Swap(int x1, int y1, int x2, int y2)
    {
        bool result = false;
        if (MyState == BoardState.AWAITING_MOVE)
        {
            TileModel tile1 = GetActiveTile(x1, y1);
            TileModel tile2 = GetActiveTile(x2, y2);
            if (tile2 != null && tile2.IsSwappable() && tile1 != null && tile1.IsSwappable())
            {
                // block1 is the block taken from tile2 and block2 the one from tile1. After the
                // next two lines each block sits in the other tile.
                BlockModel block1 = tile2.SwappableBlock();
                BlockModel block2 = tile1.SwappableBlock();

                tile2.SetSwappableBlock(block2);
                tile1.SetSwappableBlock(block1);

                bool isSpecialMatch = false; // LAYERS
                if (block1 != null && block2 != null)
                {
                    isSpecialMatch = finder.IsSpecialMatch(block1.Type, block2.Type);
                }

                // If either block refuses to be swapped, the tiles are restored and the state
                // stays AWAITING_MOVE.
                if ((block1 != null && !block1.IsSwappable) || (block2 != null && !block2.IsSwappable))
                {
                    tile2.SetSwappableBlock(block1);
                    tile1.SetSwappableBlock(block2);
                    // This will cause the flying swap animation to not do anything, and at the end of it the Invoke(x1, y1, x2, y2, block1, block2); will fire on Board View, 
                    // where if the blocks are not swappable then the animation will just stay put.
                }
                else if (MatchExistsFromSwap(block1, block2) || isSpecialMatch)
                {
                    NotifyRivalOfSwap();

                    _swapEvent.Invoke(x1, y1, x2, y2);

                    IncrementMovesSinceLastCollected();

                    _companionMoved = false;
                    // These flags tell later code that post-swap actions are pending for this
                    // move, and _companionMoved starts clear for it.
                    NeedPostSwapActions = true;
                    _postSwapActionsState = PostSwapActionsState.READY;

                    Hashtable ht = null;
                    // The table is built only for special combos and holds the post-swap tiles and
                    // blocks. ReduceMatches reads "b1" and "b2" from it and hands the whole table
                    // to ResolveSpecialMatch.
                    if (isSpecialMatch)
                    {
                        ht = new Hashtable();
                        ht.Add("t1", tile2);
                        ht.Add("t2", tile1);
                        ht.Add("b1", block1);
                        ht.Add("b2", block2);
                    }

                    // Reduction is delayed by REDUCE_AFTER_SWAP_TIME so the swap animation can
                    // play first.
                    LeanTween.delayedCall(BoardUtil.BoardRoot, REDUCE_AFTER_SWAP_TIME, ReduceMatches).setOnCompleteParam(ht);

                    result = true;
                    MyState = BoardState.SWAPPING;
                }
                else if (GodModeCheat)
                {
                    _swapEvent.Invoke(x1, y1, x2, y2); // Just to bypass, even if it is not valid
                    IncrementMovesSinceLastCollected();
                }
                else
                {
                    // An invalid swap is undone in the model at once. The view is told through
                    // _invalidSwapEvent, and SWAPPING blocks further input until InvalidSwapDone
                    // runs after the fixed delay.
                    tile2.SetSwappableBlock(block1);
                    tile1.SetSwappableBlock(block2);

                    _invalidSwapEvent.Invoke(x1, y1, x2, y2);

                    LeanTween.delayedCall(BoardUtil.BoardRoot, 0.35999998f, InvalidSwapDone);
                    MyState = BoardState.SWAPPING;
                }

            }
        }
        return result;
    }

    /// <summary>
    /// Returns the board to accepting input once the invalid-swap animation time has passed.
    /// </summary>
    private void InvalidSwapDone()
    {
        MyState = BoardState.AWAITING_MOVE;
    }

    /// <summary>
    /// Logs each tile in the active rectangle, row by row from ActiveMinY. It expects every tile
    /// there to exist.
    /// </summary>
    public void PrintBoard()
    {
        for (int y = ActiveMinY; y < ActiveMaxY; y++)
        {
            for (int x = ActiveMinX; x < ActiveMaxX; x++)
            {
                TileModel tile = GetActiveTile(x, y);
                tile.PrintTile();
            }
        }
    }

    public void PrintActiveBoardSimple()
    {
        // One " ---" segment per active column. For example, a width of 3 gives the border " ---
        // --- --- " plus a newline.
        int sizechange = ActiveMaxX - ActiveMinX;
        string border = string.Empty;
        for (int i = 0; i < sizechange; i++)
        {
            border += " ---";
        }

        border += " \n";


        string boardString = border;

        // Rows are printed from the highest y down to ActiveMinY, so the high-y end of the board
        // is at the top of the printout.
        for (int y = ActiveMaxY - 1; y >= ActiveMinY; y--)
        {
            string row = string.Empty;
            for (int x = ActiveMinX; x < ActiveMaxX; x++)
            {
                TileModel tile = GetActiveTile(x, y);
                if (tile != null)
                {
                    row += "|" + tile.SimpleTileString();
                }
            }

            row += "|\n";
            boardString += row;
            boardString += border;
        }

        Log.Info(this, boardString);

    }
    #endregion

    //=================================================
    // private functions
    //=================================================
    #region private_functions
    
    /// <summary>
    /// Spawn blocks at the center of the match.
    /// </summary>
    /// <param name="blocks"></param>
    private void SpawnBlocksFromMatch(List<BlockModel> blocks)
    {
        for (int i = 0; i < blocks.Count; i++)
        {
            BlockModel bm = blocks[i];
            TileModel tile = GetActiveTile(bm.X, bm.Y);
            tile.AddBlock(bm);
            _spawnBlockEvent.Invoke(bm);
        }
    }

    //reduce size of match
    public void ReduceMatches(object ht)
    {
        MyState = BoardState.REDUCING;
        if (ExplodeQueue.Count > 0)
        {
            // Walks the queue from the end and removes each entry before breaking it. Entries that
            // BreakBlock adds land past the current index and stay queued for a later call.
            for (int i = ExplodeQueue.Count - 1; i >= 0; i--)
            {
                BlockModel block = ExplodeQueue[i];
                ExplodeQueue.RemoveAt(i);
                BreakBlock(block.X, block.Y, 0.0f, false, false, null, null, new HippoModel());
            }

            FirePendingRockets();

            ClearLockedTiles();
            LeanTween.delayedCall(BoardUtil.BoardRoot, maxDelay, StartSwapBalance);
            // The reset happens after the delayed call is set up, so the delay used here is
            // whatever had built up in maxDelay.
            maxDelay = GameConfig.instance.Board.FallDelay / BoardUtil.GetGameBoardSpeed();
        }
        else
        {
            List<BlockModel> newBlocks = new List<BlockModel>();
            List<MatchCombo> matches = finder.GetAllMatchesOnBoard(this);

            // A non-null table means the swap paired two special blocks. The combo is resolved
            // first, then reported to analytics and, if connected, to the social service.
            if (ht != null)
            {
                ResolveSpecialMatch(ht);

                ServiceManager.Analytics.PowerupCombine();

                if (ServiceManager.SocialService.IsSocialConnected)
                {
                    Hashtable h = (Hashtable)ht;
                    BlockModel b1 = (BlockModel)h["b1"];
                    BlockModel b2 = (BlockModel)h["b2"];

                    ServiceManager.SocialService.PublishCombineAction(b1.Type, b2.Type, null);
                }
            }

            if (matches.Count > 0)
            {
                // Incremented once per call that finds any match, not once per match.
                CascadeCounter++;
            }

            for (int m = 0; m < matches.Count; m++)
            {
                ServiceManager.Analytics.ComboMatch(matches[m]);
                _matchComboEvent.Invoke(matches[m]);

                // Dropdown matches never create a power-up. Other combos may return a block from
                // the finder, which is placed later by SpawnBlocksFromMatch.
                if (matches[m].type != MatchCombo.MatchTypes.DROPDOWN)
                {
                    BlockModel block = finder.BlockFromCombo(matches[m]);
                    if (block != null)
                    {
                        newBlocks.Add(block);

                        ServiceManager.Achievement.Stats.IncrementMadeBreakerStat(block.Type.ToString(), 1);
                    }
                }

                if (BoardUtil.IsInfinitePath())
                {
                    // On the infinite path, five, six-or-seven, L and T matches grant 2 extra
                    // moves, and four-in-a-row matches grant 1.
                    if (matches[m].type == MatchCombo.MatchTypes.MATCH_6_7 ||
                        matches[m].type == MatchCombo.MatchTypes.MATCH_5 ||
                        matches[m].type == MatchCombo.MatchTypes.MATCH_L ||
                        matches[m].type == MatchCombo.MatchTypes.MATCH_T)
                    {
                        SoundManager.PlaySFX("button_press");
                        _addMovesEvent.Invoke(2);
                        PlusMovesBreakEvent.Invoke(matches[m].matchPiece.MyTileModel, 0.0f, 2);
                    }
                    else if (matches[m].type == MatchCombo.MatchTypes.MATCH_4_COLUMN ||
                                matches[m].type == MatchCombo.MatchTypes.MATCH_4_ROW)
                    {
                        SoundManager.PlaySFX("button_press");
                        _addMovesEvent.Invoke(1);
                        PlusMovesBreakEvent.Invoke(matches[m].matchPiece.MyTileModel, 0.0f, 1);
                    }
                }

                List<BlockModel> matchList = matches[m].matches;
                for (int a = 0; a < matchList.Count; a++)
                {
                    // Contained blocks skip ClearAdjacentBlocks, so only free blocks affect their
                    // neighbours.
                    if (!matchList[a].IsContained)
                    {
                        ClearAdjacentBlocks(matchList[a].X, matchList[a].Y, matches[m], matchList[a].Color);
                    }
                }

                // Use this for dropdowns in <Breakable> tiles. Some extra processing should be done here.
                for (int a = matchList.Count - 1; a >= 0; a--)
                {
                    if (matchList[a] != null && matchList[a].Type == BlockTypes.DROPDOWN)
                    {
                        BreakBlock(matchList[a].X, matchList[a].Y, 0.0f, true, false, matches[m], null, null);
                        matchList.RemoveAt(a);
                    }
                }

                List<int> mysteryBoxIndices = new List<int>();
                for (int d = 0; d < matchList.Count; d++)
                {
                    BlockModel mb = GetSwappableBlock(matchList[d].X, matchList[d].Y);
                    // Rockets are skipped here and broken in a later pass, after every match has
                    // broken its other blocks.
                    if (mb != null && mb.Type != BlockTypes.ROCKET)
                    {
                        if (mb.Type == BlockTypes.MYSTERY_BOX)
                        {
                            mysteryBoxIndices.Add(d);
                        }
                        BreakBlock(matches[m].matches[d].X, matches[m].matches[d].Y, 0.0f, true, false, matches[m], null, null);
                    }
                }

                // prevent mystery box to disappear when compatible match opportunity exists
                for (int d = mysteryBoxIndices.Count - 1; d >= 0; d--)
                {
                    matches[m].matches.RemoveAt(mysteryBoxIndices[d]);
                }

                // Cleared after each match, so a large obstacle hit by the next match can lose
                // another layer.
                ResetLayeredRemoval();
            }

            // Second pass: any rocket still in a matched cell is broken now, then
            // FirePendingRockets launches the queued rockets together.
            for (int m = 0; m < matches.Count; m++)
            {
                for (int d = 0; d < matches[m].matches.Count; d++)
                {
                    BlockModel mb = GetSwappableBlock(matches[m].matches[d].X, matches[m].matches[d].Y);
                    if (mb != null && mb.Type == BlockTypes.ROCKET)
                    {
                        BreakBlock(matches[m].matches[d].X, matches[m].matches[d].Y, 0.0f, true, false, matches[m], null, null);
                    }
                }
            }

            FirePendingRockets();

            SpawnBlocksFromMatch(newBlocks);

            // Creating a power-up lengthens the wait before balancing by the configured creation
            // move time.
            if (newBlocks.Count > 0)
                maxDelay += GameConfig.instance.Board.PowerupCreationMoveTime;

            ClearLockedTiles();

            LeanTween.delayedCall(BoardUtil.BoardRoot, maxDelay, StartSwapBalance);
            maxDelay = GameConfig.instance.Board.FallDelay / BoardUtil.GetGameBoardSpeed();
        }
    }

    /// <summary>
    /// Used for layered obstacles, this is to ensure the layer isn't removed when two blocks are being removed at the same time.
    /// </summary>
    public void ResetLayeredRemoval()
    {
        if (LargeObstacles != null && LargeObstacles.Count > 0)
        {
            for (int i = 0; i < LargeObstacles.Count; i++)
            {
                LargeObstacles[i].LayerRemoved = false;
            }
        }
    }

    public bool MatchExists()
    {
        bool result = finder.MatchExists(this);

        return result;
    }

    /// <summary>
    /// Checks each block where it currently sits, so the caller must apply the swap before calling.
    /// </summary>
    public bool MatchExistsFromSwap(BlockModel b1, BlockModel b2)
    {
        bool result = false;
        if (finder.BlockHasMatch(this, b1) || finder.BlockHasMatch(this, b2))
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Gives each swappable block with an empty path its current cell as the first path point, so
    /// the fall animation starts from where the block is. It expects every tile in the active
    /// rectangle to exist.
    /// </summary>
    private void SetupMovingBlocks()
    {
        for (int y = ActiveMinY; y < ActiveMaxY; y++)
        {
            for (int x = ActiveMinX; x < ActiveMaxX; x++)
            {
                TileModel tile = GetActiveTile(x, y);
                if (tile.HasSwappableBlock() && tile.SwappableBlock().MovePath.Count == 0)
                {
                    tile.SwappableBlock().StorePathPoint(x, y);
                }
            }
        }
    }

    /// <summary>
    /// Main post swap gravity logic to determine whether blocks should fall or not
    /// </summary>
    /// <returns></returns>
    private bool MoveBlocksDown()
    {
        int xi;
        int xf;
        int xd;

        bool blocksMoved = false;

        List<TileModel> deferred = new List<TileModel>();

        // step 1: find blocks which has room to move downward

        // LAYERS: Vertical iteration to allow lower row blocks fall first: It all comes down together this way. Greatly reduces waiting for lock tile that go down first. Also - New command piece don't look weird.
        for (int y = ActiveMinY; y < ActiveMaxY; y++)
        {
            // Each row is scanned left-to-right or right-to-left at random, so diagonal fills do
            // not always favour one side.
            if (UnityEngine.Random.value > 0.5f)
            {
                xi = ActiveMinX;             xf = ActiveMaxX;             xd = 1;
            }
            else
            {
                xi = ActiveMaxX - 1;         xf = ActiveMinX - 1;         xd = -1;
            }

            for (int x = xi; x != xf; x += xd)
            {
                TileModel sourceTile = GetActiveTile(x, y);

                // hint: when a tile is not swappable but there is a swappable block below it, while swappable block falls, 
                // non_swappable tile will be inserted by the swappable block.

                if (sourceTile != null && !sourceTile.IsBlocked())
                {
                    // The tile is a candidate only if it is empty, active and free of companions,
                    // large obstacles and containers.
                    if (sourceTile.SwappableBlock() == null && sourceTile.Active && !sourceTile.HasCompanionBlock() && !sourceTile.HasLargeObstacle() && sourceTile.ContainerBlock() == null)
                    {
                        // if tile has spawner do the move at another step
                        if (sourceTile.HasSpawner())
                        {
                            deferred.Add(sourceTile);
                            continue;
                        }

                        TileModel downTile = GetActiveTile(x, y + 1);
                        if (downTile != null && downTile.HasSwappableBlock())
                        {
                            // A block at y+1 fills the empty tile at y, and its path records the
                            // move for the fall animation.
                            MoveBlockAndStorePoint(x, y + 1, x, y);
                            blocksMoved = true;

                        }
                        else if (downTile != null && !downTile.HasSwappableBlock())
                        {
                            bool hasDependency = false;
                            // Looks along the column toward higher y, up to the first blocked
                            // tile, for a spawner or block that will later fill this tile
                            // straight. Only when none exists does the tile try a diagonal fill.
                            for (int y2 = y + 1; y2 < ActiveMaxY; y2++)
                            {
                                TileModel searchTile = GetActiveTile(x, y2);
                                if (searchTile.IsBlocked())
                                    break;

                                if (searchTile.HasSpawner() || searchTile.HasSwappableBlock())
                                {
                                    hasDependency = true;
                                }
                            }
                            if (!hasDependency)
                            {
                                // this is for skew motion to diagonal direction
                                int d2 = (UnityEngine.Random.value > 0.5f) ? -1 : 1;
                                int dy = 1;
                                // d2 starts at -1 or 1 at random and is negated before each try,
                                // so both neighbours are tried in random order. For example, a
                                // start of -1 tries x+1 first, then x-1.
                                for (int i = 0; i < 2; i++)
                                {
                                    d2 *= -1;
                                    TileModel adjacent = GetActiveTile(x + d2, y + dy);
                                    if (adjacent != null)
                                    {
                                        if (adjacent.HasSwappableBlock())
                                        {
                                            TileModel adjacentDown = GetActiveTile(x + d2, y);
                                            // A diagonal block is taken only if the neighbour's
                                            // own tile at y is filled, missing or blocked, meaning
                                            // that block cannot drop straight.
                                            if (adjacentDown != null && adjacentDown.HasSwappableBlock() ||
                                                (adjacentDown == null || adjacentDown.IsBlocked()))
                                            {
                                                MoveBlockAndStorePoint(x + d2, y + dy, x, y);
                                                blocksMoved = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (sourceTile.IsFallThroughBlock() && sourceTile.SwappableBlock() == null)
                    {
                        TileModel downTile = GetActiveTile(x, y + 1);
                        if ((downTile != null && downTile.HasSwappableBlock()) || (sourceTile.HasSpawner()))
                        {
                            int totalCount = 0;
                            int holeCount = 0;
                            // Walks toward lower y until a blocked tile. holeCount counts
                            // fall-through tiles already holding a block, and totalCount counts
                            // empty tiles that can hold one.
                            for (int y3 = y - 1; y3 >= ActiveMinY; y3--)
                            {
                                TileModel tm = GetActiveTile(x, y3);
                                if (tm != null && (tm.IsFallThroughBlock() && tm.SwappableBlock() != null))
                                {
                                    holeCount++;
                                }
                                else if (TileModel.CanHoldSwappableBlock(tm) && tm.SwappableBlock() == null)
                                {
                                    totalCount++;
                                }
                                else if (TileModel.IsBlocked(tm))
                                {
                                    break;
                                }
                            }

                            //spawning a new piece
                            if (totalCount > holeCount)
                            {
                                // If it is a spawner, you can just spawn the new block in the spawner.
                                if (sourceTile.HasSpawner())
                                {
                                    // first step is to spawn new block to emulate the free diamond motion
                                    sourceTile.SpawnBlockAt(balanceStepCount, balanceTime);
                                    // Storing y+1 before y makes the spawned block appear to enter
                                    // from beyond the tile, like a block falling in.
                                    sourceTile.SwappableBlock().StorePathPoint(x, y + 1);
                                    sourceTile.SwappableBlock().StorePathPoint(x, y);
                                    blocksMoved = true;
                                }
                                // Else you need to move it from the tile above.
                                else
                                {
                                    MoveBlockAndStorePoint(x, y + 1, x, y);
                                    blocksMoved = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        // The four passes below order the deferred spawner tiles: non-default with a forced queue,
        // default with a forced queue, non-default without one, then default without one. Each
        // pass runs backwards so Remove does not skip tiles still to be checked.
        List<TileModel> spawnersForced = new List<TileModel>();

        // process non-default spawners with forced queue

        for (int i = deferred.Count - 1; i >= 0; i--)
        {
            TileModel ttm = deferred[i];
            if (ttm != null)
            {
                if (ttm.GetActiveSpawner().Name != "default" &&
                    ttm.GetActiveSpawner().ForcedQueue != null &&
                    ttm.GetActiveSpawner().ForcedQueue.Count > 0)
                {
                    spawnersForced.Add(ttm);
                    deferred.Remove(ttm);
                }
            }
        }


        // process default spawners with forced queue

        for (int i = deferred.Count - 1; i >= 0; i--)
        {
            TileModel ttm = deferred[i];
            if (ttm != null)
            {
                if (ttm.GetActiveSpawner().Name == "default" &&
                    ttm.GetActiveSpawner().ForcedQueue != null &&
                    ttm.GetActiveSpawner().ForcedQueue.Count > 0)
                {
                    spawnersForced.Add(ttm);
                    deferred.Remove(ttm);
                }
            }
        }


        // process non-default spawners with no forced queue

        for (int i = deferred.Count - 1; i >= 0; i--)
        {
            TileModel ttm = deferred[i];

            if (ttm != null)
            {
                if (ttm.GetActiveSpawner().Name != "default")
                {
                    if (ttm.GetActiveSpawner().ForcedQueue == null || ttm.GetActiveSpawner().ForcedQueue.Count == 0)
                    {
                        spawnersForced.Add(ttm);
                        deferred.Remove(ttm);
                    }
                }
            }
        }


        // process default spawners with no forced queue

        for (int i = deferred.Count - 1; i >= 0; i--)
        {
            TileModel ttm = deferred[i];

            if (ttm != null)
            {
                if (ttm.GetActiveSpawner().Name == "default")
                {
                    if (ttm.GetActiveSpawner().ForcedQueue == null || ttm.GetActiveSpawner().ForcedQueue.Count == 0)
                    {
                        spawnersForced.Add(ttm);
                        deferred.Remove(ttm);
                    }
                }
            }
        }

        // Spawns in the order built above, giving each new block the same two-point entry path as
        // a spawning fall-through tile.
        for (int i = 0; i < spawnersForced.Count; i++)
        {
            TileModel targetTile = spawnersForced[i];
            if (targetTile != null)
            {
                targetTile.SpawnBlockAt(balanceStepCount, balanceTime);
                targetTile.SwappableBlock().StorePathPoint(targetTile.X, targetTile.Y + 1);
                targetTile.SwappableBlock().StorePathPoint(targetTile.X, targetTile.Y);
                blocksMoved = true;
            }
        }

        return blocksMoved;
    }

    /// <summary>
    /// The whole fall is computed in the model before anything animates, and balanceStepCount
    /// counts the steps that moved anything. If the view has a fall-animation handler it takes
    /// over. Otherwise BalanceDone runs at once and each spawner's moves-since-collect counter is
    /// reset.
    /// </summary>
    public void BalanceStep()
    {
        while (MoveBlocksDown())
        {
            balanceStepCount++;
        }

        if (_animateBlocksFallingEvent != null)
        {
            _animateBlocksFallingEvent();
        }
        else
        {
            BalanceDone();

            for (int i = 0; i < SpawnersOnBoard.Count; i++)
            {
                SpawnersOnBoard[i].ResetMovesSinceLastCollect();
            }
        }
    }

    /// <summary>
    /// Locks device rotation and puts the board in BALANCING_SWAP_LAYER. It resets the step count
    /// and stamps balanceTime, which SpawnBlockAt receives with every spawn. Block paths are seeded
    /// before the first step.
    /// </summary>
    private void StartSwapBalance()
    {
        if (DeviceManager.instance != null)
        {
            DeviceManager.instance.AllowDeviceRotation(false);
        }

        MyState = BoardState.BALANCING_SWAP_LAYER;
        balanceStepCount = 0;
        balanceTime = Time.time;
        SetupMovingBlocks();
        BalanceStep();
    }

    /// <summary>
    /// Waits before BalanceFinalize. BREAK_DELAY is used only when no board config exists;
    /// otherwise the configured BalanceDelay is divided by the board speed, so 0.3 at speed 1.5
    /// gives 0.2.
    /// </summary>
    public void BalanceDone()
    {
        float delay = BREAK_DELAY;

        if (GameConfig.instance.Board != null)
        {
            delay = GameConfig.instance.Board.BalanceDelay / BoardUtil.GetGameBoardSpeed();
        }

        LeanTween.delayedCall(BoardUtil.BoardRoot, delay, BalanceFinalize);
    }
    #endregion
}
