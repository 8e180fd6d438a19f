/*
 * Decides what a match-3 board does once a cascade has settled. It can resolve further matches,
 * let companion and rival walk, warp through gateways, run a chain of post-swap actions, trigger
 * hippo, amulet or loot steps, or end the turn. The post-swap actions form a small state machine.
 * doPostSwapAction advances _postSwapActionsState by one and dispatches a single action. That
 * action calls doPostSwapAction again, after a LeanTween delay if it changed the board or at once
 * if not, and any state past the listed ones ends the chain in ReduceMatches. The file also builds
 * checkerboard test boards, carries blocks between focal areas through spawner forced queues, sets
 * and walks the active area, and writes the board to JSON.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;

public partial class BoardModel : MatchFinderBoardContext
{
    /// <summary>
    /// Balance the board.
    /// </summary>
    void BalanceFinalize()
    {
        // Stored path points are wiped first, so paths recorded during the last step do not carry
        // over into the next one.
        ClearMovePaths();
        // A non-empty ExplodeQueue sends the board back to match resolution even when no visible
        // match exists.
        if (MatchExists() || ExplodeQueue.Count > 0)
        {
            // we have a match
            ReduceMatches(null);
        }
        else
        {
            // Companion and rival movement takes priority over every later step; after the
            // configured delay the stepping routine takes over.
            if (CompanionCanWalk() || RivalCanWalk())
            {
                LeanTween.delayedCall(BoardUtil.BoardRoot, GameConfig.instance.Board.CompanionMoveDelaySeconds, StartSteppingCompanionAndRival);
            }
            else
            {
                // Pitfalls are checked before gateway warps, and both run only when nothing is
                // left to walk.
                CheckPitfalls();

                bool warped = TriggerGatewayWarps();
                if (warped)
                {
                    // After a warp, matches are resolved only once maxDelay has passed.
                    LeanTween.delayedCall(BoardUtil.BoardRoot, maxDelay, () => ReduceMatches(null));
                }
                else
                {
                    // This branch runs once per swap. Clearing the flag first means a later pass
                    // through this method skips the chain and tries the hippo, amulet and loot
                    // branches instead, unless something sets the flag again.
                    if (NeedPostSwapActions)
                    {
                        NeedPostSwapActions = false;
                        // Timed blocks tick here because this branch runs once per move rather
                        // than once per cascade.
                        TickAllTimedBlocks();
                        // Alternators a swap triggers step to their next state once a move.
                        if (ActiveAlternators != null) ActiveAlternators.FindAll(a => a.SCTrigger == AlternatorModel.AlternateTrigger.ALT_SWAP).ForEach(a => a.StateTransition());
                        // Starts the post-swap chain, which ends in ReduceMatches once every state
                        // has been visited.
                        doPostSwapAction();
                    }
                    else if (hippoAction())
                    {
                        NeedPostSwapActions = false;
                        // The hippo step waits for the emerge delay reported by HippoModeManager
                        // before matches are resolved.
                        LeanTween.delayedCall(BoardUtil.BoardRoot, HippoModeManager.HippoEmergeDelay(), ReduceMatches);
                    }
                    else if (largeAmuletActions())
                    {
                        NeedPostSwapActions = false;
                        // Only one queued large piece explodes per pass, and ReduceMatches handles
                        // its effects before the next pass.
                        ReduceMatches(null);
                    }
                    else if (MiniAmuletAction())
                    {
                        NeedPostSwapActions = false;
                        ReduceMatches(null);
                    }
                    else if (SpreadLootFromGenerators() || NeedLootSpawn)
                    {
                        NeedLootSpawn = false;
                        ProcessLootQueue();
                        // Loot is given a fixed 1.5 s to appear before the turn is declared done.
                        LeanTween.delayedCall(BoardUtil.BoardRoot, 1.5f, balanceDoneEvent);
                    }
                    else
                    {
                        // Nothing is left to do, so the balance ends at once.
                        balanceDoneEvent();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends a turn. It re-arms the flags that gate the obstacle-source, builder, zoom-cloud and
    /// vine steps of the next post-swap chain and notifies listeners.
    /// </summary>
    private void balanceDoneEvent()
    {
        UnfreezeBlocks();
        // Setting this to true lets moveObstaclesAction, adjacentBuildersAction and
        // zoomCloudAction act on the next move.
        NeedMoveObstacleSources = true;
        WillSpreadVines = true;
        ServiceManager.SocialEventsManager.CollectFeedback();

        // The cascade count is reported before it is reset, so the cascade listener receives this
        // turn's total while the done event sees zero.
        _cascadeFinishedEvent(CascadeCounter);
        CascadeCounter = 0;
        _balanceDoneEvent();

        // Turn the auto device orientation back on
        if (DeviceManager.instance != null)
        {
            // Device rotation is enabled again only once the board has fully settled.
            DeviceManager.instance.AllowDeviceRotation(true);
        }
    }

    #region PostSwapActions
    /// <summary>
    /// After a swap, certain blocks may want to do things like spawn other blocks or they
    /// may trigger match events that need to be resolved before normal cascade starts.
    /// 
    /// <see cref="NeedPostSwapActions"/>
    /// </summary>
    private void doPostSwapAction()
    {
        // The increment comes before the switch, so each call moves exactly one state forward. The
        // declaration order of PostSwapActionsState, not the order of these cases, sets the
        // sequence of actions.
        _postSwapActionsState++;
        switch (_postSwapActionsState)
        {
            case PostSwapActionsState.CONVEYING:
                conveyAction();
                break;
            case PostSwapActionsState.MOVE_LOCKS:
                moveLocksAction();
                break;
            case PostSwapActionsState.MOVE_OBSTACLES:
                moveObstaclesAction();
                break;
            case PostSwapActionsState.ADJACENT_BUILDERS:
                adjacentBuildersAction();
                break;
            case PostSwapActionsState.ZOOM_CLOUDS:
                zoomCloudAction();
                break;
            case PostSwapActionsState.SPREAD_VINES:
                spreadVinesAction();
                break;
            case PostSwapActionsState.COVER_CANNONS:
                coverCannonsAction();
                break;
            // Any state beyond the listed ones ends the chain, and any matches the actions created
            // are resolved here.
            default:
                ReduceMatches(null);
                break;
        }
    }

    /// <summary>
    /// Reports whether an animal step happened. On a large board whose focal goals are complete the
    /// step is skipped, and without a HippoModeMgr the result stays false.
    /// </summary>
    private bool hippoAction()
    {
        bool result = false;

        if (BoardUtil.InGameModel != null && BoardUtil.InGameModel.IsLargeBoard() && BoardUtil.InGameModel.AreFocalGoalsComplete())
        {
            result = false;
        }
        else if (HippoModeMgr != null && HippoModeMgr.AnimalStep(this))
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Explodes only the head of BreakAllPieceQueue and removes it. Returning true makes
    /// BalanceFinalize resolve matches, so each later pass handles the next entry.
    /// </summary>
    private bool largeAmuletActions()
    {
        bool result = false;
        if (BreakAllPieceQueue != null
            && BreakAllPieceQueue.Count > 0)
        {
            // Entries that are not LargeAmuletModel are handled as ColoredPieModel.
            if (BreakAllPieceQueue[0] is LargeAmuletModel)
            {
                var amulet = BreakAllPieceQueue[0] as LargeAmuletModel;
                amulet.ExplodeEvent();
            }
            else
            {
                var ca = BreakAllPieceQueue[0] as ColoredPieModel;
                ca.ExplodeEvent();
            }

            BreakAllPieceQueue.RemoveAt(0);

            result = true;
        }
        return result;
    }

    /// <summary>
    /// Breaks every queued mini amulet in groups that share one color, and returns true if any were
    /// queued.
    /// </summary>
    public bool MiniAmuletAction()
    {
        bool result = false;

        // The queue is copied and cleared before breaking, so anything added to MiniAmuletQueue
        // while this runs waits for a later call.
        List<BlockModel> amuletQ = new List<BlockModel>(MiniAmuletQueue);
        MiniAmuletQueue.Clear();

        if (amuletQ != null && amuletQ.Count > 0)
        {
            result = true;

            BlockColors breakColor;
            List<MiniAmuletModel> smallAmuletSet;
            MiniAmuletModel a;
            while (amuletQ.Count > 0)
            {
                breakColor = BlockColors.NONE;
                smallAmuletSet = new List<MiniAmuletModel>();
                // Scanning from the end, the first MiniAmuletModel found fixes the group color,
                // and every later match of that color is pulled out. Example: [R1, B1, R2] gives
                // the group {R2, R1} on the first pass and {B1} on the second.
                for (int i = amuletQ.Count - 1; i >= 0; --i)
                {
                    a = amuletQ[i] as MiniAmuletModel;
                    if (a != null)
                    {
                        if(breakColor == BlockColors.NONE)
                        {
                            breakColor = a.Color;
                            smallAmuletSet.Add(a);
                            amuletQ.RemoveAt(i);
                        }
                        else if (breakColor == a.Color)
                        {
                            smallAmuletSet.Add(a);
                            amuletQ.RemoveAt(i);
                        }
                    }
                }

                // A fresh MATCH block carrying the group color is passed as the source of the
                // break.
                BlockModel block = new BlockModel();
                block.Type = BlockTypes.MATCH;
                block.Color = breakColor;

                BreakMiniAmuletsByColor(smallAmuletSet, block);
            }
        }
        return result;
    }

    /// <summary>
    /// Each wrapper below follows the same pattern. If its step changed the board, it waits for
    /// that step's animation time before advancing the chain, otherwise it advances at once. Moving
    /// locks waits 1 s.
    /// </summary>
    private void moveLocksAction()
    {
        if (moveLocks())
        {
            LeanTween.delayedCall(BoardUtil.BoardRoot, 1f, doPostSwapAction);
        }
        else
        {
            doPostSwapAction();
        }
    }

    private void spreadVinesAction()
    {
        // Because of short-circuiting, spreadVines is not called at all while WillSpreadVines is
        // false.
        if (WillSpreadVines && spreadVines())
        {
            LeanTween.delayedCall(BoardUtil.BoardRoot, .5f, doPostSwapAction);
        }
        else
        {
            doPostSwapAction();
        }
    }

    void coverCannonsAction()
    {
        // Shooting cover cannons waits 1 s.
        if (shootCoverCannons())
        {
            LeanTween.delayedCall(BoardUtil.BoardRoot, 1f, doPostSwapAction);
        }
        else
        {
            doPostSwapAction();
        }
    }

    private void conveyAction()
    {
        // Conveyor shifting waits CONVEY_TIME before the chain advances.
        if (conveyorShift())
            LeanTween.delayedCall(BoardUtil.BoardRoot, CONVEY_TIME, doPostSwapAction);
        else
        {
            doPostSwapAction();
        }
    }

    private void moveObstaclesAction()
    {
        // The 0.5 s wait applies whenever sources exist and the flag is set, because
        // MoveObstacleSource returns nothing to test.
        if (NeedMoveObstacleSources && ObstacleSources != null && ObstacleSources.Count > 0)
        {
            MoveObstacleSource();
            LeanTween.delayedCall(BoardUtil.BoardRoot, .5f, doPostSwapAction);
        }
        else
        {
            doPostSwapAction();
        }
    }

    private void adjacentBuildersAction()
    {
        // TriggerAdjacentBuilders is skipped when NeedMoveObstacleSources is false. A triggered
        // build waits 1.5 s.
        if (NeedMoveObstacleSources && TriggerAdjacentBuilders())
        {
            LeanTween.delayedCall(BoardUtil.BoardRoot, 1.5f, doPostSwapAction);
        }
        else
        {
            doPostSwapAction();
        }
    }

    private void zoomCloudAction()
    {
        // TriggerZoomClouds shares the obstacle-source flag and uses the conveyor timing.
        if (NeedMoveObstacleSources && TriggerZoomClouds())
        {
            LeanTween.delayedCall(BoardUtil.BoardRoot, CONVEY_TIME, doPostSwapAction);
        }
        else
        {
            doPostSwapAction();
        }
    }

    #endregion //PostSwapActions

    /// <summary>
    /// Clears the stored path of every swappable block on the positions that BoardUtil.ForAllActive
    /// visits.
    /// </summary>
    private void ClearMovePaths()
    {
        BoardUtil.ForAllActive((x, y) =>
        {
            BlockModel b = GetSwappableBlock(x, y);
            if (b != null)
            {
                b.ClearPath();
            }
        });
    }

    /// <summary>
    /// Moves the swappable block from one active tile to another and appends the destination to the
    /// block's path. It expects both tiles to exist and the source tile to hold a swappable block.
    /// </summary>
    private void MoveBlockAndStorePoint(int x1, int y1, int x2, int y2)
    {
        TileModel from = GetActiveTile(x1, y1);
        TileModel to = GetActiveTile(x2, y2);

        BlockModel b = from.SwappableBlock();
        // The source is emptied before the block is placed, so the block is never on both tiles at
        // once.
        from.RemoveBlock();

        to.SetSwappableBlock(b);
        b.StorePathPoint(x2, y2);
    }

    /// <summary>
    /// Colors by coordinate parity: (0,0) is red, (1,0) is blue and (1,1) is red. Neighbours in a
    /// row or column always differ, so the board starts without matches.
    /// </summary>
    static BlockModel createBlock(int x, int y, int i = 1)
    {
        BlockModel result = new BlockModel();
        result.Type = BlockTypes.MATCH;
        if ((x + y) % 2 == 0)
        {
            result.Color = BlockColors.RED;
        }
        else
        {
            result.Color = BlockColors.BLUE;
        }
        return result;
    }

    /// <summary>
    /// Builds an n by n checkerboard board and registers it with BoardUtil before filling it. Only
    /// active tiles get blocks. Default spawners are added afterwards, and the board is left
    /// awaiting a move.
    /// </summary>
    public static BoardModel CreateSimpleBoard(int n = 9)
    {
        var result = new BoardModel(n, n);
        BoardUtil.SetBoardModel(result);

        int count = 0;
        for (int y = 0; y < result.TileHeight; ++y)
        {
            for (int x = 0; x < result.TileWidth; ++x)
            {
                var t = result.GetActiveTile(x, y);
                if (t.Active)
                {
                    BlockModel b = createBlock(x, y, count);
                    result.AddBlockAt(x, y, b);
                    count++;
                }
            }
        }

        result.CreateDefaultSpawners();
        result.MyState = BoardState.AWAITING_MOVE;
        return result;
    }

    /// <summary>
    /// Carries the blocks below the current focal area into the next one through spawner forced
    /// queues. It does nothing if either index is out of range, if either area is null, or if the
    /// next area already has a spawner.
    /// </summary>
    public void SendBlocksToNextArea(int next)
    {
        int current = next - 1;
        // With next = 0, current becomes -1 and the method returns.
        if (current < 0 || current >= FocalPoints.Count || next >= FocalPoints.Count)
            return;

        BoardFocalPointModel currentArea = FocalPoints[current];
        BoardFocalPointModel nextArea = FocalPoints[next];

        if (currentArea == null || nextArea == null)
            return;

        bool hasSpawners = false;
        // The search stops at the first spawner found in the next area. A single spawner there is
        // enough to cancel the transfer.
        for (int y = nextArea.ActiveMinY(); y < nextArea.ActiveMaxY() && !hasSpawners; ++y)
        {
            for (int x = nextArea.ActiveMinX(); x < nextArea.ActiveMaxX() && !hasSpawners; ++x)
            {
                TileModel t = GetTile(x, y);
                if (t != null && t.HasSpawner())
                {
                    hasSpawners = true;
                }
            }
        }
        if (hasSpawners)
            return;

        // This is the last row of the next area. Each carried-over spawner is placed on that row.
        int firstColIndex = nextArea.ActiveMaxY() - 1;

        for (int x = nextArea.ActiveMinX(); x < nextArea.ActiveMaxX(); ++x)
        {
            // for each col in the next area

            List<BlockModel> blocks = new List<BlockModel>();   // make a set of blocks taken from old area

            // make sure we have blocks in the next area
            TileModel nextAreaTile = GetTile(x, firstColIndex);
            // Columns whose tile on that row is missing or inactive receive nothing.
            if (nextAreaTile == null || !nextAreaTile.Active)
                continue;

            // Walks from the row after the next area down to the current area's ActiveMaxY,
            // collecting blocks until a spawner tile is reached. The block on the spawner tile
            // itself is collected too, because the block check comes first.
            for (int y = firstColIndex + 1; y < currentArea.ActiveMaxY(); ++y)
            {
                TileModel cur = GetTile(x, y);
                if (cur == null)
                    continue;

                if (cur.HasSwappableBlock())
                {
                    blocks.Add(cur.SwappableBlock());
                }

                if (cur.HasSpawner())
                {
                    // take a spawner from old area and add to new area
                    // add all blocks as forced to this spawner
                    // each spawner only has one incoming line, so it's ok to only need one spawner in the next col

                    SpawnerModel s = new SpawnerModel(cur.GetSpawnerTop());

                    // Inserting at index 0 from the back keeps the collected order ahead of any
                    // existing entries. [A, B, C] becomes [C], then [B, C], then [A, B, C].
                    for (int i = blocks.Count - 1; i >= 0; --i)
                    {
                        if (s.ForcedQueue == null)
                            s.ForcedQueue = new List<BlockModel>();
                        s.ForcedQueue.Insert(0, blocks[i]);
                    }

                    // put this into next area : insert at top of column
                    nextAreaTile.SetSpawnerTop(s);
                    // Only the first spawner in a column is used. Columns with no spawner in range
                    // get no blocks.
                    break;  // next col
                }
            }
        }
    }

    /// <summary>
    /// For each column from start to end, stepping by dir, it finds the first tile with an active
    /// spawner by stepping dirOrtho toward endOrtho. It then queues the run of blocks behind that
    /// spawner on the spawner's forced queue. Both walks stop only on exact equality, so end must
    /// be reachable from start in whole steps of dir, and endOrtho from start in whole steps of
    /// dirOrtho.
    /// </summary>
    private void fillSpawnerWithPrevBlocks(Vector2Int start, Vector2Int end, Vector2Int endOrtho, Vector2Int dir, Vector2Int dirOrtho)
    {
        Vector2Int inCol = start;
        Vector2Int checkSpawnerPos = inCol;
        // Blocks are gathered in the direction opposite to the spawner search.
        Vector2Int blockPos = dirOrtho * -1;
        while (inCol != end)
        {
            checkSpawnerPos = inCol;
            while (checkSpawnerPos != endOrtho)
            {
                // where to set up the unique blocks
                TileModel testTile = GetTile(checkSpawnerPos.x, checkSpawnerPos.y);
                if (testTile != null)
                {

                    SpawnerModel testSpawner = testTile.GetActiveSpawner();
                    if (testSpawner != null)
                    {
                        // we got one, queue up blocks! we have found a place to put our unqiue blocks!
                        if (testSpawner.ForcedQueue == null)
                            testSpawner.ForcedQueue = new List<BlockModel>();

                        Vector2Int checkPendingPos = checkSpawnerPos + blockPos;
                        // Null or inactive tiles are stepped over. An active tile with no block
                        // ends the run, and so does the board edge.
                        while (checkPendingPos.x >= 0 && checkPendingPos.x < TileWidth &&
                                checkPendingPos.y >= 0 && checkPendingPos.y < TileHeight)
                        {
                            var checkPendingTile = GetActiveTile(checkPendingPos.x, checkPendingPos.y);
                            if (checkPendingTile != null && checkPendingTile.Active)
                            {
                                if (checkPendingTile.SwappableBlock() != null)
                                {
                                    testSpawner.ForcedQueue.Add(checkPendingTile.SwappableBlock());
                                }
                                else
                                    break;
                            }
                            checkPendingPos += blockPos;
                        }
                        // Only the first spawner in each column is filled.
                        break;
                    }
                }

                // check next tile
                checkSpawnerPos += dirOrtho;
            }

            // check next col
            inCol += dir;
            // endOrtho moves with the column, so each inner walk covers the same span.
            endOrtho += dir;
        }
    }

    /// <summary>
    /// Sets the active board area.
    /// </summary>
    /// <returns><c>true</c>, if active board area was set, <c>false</c> otherwise.</returns>
    /// <param name="minX">Minimum x.</param>
    /// <param name="maxX">Max x.</param>
    /// <param name="minY">Minimum y.</param>
    /// <param name="maxY">Max y.</param>
    public bool SetActiveBoardArea(int minX, int maxX, int minY, int maxY)
    {
        // The max bounds are exclusive, since every loop over the area uses <. A min greater than
        // its max still passes, and the area loops then run zero times.
        bool ret = false;
        if (minX >= 0 && minY >= 0 && maxX <= TileWidth && maxY <= TileHeight)
        {
            ActiveMinX = minX;
            ActiveMaxX = maxX;
            ActiveMinY = minY;
            ActiveMaxY = maxY;
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// For each spawner in the active area, appends the unbroken run of swappable blocks below it,
    /// up to TileHeight and possibly outside the active area, to its top spawner's forced queue.
    /// The run stops at the first tile with no block.
    /// </summary>
    public void QueueSpawnersWithOffScreenBlocks()
    {
        // check each tile in the active area (assume there are no blocks before the spawners)
        for (int y = ActiveMinY; y < ActiveMaxY; ++y)
        {
            for (int x = ActiveMinX; x < ActiveMaxX; ++x)
            {
                TileModel t = GetActiveTile(x, y);
                if (t != null && t.HasSpawner())
                {
                    // look for all blocks after this till we we can't have any anymore
                    for (int sy = y + 1; sy < TileHeight; ++sy)
                    {
                        BlockModel b = GetSwappableBlock(x, sy);
                        if (b != null)
                        {
                            SpawnerModel s = t.GetSpawnerTop();
                            // A null or empty queue is replaced. A queue that already holds blocks
                            // is appended to.
                            if (s.ForcedQueue == null || s.ForcedQueue.Count == 0)
                            {
                                s.ForcedQueue = new List<BlockModel>();
                            }
                            s.ForcedQueue.Add(b);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Visits every non-null tile of the whole grid, column by column.
    /// </summary>
    public void ForAllTiles(TileOp op)
    {
        for (int x = 0; x < TileWidth; ++x)
        {
            for (int y = 0; y < TileHeight; ++y)
            {
                TileModel t = GetTile(x, y);
                if (t != null)
                    op(t);
            }
        }
    }

    /// <summary>
    /// Like ForAllTiles, but limited to the active area and using GetActiveTile.
    /// </summary>
    public void ForAllActiveTiles(TileOp op)
    {
        for (int x = ActiveMinX; x < ActiveMaxX; ++x)
        {
            for (int y = ActiveMinY; y < ActiveMaxY; ++y)
            {
                TileModel t = GetActiveTile(x, y);
                if (t != null)
                    op(t);
            }
        }
    }

    void shiftOver()
    {
        MyState = BoardState.AWAITING_MOVE;
    }

    /// <summary>
    /// Compressed mode writes a chosen set of fields by hand with LitJson's JsonWriter. The other
    /// mode serializes the object with JsonMapper.
    /// </summary>
    public string ToJson(bool compressed = false, JsonWriter wr = null)
    {
        string result = string.Empty;
        if (compressed)
        {
            StringBuilder _builder = new StringBuilder();
            JsonWriter writer;
            // When a writer is passed in, everything goes into that writer and the returned string
            // comes from the unused local builder, so it is empty. The caller reads its own writer
            // instead.
            if (wr == null)
            {
                writer = new JsonWriter(_builder);
            }
            else
            {
                writer = wr;
            }

            writer.WriteObjectStart();
            {
                writer.WritePropertyName("TileHeight");
                writer.Write(TileHeight);
                writer.WritePropertyName("TileWidth");
                writer.Write(TileWidth);

                if (ColorRatioMap != null)
                    SpawnerModel.ColorRatioMapToJson(writer, COLOR_RATIO_MAP_KEY, ColorRatioMap);

                if (InitialColorRatio != null)
                {
                    writer.WritePropertyName("InitialColorRatio");
                    writer.WriteObjectStart();
                    foreach (string color in InitialColorRatio.Keys)
                    {
                        writer.WritePropertyName(color);
                        writer.Write(InitialColorRatio[color]);
                    }
                    writer.WriteObjectEnd();
                }

                if (ObjectiveWeight != null)
                {
                    writer.WritePropertyName("objectives");
                    writer.WriteObjectStart();
                    ObjectiveWeight.ToJson(writer);
                    writer.WriteObjectEnd();
                }

                // Popsicle layers are counted during the tile pass, so IsPopsicleMode can be
                // written at the end only when at least one exists.
                int numPopsLayers = 0;
                writer.WritePropertyName("Tiles");
                writer.WriteArrayStart();
                {
                    // Every tile is written row by row, with y in the outer loop, so a reader can
                    // rebuild positions from array order using TileWidth.
                    for (int y = 0; y < TileHeight; ++y)
                    {
                        for (int x = 0; x < TileWidth; ++x)
                        {
                            TileModel tm = GetActiveTile(x, y);
                            tm.ToJson(true, writer);
                            if (tm.HasPopsicleLayer())
                            {
                                numPopsLayers++;
                            }

                        }
                    }
                }
                writer.WriteArrayEnd();

                if (ForcedQueue != null
                    && ForcedQueue.Count > 0)
                {
                    writer.WritePropertyName("FQ");
                    writer.WriteArrayStart();
                    {
                        for (int i = 0; i < ForcedQueue.Count; ++i)
                        {
                            // Null entries are skipped here and in the other lists below, so array
                            // indices in the output need not match those in memory.
                            if (ForcedQueue[i] != null)
                                ForcedQueue[i].ToJson(compressed, writer);
                        }
                    }
                    writer.WriteArrayEnd();
                }

                if (SpawnTable != null)
                {
                    writer.WritePropertyName("ST");
                    writer.WriteArrayStart();
                    {
                        for (int i = 0; i < SpawnTable.Count; ++i)
                        {
                            if (SpawnTable[i] != null)
                                SpawnTable[i].ToJson(compressed, writer);
                        }
                    }
                    writer.WriteArrayEnd();
                }

                if (RewardLoots != null)
                {
                    writer.WritePropertyName(JSON_REWARD_LOOT);
                    writer.WriteArrayStart();
                    {
                        for (int i = 0; i < RewardLoots.Count; ++i)
                        {
                            BlockValuePair bv = RewardLoots[i];
                            if (bv != null)
                                bv.ToJson(compressed, writer);
                        }
                    }
                    writer.WriteArrayEnd();
                }

                if (PenaltyLoots != null)
                {
                    writer.WritePropertyName(JSON_PENALTY_LOOT);
                    writer.WriteArrayStart();
                    {
                        for (int i = 0; i < PenaltyLoots.Count; ++i)
                        {
                            BlockValuePair bv = PenaltyLoots[i];
                            if (bv != null)
                                bv.ToJson(compressed, writer);
                        }
                    }
                    writer.WriteArrayEnd();
                }

                // A pool id of -1 means unset, and that property is left out.
                if (RewardPoolId != -1)
                {
                    writer.WritePropertyName(JSON_MB_REWARD_LOOT);
                    writer.Write(RewardPoolId);
                }

                if (PenaltyPoolId != -1)
                {
                    writer.WritePropertyName(JSON_MB_PENALTY_LOOT);
                    writer.Write(PenaltyPoolId);
                }

                if (DualAltLootPoolId != -1)
                {
                    writer.WritePropertyName(JSON_DUAL_ALT_LOOT);
                    writer.Write(DualAltLootPoolId);
                }

                if (LargeLootPoolId != -1)
                {
                    writer.WritePropertyName(JSON_LARGE_LOOT);
                    writer.Write(LargeLootPoolId);
                }

                if (LootPools != null && LootPools.Count > 0)
                {
                    writer.WritePropertyName(JSON_LOOT_POOLS);
                    writer.WriteArrayStart();
                    {
                        for (int i = 0; i < LootPools.Count; ++i)
                        {
                            List<BlockValuePair> pool = LootPools[i];
                            // A null pool is dropped entirely, which shifts the position of every
                            // later pool in the output array.
                            if (pool != null)
                            {
                                writer.WriteArrayStart();
                                {
                                    for (int j = 0; j < pool.Count; ++j)
                                    {
                                        BlockValuePair bv = pool[j];
                                        if (bv != null)
                                            bv.ToJson(compressed, writer);
                                    }
                                }
                                writer.WriteArrayEnd();
                            }
                        }
                    }
                    writer.WriteArrayEnd();
                }

                // Conveyor belts use the upper-case keys X and Y, while the path lists below use
                // lower-case x and y.
                if (ConveyorBelts != null)
                {
                    writer.WritePropertyName(JSON_CONVEYOR_BELTS);
                    writer.WriteArrayStart();
                    for (int i = 0; i < ConveyorBelts.Count; ++i)
                    {
                        if (ConveyorBelts[i] != null)
                        {
                            writer.WriteObjectStart();
                            writer.WritePropertyName("X");
                            writer.Write(ConveyorBelts[i].X);
                            writer.WritePropertyName("Y");
                            writer.Write(ConveyorBelts[i].Y);
                            writer.WriteObjectEnd();
                        }
                    }
                    writer.WriteArrayEnd();
                }

                if (ConveyorLinks != null)
                {
                    writer.WritePropertyName(JSON_CONVEYOR_LINKS);
                    writer.WriteArrayStart();
                    for (int i = 0; i < ConveyorLinks.Count; ++i)
                    {
                        if (ConveyorLinks[i] != null)
                        {
                            ConveyorLinks[i].ToJson(true, writer);
                        }
                    }
                    writer.WriteArrayEnd();
                }


                if (LargeObstacles != null)
                {
                    writer.WritePropertyName(JSON_LARGE_OBSTACLE);
                    writer.WriteArrayStart();
                    for (int i = 0; i < LargeObstacles.Count; ++i)
                    {
                        if (LargeObstacles[i] != null)
                        {
                            LargeObstacles[i].ToJson(true, writer);
                        }
                    }
                    writer.WriteArrayEnd();
                }


                // The group object is always written when the map exists, but groups with an empty
                // position list are omitted from it.
                if (RandomColorPieceGroups != null)
                {
                    writer.WritePropertyName(JSON_RANDOM_COLOR_GROUP);
                    writer.WriteObjectStart();
                    foreach (int group in RandomColorPieceGroups.Keys)
                    {
                        List<Vector2Int> v = RandomColorPieceGroups[group];
                        if (v != null && v.Count > 0)
                        {
                            writer.WritePropertyName(group.ToString());
                            writer.WriteArrayStart();
                            for (int i = 0; i < v.Count; ++i)
                            {
                                writer.WriteObjectStart();
                                writer.WritePropertyName("X");
                                writer.Write(v[i].x);
                                writer.WritePropertyName("Y");
                                writer.Write(v[i].y);
                                writer.WriteObjectEnd();
                            }
                            writer.WriteArrayEnd();
                        }
                    }
                    writer.WriteObjectEnd();
                }

                if (HippoModeMgr != null)
                {
                    writer.WritePropertyName("HippoModeMgr");
                    HippoModeMgr.ToJson(compressed, writer);
                }

                if (ShoeMgr != null)
                {
                    writer.WritePropertyName("ShoeMgr");
                    ShoeMgr.ToJson(compressed, writer);
                }
                
                if (CompanionPath != null && CompanionPath.Count > 0)
                {
                    writer.WritePropertyName("CompanionPath");
                    writer.WriteArrayStart();
                    for (int i = 0; i < CompanionPath.Count; ++i)
                    {
                        writer.WriteObjectStart();
                        writer.WritePropertyName("x");
                        writer.Write(CompanionPath[i].x);
                        writer.WritePropertyName("y");
                        writer.Write(CompanionPath[i].y);
                        writer.WriteObjectEnd();
                    }
                    writer.WriteArrayEnd();
                }
                if (RivalPath != null && RivalPath.Count > 0)
                {
                    writer.WritePropertyName("RivalPath");
                    writer.WriteArrayStart();
                    for (int i = 0; i < RivalPath.Count; ++i)
                    {
                        writer.WriteObjectStart();
                        writer.WritePropertyName("x");
                        writer.Write(RivalPath[i].x);
                        writer.WritePropertyName("y");
                        writer.Write(RivalPath[i].y);
                        writer.WriteObjectEnd();
                    }
                    writer.WriteArrayEnd();
                }

                // The obstacle layer limit is written only when it is positive.
                if (MaxObstacleLayers > 0)
                {
                    writer.WritePropertyName(JSON_MAX_OBSTACLE_LAYER);
                    writer.Write(MaxObstacleLayers);
                }

                if (ObstacleCarrierPath != null && ObstacleCarrierPath.Count > 0)
                {
                    writer.WritePropertyName(JSON_OBSTACLE_CARRIER_PATH);
                    writer.WriteArrayStart();
                    for (int i = 0; i < ObstacleCarrierPath.Count; ++i)
                    {
                        writer.WriteObjectStart();
                        writer.WritePropertyName("x");
                        writer.Write(ObstacleCarrierPath[i].x);
                        writer.WritePropertyName("y");
                        writer.Write(ObstacleCarrierPath[i].y);
                        writer.WriteObjectEnd();
                    }
                    writer.WriteArrayEnd();
                }

                if (numPopsLayers > 0)
                {
                    writer.WritePropertyName("IsPopsicleMode");
                    writer.Write(true);
                }
            }
            writer.WriteObjectEnd();

            result = _builder.ToString();
        }
        else
        {
            // The reflective path ignores the wr argument.
            result = JsonMapper.ToJson(this);
        }

        return result;
    }
}
