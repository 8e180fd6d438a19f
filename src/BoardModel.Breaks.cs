/*
 * Builds a board model and carries out its break effects. The constructor gives every event,
 * queue, list and state field its first value, sizes the tile grid, sets the active area to the
 * full board and puts a spawner on each column's top tile. Each shape breaker (row, column, X,
 * triple X, small X, bomb, small bomb, hippo, rocket) chooses tiles and sends each one to
 * BreakBlock with a delay. BreakBlock passes the break to the tile and records the largest delay
 * in maxDelay. Line shapes walk through breakerExpand, which may add rock blocks to ExplodeQueue;
 * detonateExplodeQueue breaks those blocks later. BreakBlockEvent handles what follows a block
 * breaking: it notifies listeners, updates stats and the weight balance, and applies plus-moves or
 * rival-freeze effects.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public partial class BoardModel : MatchFinderBoardContext
{
    /// <summary>
    /// Each private event gets a no-op delegate, so it can be called without a null check. Public
    /// event objects are created up front so that Invoke always has an instance. The order of later
    /// steps matters: Tiles must be allocated before ResetToEmptyBoard fills it, and that must run
    /// before the spawner loop reads the top row through GetTile.
    /// </summary>
    public BoardModel(int width, int height)
    {
        // Initialize event handlers and models
        _blockBreakEvent = delegate { };
        
        // Each of these event objects is created here, so the break methods below can call Invoke
        // directly without a null check.
        AsteriskBreakEvent = new LANVANIAEvent<TileModel, float[][]>();
        CrossBreakEvent = new LANVANIAEvent<TileModel, float[][]>();

        SpecialComboFusionEvent = new LANVANIAEvent<TileModel, TileModel, float>();
        SpecialComboSoundEvent = new LANVANIAEvent<MatchCombo.SpecialCombos, float>();
        
        HippoBreakEvent = new LANVANIAEvent<List<TileModel>>();

        SingleBoosterAppliedEvent = new LANVANIAEvent<TileModel>();
        CrossBoosterAppliedEvent = new LANVANIAEvent<TileModel, List<TileModel>>();
        RainbowBoosterAppliedEvent = new LANVANIAEvent<TileModel, List<BoosterRainbowJumpData>>();
        DoubleRainbowBoosterAppliedEvent = new LANVANIAEvent<TileModel>();
        IllegalBoosterAppliedEvent = new LANVANIAEvent<TileModel>();
        WinStreakBoosterUsedEvent = new LANVANIAEvent<List<BoosterRainbowJumpData>>();
        OutOfMovesBoosterUsedEvent = new LANVANIAEvent<List<BoosterRainbowJumpData>>();
        AnimalBoosterMovesCounterEvent = new LANVANIAEvent();

        MiniAmuletActivateEvent = new LANVANIAEvent<TileModel, List<RainbowBlockBreakData>, float>();
        RainbowActivatedEvent = new LANVANIAEvent<TileModel, List<RainbowBlockBreakData>, float>();
        DoubleRainbowActivatedEvent = new LANVANIAEvent<TileModel, TileModel>();
        BoosterDoubleRainbowActivatedEvent = new LANVANIAEvent<TileModel>();
        ColorPieActivatedEvent = new LANVANIAEvent<TileModel>();
        DoubleBombActivatedEvent = new LANVANIAEvent<TileModel, BlockModel[]>();
        CrossBombBreakEvent = new LANVANIAEvent<TileModel, BlockModel[], float[][]>();
        XBombBreakEvent = new LANVANIAEvent<TileModel, BlockModel[], float[]>();
        PlusMovesBreakEvent = new LANVANIAEvent<TileModel, float, int>();

        // Event handler for rival stuns
        _stunRivalEvent = delegate { };

        // Event queues
        ExplodeQueue = new List<BlockModel>();
        // BreakAllPieceQueue and MiniAmuletQueue start empty here. ExplodeQueue, set just above,
        // is filled by breakerExpand and emptied by detonateExplodeQueue.
        BreakAllPieceQueue = new List<BlockModel>();
        MiniAmuletQueue = new List<BlockModel>();

        // Add moves event
        _matchComboEvent = delegate { };
        _addMovesEvent = delegate { };

        // Companion move vars
        IsRivalFreezeJumpEnabled = true;

        ShoeReceivedEvent = new LANVANIAEvent();
        PitfallEvent = new LANVANIAEvent<bool>();

        RivalStepAddedEvent = new LANVANIAEvent();
        RivalSwapsUntilMoveChangedEvent = new LANVANIAEvent<int, int>();
        RivalAddExtraMovesEvent = new LANVANIAEvent<int, int>();
        _advanceCompanion = delegate { };
        _advanceRival = delegate { };
        _companionAnimation = delegate { };
        _rivalAnimation = delegate { };
        CompanionPath = new List<Vector2Int>();
        CurrentPathForFocalPoint = new List<Vector2Int>();
        RivalPath = new List<Vector2Int>();
        CurrentRivalPathForFocalPoint = new List<Vector2Int>();

        VineSpreadEvent = new LANVANIAEvent<TileModel>();

        _containerMove = delegate { };
        _conveyorShift = delegate { };
        ConveyorBelts = new List<ConveyorModel>();
        ConveyorCycles = new List<ConveyorCycleModel>();
        ConveyorLinks = new List<ConveyorLink>();

        _activeHints = new List<Hint>();

        _finder = new MatchFinder();
        _hintWaitingTween = -1;
        _hintOverrideDelayTween = -1;
        _betweenHintsTween = -1;
        _hintInProgressTween = -1;
        _hintStateChangeEvent = delegate { };

        _spawnLoots = delegate { };

        GoldCollectedEvent = new LANVANIAEvent();

        AllowTickCoverCannons = true;

        _obstacleSpreaderHatch = delegate { };
        _obstacleSpreaderMove = delegate { };

        _adjacentBuildEvent = delegate { };

        ObstacleCarrierPath = new List<Vector2Int>();

        _popsicles = new List<PopsicleModel>();
        _collectPopsicle = delegate { };

        _breakRocketEvent = delegate { };
        LockedDestinations = new List<TileModel>();
        _rocketsToFire = new List<RocketAndDelay>();

        // Default rocket priority
        CustomPriority = new RocketTargetType[] {RocketTargetType.WAFFLE_OBSTACLE, 
                                                     RocketTargetType.WAFFLE_MATCH_OBJ, 
                                                     RocketTargetType.WAFFLE_EMPTY, 
                                                     RocketTargetType.COVER_OBSTACLE, 
                                                     RocketTargetType.COVER_MATCH_OBJ, 
                                                     RocketTargetType.COVER_EMPTY, 
                                                     RocketTargetType.HIPPO, 
                                                     RocketTargetType.SNOW, 
                                                     RocketTargetType.SHOES, 
                                                     RocketTargetType.STONE_PATH,
                                                     RocketTargetType.STONE, 
                                                     RocketTargetType.FLAN,
                                                     RocketTargetType.GENERATOR, 
                                                     RocketTargetType.BREAKERS, 
                                                     RocketTargetType.VALID };
        // Both dictionaries are keyed by RocketTargetType and use CustomPriorityComparer for key
        // comparison, not the default enum equality.
        CustomPriorityDict = new Dictionary<RocketTargetType, int>(new CustomPriorityComparer());
        Targets = new Dictionary<RocketTargetType, List<TileModel>>(new CustomPriorityComparer());
        RandomColorPieceGroups = new Dictionary<int, List<Vector2Int>>();

        MyGoalTrackers = new List<GoalTrackerModel>();
        SpawnersOnBoard = new List<SpawnerModel>();
        FrozenBlocks = new List<BlockModel>();
        LargeObstacles = new List<LargeObstacleModel>();
        finder = new MatchFinder();
        // The board starts in the REDUCING state.
        _myState = BoardState.REDUCING;

        _cascadeFinishedEvent = delegate { };
        _balanceDoneEvent = delegate { };
        _shuffleBoardEvent = delegate { };
        _hintSwapEvent = delegate { };
        _boardStateChangeEvent = delegate { };
        _swapEvent = delegate { };
        _invalidSwapEvent = delegate { };
        _spawnBlockEvent = delegate { };
        _destroyLargeBlock = delegate { };
        _trophyMoveEvent = delegate { };


        _chosenTileList = new List<TileModel>();


        GeneratorBlocks = new List<GeneratorModel> ();
        
        TimedBlocks = new List<TimedBlockModel>();

        BoardUtil.SetBoardModel(this);
        TileWidth = width;
        TileHeight = height;
        // The active bounds start at the full grid. Max values are exclusive: the break code tests
        // x < ActiveMaxX, so columns 0 to TileWidth-1 are in range.
        ActiveMaxX = TileWidth;
        ActiveMaxY = TileHeight;
        ActiveMinX = 0;
        ActiveMinY = 0;
        Tiles = new TileModel[width, height];

        //create empty tiles.
        ResetToEmptyBoard ();

        ColorRatioMap = null;
        InitialColorRatio = LevelDefinition.DefaultColorRatios();
        // ColorRatios starts out with the same value as InitialColorRatio.
        // GetRainbowBlockTypeColor falls back to it when it can find no other colour.
        ColorRatios = InitialColorRatio;

        // Adds one spawner to the top row (y = height - 1) of each column. A column is skipped
        // when GetTile returns null there.
        for (int col = 0; col < width; col++)
        {
            TileModel tileB = GetTile (col, height - 1);
            
            if (tileB != null)
            {
                SpawnerModel blockS = new SpawnerModel ();
                tileB.SetSpawnerTop (blockS);
            }
        }
        
        RewardPoolId = -1;
        PenaltyPoolId = -1;
        DualAltLootPoolId = -1;
        LargeLootPoolId = -1;
    }

    #region Events

    #region BlockBreak

    /// <summary>
    /// Outside code can only add or remove its own handlers. The no-op delegate added in the
    /// constructor stays attached, so the direct call in BreakBlockEvent never finds the event
    /// null.
    /// </summary>
    private event BlockBreakEventHandler _blockBreakEvent;
    public void RegisterForBlockBreakEvent(BlockBreakEventHandler handler)
    {
        _blockBreakEvent += handler;
    }
    public void UnregisterForBlockBreakEvent(BlockBreakEventHandler handler)
    {
        _blockBreakEvent -= handler;
    }

    #endregion

    #region StunRival

    /// <summary>
    /// Uses the same pattern as the block-break event. BreakBlockEvent raises it with the broken
    /// block's position and the rival's current path position.
    /// </summary>
    private event StunRivalEventHandler _stunRivalEvent;
    public void RegisterForStunRivalEvent(StunRivalEventHandler handler)
    {
        _stunRivalEvent += handler;
    }
    public void UnregisterForStunRivalEvent(StunRivalEventHandler handler)
    {
        _stunRivalEvent -= handler;
    }

    #endregion

    #endregion

    #region Handlers

    /// <summary>
    /// Breaks each block that breakerExpand queued when asked to mark rock breaks, all at the same
    /// delay and never as a match. Locked tiles are cleared only when the queue was not empty.
    /// </summary>
    private void detonateExplodeQueue(float delay = 0f)
    {
        if(ExplodeQueue.Count > 0)
        {
            // Walks from the end, so each entry can be removed without shifting the entries still
            // to visit. Each entry is removed before BreakBlock runs, so that break does not
            // process it again.
            for(int k=ExplodeQueue.Count-1; k>=0; k--)
            {
                BlockModel bm = ExplodeQueue[k];
                ExplodeQueue.RemoveAt(k);
                BreakBlock(bm.X, bm.Y, delay, fromMatch: false);
            }
            ClearLockedTiles();
        }
    }

    public void BreakBlockEvent(BlockModel bm, bool ignoreEffect = false, float delay = 0f)
    {
        // Listeners are told first, before stats and goal progress are updated. bm is dereferenced
        // here, so bm must be non-null when this method is called.
        _blockBreakEvent(bm.MyTileModel, bm, ignoreEffect, delay);

        ServiceManager.SocialEventsManager.Collect(bm.ToString());
        ServiceManager.Achievement.Stats.IncrementBrokenPieceStat(bm.TypeString, bm.ColorString, 1);

        // Check if block is the current balance goal and update the progress bar appropriately.
        if (_activeWeightBalance != null)
        {
            BlockModel blockWeighted = _activeWeightBalance.GetWeightedObjective(bm);
            if (blockWeighted != null)
            {
                // A layered block gives weight-balance credit only when its Breaks count is 0. A
                // layered block with any other Breaks value gives no credit for this break.
                bool increaseCredit = true;
                LayeredBlockModel layeredBlock = bm as LayeredBlockModel;
                if (layeredBlock != null && layeredBlock.Breaks != 0)
                {
                    increaseCredit = false;
                }

                if (increaseCredit)
                {
                    float newBalance = _activeWeightBalance.UpdateProgress(blockWeighted, true);
                    broadcastProgress(newBalance);
                }
            }
        }

        // Plus Moves, Freeze Rival

        if (bm != null &&
            bm.IsContained == false &&
            bm.Properties[(int)BlockProperties.PlusMoves])
        {
            // A free (not contained) plus-moves block shows a +2 effect at the break delay and
            // adds 2 moves. Because of the else-if, a block that also has Freeze only gives the
            // moves.
            PlusMovesBreakEvent.Invoke(bm.MyTileModel, delay, 2);
            _addMovesEvent(2);
        }
        else if (bm != null &&
                 bm.IsContained == false &&
                 bm.Properties[(int)BlockProperties.Freeze])
        { 
            // RivalStuns always goes up for a free freeze block. The stun event fires only when
            // RivalIndex is a valid index into the rival's current path, since the event needs
            // that tile's coordinates.
            RivalStuns++;
            List<Vector2Int> rivalPath = CurrentRivalPathForFocalPoint;
            if (RivalIndex < rivalPath.Count)
            {
                _stunRivalEvent(
                    bm.X, bm.Y, 
                    rivalPath[RivalIndex].x, rivalPath[RivalIndex].y);
            }
        }
    }

    /// <summary>
    /// Fires the break event for a block.
    /// </summary>
    public void BreakBlock(
        int x, int y,
        float delay = 0f,
        bool fromMatch = true,
        bool ignoreEffect = false,
        MatchCombo combo = null,
        List<BlockColors> colors = null,
        BlockModel breaker = null)
    {
        // maxDelay keeps the largest delay passed to any break, so callers can learn when the last
        // scheduled break will land.
        if(delay > maxDelay){
            maxDelay = delay;
        }
        // GetActiveTile returns null for positions off the board or outside the active area, so
        // shapes may pass coordinates past the edge without checking them first.
        TileModel tileModel = GetActiveTile(x,y);
        if(tileModel != null)
        {
            tileModel.Break(delay, fromMatch, ignoreEffect, combo, colors, breaker);
        }
    }

    /// <summary>
    /// Determines which tiles the rockets should target, then breaks them
    /// </summary>
    public void BreakRocket(TileModel tileModel, 
        BlockModel blockModel,
        List<BlockColors> colors,
        float initialDelay = 0, 
        BlockModel mixType = null, 
        bool bonus = false)
    {
        if (null != tileModel)
        {

            // The rocket count comes from config. A bonus (butterfly plus butterfly) raises it to
            // twice the base plus one; for example, a base of 3 gives 7. The sound is chosen by
            // combo: bonus, line or X mix, bomb mix, or a plain rocket. A mix block of any other
            // type plays no sound.
            int numRockets = GameConfig.instance.NUM_ROCKETS;

            if (bonus)
            {
                SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.BUTTERFLY_BUTTERFLY, initialDelay);
				numRockets = numRockets * 2 + 1;
            }
            else if (mixType != null)
            {
                if (mixType.Type == BlockTypes.COLUMN_BREAKER ||
                    mixType.Type == BlockTypes.ROW_BREAKER ||
                    mixType.Type == BlockTypes.X_BREAKER)
                {
                    SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.LINE_BUTTERFLY, initialDelay);
                }
                else if (mixType.Type == BlockTypes.BOMB_BREAKER)
                {
                    SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.BOMB_BUTTERFLY, initialDelay);
                }
            }
            else
            {
                SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.BUTTERFLY, initialDelay);
            }

            for (int i = 0; i < numRockets; i++)
            {
                // A new destination is asked for on each rocket. If none is available, the rocket
                // is skipped and a warning is logged, so fewer than numRockets tiles may break.
                TileModel destination = GetRocketDestination();
                if (destination != null)
                {
                    BlockModel rocketType = blockModel;

                    // The target breaks when the rocket arrives, which is ButterflySpeed after
                    // initialDelay. The rocket's own block is passed as the breaker.
                    BreakBlock(destination.X, destination.Y,
                        GameConfig.instance.Board.ButterflySpeed + initialDelay, 
                        fromMatch : false, 
                        ignoreEffect : false, 
                        combo : null, 
                        colors : colors, 
                        breaker : blockModel);

                    // With a mix block, that block's own effect also fires at the destination at
                    // the same arrival time. The view event then reports the mix block instead of
                    // the rocket block.
                    if (mixType != null)
                    {
                        rocketType = mixType;
                        float mixBlockDelay = GameConfig.instance.Board.ButterflySpeed + initialDelay;

                        mixType.BreakAsButterflyCombo(destination, this, mixBlockDelay);
                    }

                    // The view gets initialDelay, the launch time, not the arrival time used for
                    // the break.
                    _breakRocketEvent(tileModel, destination, rocketType, initialDelay);
                }
                else
                {
                    Log.Warning(this, "Rocket destination NULL! Did you just see a rocket disappear?");
                }
            }
        }
    }

    /// <summary>
    /// Breaks entire row
    /// </summary>
    public float[] BreakRow(TileModel tileModel,
        List<BlockColors> colors,
        int thickness = 0, 
        bool delayRockBreak = false,
        float initialDelay = 0, 
        float cascadeDelay = 0, 
        bool playSound = true,
        BlockModel sourceBreaker = null)
    {
        // Returns null when tileModel is null. Otherwise it returns one value per line, each being
        // what breakerExpand returned for that line.
        float[] delayArray = null;

        if (tileModel != null)
        {
            float delay = initialDelay;
            // Lines start one step to the left and one step to the right of the source, so the
            // source tile itself is not broken here.
            Vector2Int[] dirs = { new Vector2Int(-1, 0), new Vector2Int(1, 0) };
            // Each direction owns 2*thickness+1 entries, with the centre line at index thickness.
            // For thickness 1 the array has 6 entries: the left lines use 0, 1, 2 (y-1, y, y+1)
            // and the right lines use 3, 4, 5.
            delayArray = new float[(1 + thickness*2) * dirs.Length];

            if (playSound)
            {
                SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.LINE, delay);
            }
            int delayIndex = thickness;
            for (int i = 0; i < dirs.Length; i++)
            {
                int dx = tileModel.X + dirs[i].x;//start on this row, but this column
                int dy = tileModel.Y + dirs[i].y;
                float cascadeComplete = breakerExpand(dx, dy, dirs[i].x, dirs[i].y, colors, delayRockBreak, delay, cascadeDelay, sourceBreaker: sourceBreaker);

                delayArray[delayIndex] = cascadeComplete;
                // The extra rows at y-t and y+t also start one column away from the source. The
                // tiles straight above and below the source are therefore not broken by this
                // method.
                for (int t = 1; t <= thickness; t++)
                {
                    int minusY = dy - t;
                    int plusY = dy + t;
                    delayArray[delayIndex - t] = breakerExpand(dx, minusY, dirs[i].x, dirs[i].y, colors, delayRockBreak, delay, cascadeDelay, sourceBreaker: sourceBreaker);
                    delayArray[delayIndex + t] = breakerExpand(dx, plusY, dirs[i].x, dirs[i].y, colors, delayRockBreak, delay, cascadeDelay, sourceBreaker: sourceBreaker);
                }

                // Moves the centre index to the next direction's block; with thickness 1 it goes
                // from 1 to 4.
                delayIndex = delayIndex + (thickness*2) +1;
            }
        }

        return delayArray;
    }

    /// <summary>
    /// Breaks entire column
    /// </summary>
    public float[] BreakColumn(TileModel tileModel, 
        List<BlockColors> colors, 
        int thickness = 0, 
        bool delayRockBreak = false,
        float initialDelay = 0, 
        float cascadeDelay = 0, 
        bool playSound = true,
        BlockModel sourceBreaker = null)
    {
        // Uses the same layout as BreakRow, turned on its side. Lines run up and then down from
        // the tiles directly above and below the source. Extra lines run at x-t and x+t, with
        // lower indexes holding the smaller x.
        float[] delayArray = null;
        if (tileModel != null)
        {

            float delay = initialDelay;
            // Up (0,1) fills the first block of the array and down (0,-1) fills the second.
            Vector2Int[] dirs = { new Vector2Int(0, 1), new Vector2Int(0, -1) };
            delayArray = new float[(1 + thickness*2) * dirs.Length];
            if (playSound)
            {
                SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.LINE, delay);
            }
            int delayIndex = thickness;
            for (int i = 0; i < dirs.Length; i++)
            {
                int dx = tileModel.X + dirs[i].x;
                int dy = tileModel.Y + dirs[i].y;//start one the column but on this row, this would be the center
                float cascadeComplete = breakerExpand(dx, dy, dirs[i].x, dirs[i].y, colors, delayRockBreak, delay, cascadeDelay, sourceBreaker: sourceBreaker);

                delayArray[delayIndex] = cascadeComplete;

                for (int t = 1; t <= thickness; t++)
                {
                    int minusX = dx - t;
                    int plusX = dx + t;
                    delayArray[delayIndex - t] = breakerExpand(minusX, dy, dirs[i].x, dirs[i].y, colors, delayRockBreak, delay, cascadeDelay, sourceBreaker: sourceBreaker);
                    delayArray[delayIndex + t] = breakerExpand(plusX, dy,  dirs[i].x, dirs[i].y, colors, delayRockBreak, delay, cascadeDelay, sourceBreaker: sourceBreaker);
                }

                delayIndex = delayIndex + (thickness*2) +1;
            }
        }
        return delayArray;
    }

    /// <summary>
    /// Breaks blocks along two diagonal lines
    /// </summary>
    public float[] BreakX(TileModel tileModel, 
        List<BlockColors> colors, 
        bool delayRockBreak = false,
        float initialDelay = 0, 
        float cascadeDelay = 0, 
        bool playSound = true,
        BlockModel sourceBreaker = null)
    {
        // Unlike BreakRow and BreakColumn, this always returns a 4-entry array. If tileModel is
        // null, all entries stay 0.
        float[] delayArray = new float[4];
        if (tileModel != null)
        {
            float delay = initialDelay;
            if (playSound)
            {
                SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.LINE, delay);
            }

            // Index order in the result: up-right, down-right, down-left, up-left. Each diagonal
            // starts at the corner neighbour of the source.
            Vector2Int[] dirs = { new Vector2Int(1, 1), new Vector2Int(1, -1), new Vector2Int(-1, -1), new Vector2Int(-1, 1) };

            for (int i = 0; i < dirs.Length; i++)
            {
                int dx = tileModel.X + dirs[i].x;
                int dy = tileModel.Y + dirs[i].y;
                float cascadeComplete = breakerExpand(dx, dy, dirs[i].x, dirs[i].y, colors, delayRockBreak, delay, cascadeDelay, sourceBreaker: sourceBreaker);

                delayArray[i] = cascadeComplete;
            }
        }

        return delayArray;
    }

    /// <summary>
    /// Breaks blocks along three pattern of blocks.
    /// </summary>
    public float[] BreakTripleX(TileModel tileModel,List<BlockColors> colors , float initialDelay = 0, float secondDelay = 0, float cascadeDelay = 0, BlockModel sourceBreaker = null)
    {
        // Returns null when tileModel is null. Otherwise it returns 12 values, three per diagonal
        // direction.
        float[] delayArray = null;

        float delay = initialDelay;
        if (tileModel != null)
        {
            Vector2Int[] dirs = { new Vector2Int(-1, 1), new Vector2Int(1, -1), new Vector2Int(1, 1), new Vector2Int(-1, -1) };
            delayArray = new float[3*dirs.Length];
            int delayArrayIndex = 0;
            for (int i = 0; i < dirs.Length; i++)
            {
                // secondDelay is added once, before the third direction, so the last two diagonals
                // (1,1) and (-1,-1) both start later than the first two.
                if (i == 2)
                {
                    delay = delay + secondDelay;
                }
                // For source (5,5) and direction (1,1), the three parallel lines start at (6,6),
                // (5,6) and (6,5). All of them step by (+1,+1), which makes a band three tiles
                // wide.
                int x = tileModel.X + dirs[i].x;
                int y = tileModel.Y + dirs[i].y;

                delayArray[delayArrayIndex] = breakerExpand(x, y, dirs[i].x, dirs[i].y, colors, false, delay, cascadeDelay, sourceBreaker: sourceBreaker);
                delayArray[delayArrayIndex + 1] = breakerExpand(x - dirs[i].x, y, dirs[i].x, dirs[i].y, colors, false, delay, cascadeDelay, sourceBreaker: sourceBreaker);
                delayArray[delayArrayIndex + 2] = breakerExpand(x, y - dirs[i].y, dirs[i].x, dirs[i].y, colors, false, delay, cascadeDelay, sourceBreaker: sourceBreaker);
                delayArrayIndex = delayArrayIndex + 3;
            }
        }

        return delayArray;
    }

    /// <summary>
    /// Breaks blocks in a row, column or diagonal, oritentated by X and Y directions.
    /// </summary>
    private float breakerExpand(int sx, int sy, int dx, int dy,
    	List<BlockColors> colors, bool markRockBreak = false,
        float initialDelay = 0, float cascadeDelay = 0, bool piercing = false, BlockModel sourceBreaker = null)
    {
        // A straight line steps by 1 and a diagonal line steps by sqrt(2), about 1.414. lastDelay
        // adds one step for each tile the line passes through, so the result measures line length,
        // not time.
        float cascadeMod = 1;

        if ( dx * dy != 0 )
        {
            cascadeMod = Mathf.Sqrt(Mathf.Pow(dx, 2) + Mathf.Pow(dy, 2));
        }

        float lastDelay = cascadeMod;
        bool hit = false;
        // The break delay grows by cascadeDelay for each tile. With initialDelay 0.2 and
        // cascadeDelay 0.1, the first tile breaks at 0.3 and the second at 0.4.
        float maxCascade = initialDelay;

        TileModel tileModel = GetActiveTile(sx, sy);
        // The line runs until it leaves the active bounds or meets a tile it cannot pass through.
        while(sx>= ActiveMinX  && sx < ActiveMaxX && sy >= ActiveMinY && sy < ActiveMaxY)
        {
            maxCascade += cascadeDelay;
            if (tileModel != null)
            {
                // A blocking tile ends the line, and the break lands on that tile. When
                // markRockBreak is set, its rocks block goes into ExplodeQueue for
                // detonateExplodeQueue instead of breaking now. Metal rocks also get a blocking
                // event with the break time and hit direction, so they can react.
                if (piercing == false && !tileModel.IsPenetrable())//tell the blocks on my square to break
                {
                    if (markRockBreak)
                    {
                        ExplodeQueue.Add(tileModel.GetRocksBlock());
                    }
                    else
                    {
                        var stationaryBlock = tileModel.GetStationaryBlock();

                        // if the block is one of the metal types
                        if ( stationaryBlock != null &&
                            stationaryBlock is MetalRockModel)
                        {
                            MetalRockModel blockAsRock = stationaryBlock as MetalRockModel;
                            // The hit direction is measured from sourceBreaker to the blocking
                            // tile, or taken from the line's direction when there is no breaker.
                            Vector3 hitVector = sourceBreaker != null
                                ? new Vector3(tileModel.X - sourceBreaker.X, tileModel.Y - sourceBreaker.Y, 0f)
                                : new Vector3(dx, dy, 0f);
                            
                            blockAsRock.StationaryBlockBlockingEvent.Invoke(maxCascade, hitVector.normalized);
                        }

                        BreakBlock(tileModel.X, tileModel.Y, delay : maxCascade, fromMatch : false, colors: colors, breaker : sourceBreaker);
                    }
                    hit = true;
                    break;
                }
                else
                {
                    // A tile the line can pass through is broken, and then the walk moves one step
                    // along the direction.
                    BreakBlock(tileModel.X, tileModel.Y, delay : maxCascade, fromMatch : false, colors: colors, breaker : sourceBreaker);
                    sx = sx + dx;
                    sy = sy + dy;
                    lastDelay = lastDelay + cascadeMod;
                    tileModel = GetActiveTile(sx, sy);
                }


            }
        }

        // Trace of a straight line that passes two tiles and stops on a third: lastDelay goes 1,
        // 2, 3 and the method returns 3. A line that leaves the board without being blocked
        // returns 10 no matter how long it was.
        if(hit == false){
            lastDelay = 10;
        }
        return lastDelay;
    }

    /// <summary>
    /// Breaks the four diagonal neighbours of the tile.
    /// </summary>
    public void BreakSmallX(TileModel tileModel,List<BlockColors> colors, float initialDelay = 0, float cascadeDelay = 0, BlockModel sourceBreaker = null)
    {
        if (tileModel != null)
        {
            int x = tileModel.X;
            int y = tileModel.Y;

            // cascadeDelay is added once, so all four corner tiles break together. The source tile
            // is not broken here.
            initialDelay = initialDelay + cascadeDelay;

            SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.LINE, initialDelay);
            BreakBlock(x-1, y-1, initialDelay, fromMatch: false, colors: colors, breaker : sourceBreaker);
            BreakBlock(x-1, y+1, initialDelay, fromMatch: false, colors: colors, breaker : sourceBreaker);
            BreakBlock(x+1, y+1, initialDelay, fromMatch: false, colors: colors, breaker : sourceBreaker);
            BreakBlock(x+1, y-1, initialDelay, fromMatch: false, colors: colors, breaker : sourceBreaker);
        }
    }

    /// <summary>
    /// Breaks blocks in a square around the tile, delayed by their distance from the centre.
    /// </summary>
    public void BreakBomb(TileModel tileModel, 
                          List<BlockColors> colors, 
        float initialDelay = 0, 
        float cascadeMultiplier = 0, 
        int thickness = 1, 
        bool playSound = true, 
        BlockModel sourceBreaker = null)
    {
        if (tileModel != null)
        {
            if (playSound)
            {
                SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.BOMB, initialDelay);
            }

            // Breaks the full (2*thickness+1) square, centre included, and skips positions outside
            // the active bounds. Each tile's delay grows with its straight-line distance from the
            // centre. With thickness 1 and a multiplier of 0.1, the centre breaks at initialDelay,
            // edge neighbours at +0.1 and corners at about +0.141.
            int x = tileModel.X;
            int y = tileModel.Y;
            Vector2 vector2 = new Vector2(x,y);
            for (var _x = x - thickness; _x <= x + thickness; _x++)
            {
                for (var _y = y - thickness; _y <= y + thickness; _y++)
                {
                    if (_x >= ActiveMinX  && _x < ActiveMaxX && _y >= ActiveMinY && _y < ActiveMaxY)
                    {
                        Vector2 tempVector2 = new Vector2(_x, _y);
                        float distance = (tempVector2 - vector2).magnitude;
                        BreakBlock(_x, _y, initialDelay + (distance * cascadeMultiplier), fromMatch : false, colors : colors, breaker : sourceBreaker);
                    }
                }
            }
        }
    }

    //use the line cross shape breaker
    public void BreakSmallBomb(TileModel tileModel, 
        List<BlockColors> colors, 
        float initialDelay = 0, 
        float cascadeDelay = 0, 
        BlockModel sourceBreaker = null)
    {
        if (tileModel != null)
        {
            var x = tileModel.X;
            var y = tileModel.Y;

            // The four edge neighbours break together after one cascadeDelay. The centre tile is
            // not broken by this method.
            initialDelay = initialDelay + cascadeDelay;
            SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.BOMB, initialDelay);
            BreakBlock(x, y - 1, initialDelay, fromMatch: false, colors: colors, breaker : sourceBreaker);
            BreakBlock(x, y + 1, initialDelay, fromMatch: false, colors: colors, breaker : sourceBreaker);
            BreakBlock(x + 1, y, initialDelay, fromMatch: false, colors: colors, breaker : sourceBreaker);
            BreakBlock(x - 1, y, initialDelay, fromMatch: false, colors: colors, breaker : sourceBreaker);
        }
    }

    /// <summary>
    /// Breaks all tiles that the hippo occupies. (Complex geometry).
    /// </summary>
    public void BreakHippo(LargeObstacleModel obstacle, float delay = 0)
    {
        // Nothing happens, and no event fires, when Locations is null. Locations outside the
        // active area are skipped, so the event lists only the tiles that were actually sent to
        // BreakBlock.
        if (null != obstacle.Locations)
        {
            List<TileModel> tilesBroken = new List<TileModel>();
            for (int i = 0; i < obstacle.Locations.Count; i++)
            {
                TileModel tileModel = GetActiveTile(obstacle.Locations[i].x, obstacle.Locations[i].y);
                if (tileModel != null)
                {
                    tilesBroken.Add(tileModel);
                    BreakBlock(tileModel.X, tileModel.Y, delay, fromMatch: false, breaker : obstacle);
                }
            }

            HippoBreakEvent.Invoke(tilesBroken);
        }
    }

    /// <summary>
    /// Returns the time from delay until the tendrils finish, or 0 - delay when tm or blockType is
    /// null. Trace: with delay 1, activation 0.2, reach 0.3, break 0.1, idle 0.4, retract 0.2 and 5
    /// blocks at 0.05 each, blockBreakStart is 1.5, positionReachedDelay is 2.45 and the method
    /// returns 1.45.
    /// </summary>
    public float BreakRainbow(
        TileModel tm,
        BlockModel blockType, 
        BlockModel breaker = null, 
        float delay = 0)
    {
        float activationDelay = GameConfig.instance.Board.RainbowActivateDelay;
        float tendrilDelay = GameConfig.instance.Board.RainbowTendrilCascadeDelay;
        float tendrilShootAnim = GameConfig.instance.Board.RainbowTendrilReachAnimLength;
        float tendrilExistAnim = GameConfig.instance.Board.RainbowTendrilIdleAnimLength;
        float tendrilRetractAnim = GameConfig.instance.Board.RainbowTendrilRetractAnimLength;
        float blockBreakDelay = GameConfig.instance.Board.RainbowPieceBreakDelay;
        float delayResult = 0f;

        if (tm != null
            && blockType != null)
        {
            // A colourless blockType is given a colour here. This changes the passed-in block, so
            // later callers see the chosen colour.
            if(blockType.Color == BlockColors.NONE)
            {
                blockType.Color = GetRainbowBlockTypeColor(blockType, tm);
            }

            PlayRainbowSounds(blockType);
          
            //1. Get the list of blocks
            List<BlockModel> bmCopies = GetRainbowBlocks(blockType);
            
            // delayResult is still 0 here, so it adds nothing to the start time.
            float blockBreakStart = delay + activationDelay + delayResult + tendrilShootAnim;
            float positionReachedDelay = blockBreakDelay + blockBreakStart + tendrilExistAnim + tendrilRetractAnim + (bmCopies.Count * tendrilDelay);
            delayResult = delayResult + positionReachedDelay;
            
            List<RainbowBlockBreakData> breakData = BreakRainbowBlocks(bmCopies, blockType, breaker, positionReachedDelay, blockBreakStart);

            //4. Let the view know we are starting to break blocks.
            RainbowActivatedEvent.Invoke(tm, breakData, delay);
        }
        return delayResult-delay;
    }
    
    /// <summary>
    /// Splits the rainbow's targets between the amulets in order. Each amulet takes up to
    /// ceil(total / amulets) blocks; for example, 7 blocks and 3 amulets give chunks of 3, 3 and 1.
    /// </summary>
    public void BreakMiniAmuletsByColor(List<MiniAmuletModel> amuletModels, BlockModel targetBlockType, float delay = 0f)
    {
        if(targetBlockType != null)
        {
            PlayRainbowSounds(targetBlockType);

            List<BlockModel> blocksToBreak = GetRainbowBlocks(targetBlockType);
            int chunkSize = Mathf.CeilToInt((float)blocksToBreak.Count / amuletModels.Count);
                
            foreach(MiniAmuletModel amuletModel in amuletModels)
            {
                // Clamping to what is left lets the last amulets take the remainder, and an amulet
                // that comes after all blocks are used takes an empty range.
                chunkSize = Mathf.Min(chunkSize, blocksToBreak.Count);
                List<BlockModel> amuletBlocksToBreak = blocksToBreak.GetRange(0, chunkSize);
                blocksToBreak.RemoveRange(0, chunkSize);
                
                float activationDelay = GameConfig.instance.Board.MiniAmuletRainbowActivateDelay;
                float tendrilDelay = GameConfig.instance.Board.MiniAmuletRainbowTendrilCascadeDelay;
                float tendrilShootAnim = GameConfig.instance.Board.MiniAmuletRainbowTendrilReachDuration;
                float tendrilExistAnim = GameConfig.instance.Board.RainbowTendrilIdleAnimLength;
                float tendrilRetractAnim = GameConfig.instance.Board.MiniAmuletRainbowTendrilRetractDuration;
                float delayResult = delay + activationDelay;

                TileModel tileModel = amuletModel.MyTileModel;

                // The chunk is taken before this check, so an amulet with no tile still uses up
                // its share, and those blocks are not passed to BreakRainbowBlocks.
                if(tileModel != null)
                {
                    float blockBreakStart = delayResult + tendrilShootAnim;
                    float positionReachedDelay = blockBreakStart + tendrilExistAnim + tendrilRetractAnim + (amuletBlocksToBreak.Count * tendrilDelay);
                    // delayResult already holds delay + activation, and positionReachedDelay
                    // includes them again through blockBreakStart. The Destroy call is scheduled
                    // for that total.
                    delayResult = delayResult + positionReachedDelay;
                                        
                    List<RainbowBlockBreakData> breakData = BreakRainbowBlocks(amuletBlocksToBreak, targetBlockType, null, positionReachedDelay, blockBreakStart, miniAmulet:true);

                    MiniAmuletActivateEvent.Invoke(tileModel, breakData, delay);
                    
                    // The amulet leaves its tile right away, but its model is destroyed only after
                    // the delayed call on BoardRoot fires.
                    tileModel.RemoveStationaryBlock();
                    
                    LeanTween.delayedCall(BoardUtil.BoardRoot, delayResult, amuletModel.Destroy);
                }
            }
        }
    }
    
    /// <summary>
    /// Picks a colour from three sources in order. First it tries a random colour from the
    /// swappable adjacent tiles, then a random colour already on the board, and finally a colour
    /// drawn from the current ColorRatios.
    /// </summary>
    BlockColors GetRainbowBlockTypeColor(BlockModel blockType, TileModel tm)
    {
        BlockColors color = BlockColors.NONE;
        List<BlockColors> swappableBlockColors = getSwappableBlockColors(tm.GetAdjacentTiles());
        if (swappableBlockColors != null && swappableBlockColors.Count > 0)
        {
            color = swappableBlockColors[UnityEngine.Random.Range(0, swappableBlockColors.Count)];
        }
        if (color == BlockColors.NONE)
        {
            color = GetRandomColorOnBoard();
        }
        if (color == BlockColors.NONE)
        {
            color = SpawnerModel.GetColorFromRatio(ColorRatios);
        }
        return color;
    }
    
    /// <summary>
    /// All rainbow sounds play at delay 0, whatever delay the caller uses for the breaks. Row and
    /// column breakers use the line sound, bombs and X breakers use the bomb sound, and rockets use
    /// the plain sound. Power-ups of any other type play nothing, and non-power-ups use the plain
    /// sound.
    /// </summary>
    void PlayRainbowSounds(BlockModel blockType)
    {
        if (blockType.IsPowerUp)
        {
            if (blockType.Type == BlockTypes.COLUMN_BREAKER || blockType.Type == BlockTypes.ROW_BREAKER)
            {
                SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.LINE_RAINBOW, 0f);
            }
            else if (blockType.Type == BlockTypes.BOMB_BREAKER || blockType.Type == BlockTypes.X_BREAKER)
            {
                SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.BOMB_RAINBOW, 0f);
            }
            else if (blockType.Type == BlockTypes.ROCKET)
            {
                SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.RAINBOW, 0f);
            }
        }
        else
        {
            SpecialComboSoundEvent.Invoke(MatchCombo.SpecialCombos.RAINBOW, 0f);
        }
    }
    #endregion
}
