/*
 * Declares the board's shared state: a rectangular grid of tile models, per-feature fields for
 * boosters, companion and rival paths, conveyors, hints, loot, rockets, spreaders, shuffling and
 * more, and the events that report board changes to listeners. The only executable code is the
 * parameterless constructor. It gives most C# events an empty handler, creates each LANVANIAEvent
 * object, and allocates the lists and dictionaries used by the class's other parts. The class is
 * partial and derives from MatchFinderBoardContext, so these fields act as state shared by every
 * part of the class.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
/// <summary>
/// Keeps a rectangular grid of tile models.
/// </summary>
[Serializable]
public partial class BoardModel : MatchFinderBoardContext
{
    private float maxDelay;

    #region Serializable JSON fields

    [JsonIgnore] public const int LAYERS = 14;
    [JsonIgnore] public const string DefaultColorMapKey = "0";
    public const string COLOR_RATIO_MAP_KEY = "ColorRatioMap";

    #endregion

    #region Events
    /// <summary>
    /// Like most C# events in this class, this one gets an empty handler in the constructor, so it
    /// is never null after construction and can be raised without a null check even when nobody has
    /// subscribed.
    /// </summary>
    public event BlockBreakEventHandler BlockBreakEvent;

    [JsonIgnore] public const float BREAK_DELAY = 0.05f;
    /// <summary>
    /// These three queues are public lists created empty by the constructor, so other code can
    /// change them directly; JsonIgnore keeps LitJson's mapper from writing them out with the board
    /// data.
    /// </summary>
    [JsonIgnore] public List<BlockModel> ExplodeQueue;
    [JsonIgnore] public List<BlockModel> BreakAllPieceQueue;
    [JsonIgnore] public List<BlockModel> MiniAmuletQueue;

    public event StunRivalEventHandler StunRivalEvent;
    public event MatchComboEventHandler MatchComboEvent;
    public event AddMovesEventHandler AddMovesEvent;

    //Boosters
    public LANVANIAEvent<TileModel, float[][]> AsteriskBreakEvent;
    /// <summary>
    /// Booster and amulet notifications use LANVANIAEvent objects rather than C# events; the
    /// constructor creates each one, but because these are public, non-readonly fields, any code
    /// can later replace an instance, and listeners attached to the old instance stay with it.
    /// </summary>
    public LANVANIAEvent<TileModel, float[][]> CrossBreakEvent;
    public LANVANIAEvent<TileModel, TileModel, float> SpecialComboFusionEvent;
    public LANVANIAEvent<MatchCombo.SpecialCombos, float> SpecialComboSoundEvent;
    public LANVANIAEvent<List<TileModel>> HippoBreakEvent;
    public LANVANIAEvent<TileModel> SingleBoosterAppliedEvent;
    public LANVANIAEvent<TileModel, List<TileModel>> CrossBoosterAppliedEvent;
    public LANVANIAEvent<TileModel, List<BoosterRainbowJumpData>> RainbowBoosterAppliedEvent;
    public LANVANIAEvent<TileModel> DoubleRainbowBoosterAppliedEvent;
    public LANVANIAEvent<TileModel> IllegalBoosterAppliedEvent;
    public LANVANIAEvent<List<BoosterRainbowJumpData>> WinStreakBoosterUsedEvent;
    public LANVANIAEvent<List<BoosterRainbowJumpData>> OutOfMovesBoosterUsedEvent;
    public LANVANIAEvent AnimalBoosterMovesCounterEvent;

    //Amulets
    public LANVANIAEvent<TileModel, List<RainbowBlockBreakData>, float> MiniAmuletActivateEvent;
    public LANVANIAEvent<TileModel, List<RainbowBlockBreakData>, float> RainbowActivatedEvent;
    public LANVANIAEvent<TileModel, TileModel> DoubleRainbowActivatedEvent;
    public LANVANIAEvent<TileModel> BoosterDoubleRainbowActivatedEvent;
    public LANVANIAEvent<TileModel> ColorPieActivatedEvent;
    public LANVANIAEvent<TileModel, BlockModel[]> DoubleBombActivatedEvent;
    public LANVANIAEvent<TileModel, BlockModel[], float[][]> CrossBombBreakEvent;
    public LANVANIAEvent<TileModel, BlockModel[], float[]> XBombBreakEvent;
    public LANVANIAEvent<TileModel, float, int> PlusMovesBreakEvent;
    #endregion

    #region MyCompanionMode
    //MyCompanionMode
    public BoardModel.CompanionMode MyCompanionMode;

    /// <summary>
    /// Defaults to true in the constructor; AllowTickCoverCannons is the only other bool it sets
    /// true, and every bool field left unassigned starts false.
    /// </summary>
    public bool IsRivalFreezeJumpEnabled;

    #region Event Handlers
    // Script Events (triggers UI changes)
    public readonly LANVANIAEvent ShoeReceivedEvent;
    /// <summary>
    /// Being readonly, these event objects can only be assigned in the constructor, so the instance
    /// listeners subscribe to stays the same for the board's lifetime.
    /// </summary>
    public readonly LANVANIAEvent<bool> PitfallEvent;
    public readonly LANVANIAEvent RivalStepAddedEvent;
    public readonly LANVANIAEvent<int, int> RivalSwapsUntilMoveChangedEvent;
    public readonly LANVANIAEvent<int, int> RivalAddExtraMovesEvent;

    // Event Handlers (local; trigger the above events)
    public event AdvanceCompanionHandler AdvanceCompanionEvent;

    public event AdvanceRivalHandler AdvanceRivalEvent;

    public event CompanionAnimationHandler CompanionAnimationEvent;

    public event RivalAnimationHandler RivalAnimationEvent;
    #endregion
    /// <summary>
    /// Grid coordinates for the companion, created as two separate empty lists, so editing
    /// CurrentPathForFocalPoint leaves CompanionPath unchanged and the reverse.
    /// </summary>
    public List<Vector2Int> CompanionPath;
    public List<Vector2Int> CurrentPathForFocalPoint;
    public int CompanionIndex;
    public int StepsLeft;

    private bool _companionMoved;
    private bool _stuckInPitfall;

    public bool CompanionExitReached;
    public bool CompanionGoalComplete;
    public bool CompanionModeActive;
    public bool RivalModeActive;

    public bool IsInExtraMovesMode;
    public int ExtraMoveCount;
    public int TotalCompanionSteps;

    /// <summary>
    /// Rival coordinates mirror the companion fields: both lists start empty and are independent of
    /// each other and of the companion lists.
    /// </summary>
    public List<Vector2Int> RivalPath;
    public List<Vector2Int> CurrentRivalPathForFocalPoint;
    public int RivalIndex;
    public int RivalStepsLeft;
    public int[] RivalStepPattern;
    public int RivalStuns;
    public int SwapsMade;
    public bool RivalExitReached;
    #endregion

    #region Vines
    //Vine
    public readonly LANVANIAEvent<TileModel> VineSpreadEvent;
    // ReSharper disable once CollectionNeverQueried.Local
    private List<VineModel> _vinesOnBoard;
    public bool WillSpreadVines;
    #endregion
    #region Moving Locks
    //Moving Lock
    public event MovingContainerJump MovingContainerJumpEvent;
    private List<MovingContainerModel> _movingLocks;
    #endregion

    #region Conveyors
    //Conveyors
    public event ConveyorShiftEventHandler ConveyorShiftEvent;
    /// <summary>
    /// The three conveyor collections start empty rather than null, so a board with no conveyors
    /// can still be iterated with zero items.
    /// </summary>
    public List<ConveyorModel> ConveyorBelts;
    public List<ConveyorCycleModel> ConveyorCycles;
    public List<ConveyorLink> ConveyorLinks;
    #endregion

    #region Hints

    // Constants
    public const float HINT_DURATION_SECONDS = 3.0f;
    public const float HINT_INITIAL_DELAY_SECONDS = 3.5f;
    public const float BETWEEN_HINTS_DELAY_SECONDS = 3.0f;

    // State
    private List<Hint> _activeHints;
    private Hint.HintPriority _activePriority;
    private int _activeHintIndex;
    private bool _isOverridden;
    /// <summary>
    /// One of two MatchFinder fields; the constructor gives _finder and finder separate instances,
    /// so they are not the same object.
    /// </summary>
    private MatchFinder _finder;
    private HintState _myHintState;
    private int _hintWaitingTween;
    private int _hintOverrideDelayTween;
    private int _betweenHintsTween;
    private int _hintInProgressTween;

    // Delegates
    public event HintDisabledEventHandler HintDisabledEvent;
    #endregion

    #region Loot
    //Loot
    public const string JSON_LOOT_SPAWNS = "loots";
    public const string JSON_REWARD_LOOT = "RewardLoots";
    public const string JSON_PENALTY_LOOT = "PenaltyLoots";
    public const string JSON_MB_REWARD_LOOT = "mbreward";
    public const string JSON_MB_PENALTY_LOOT = "mbpenalty";
    public const string JSON_DUAL_ALT_LOOT = "daloot";
    public const string JSON_LARGE_LOOT = "lgloot";
    public const string JSON_LOOT_POOLS = "LootPools";

    public event OnSpawnLoots SpawnLootsEvent;

    /// <summary>
    /// A Queue, so loot drops are taken out in the same order they were put in.
    /// </summary>
    private Queue<LootDrop> _lootSpawnQueue;

    private int _rewardPoolId;
    private List<BlockValuePair> _rewardLoots;

    private int _penaltyPoolId;
    private List<BlockValuePair> _penaltyLoots;

    private int _dualAltLootPoolId;

    private int _largeLootPoolId;
    /// <summary>
    /// A list of lists: each inner list is one pool of block/value pairs, and pools are picked by
    /// position in the outer list.
    /// </summary>
    private List<List<BlockValuePair>> _lootPools;

    public LANVANIAEvent GoldCollectedEvent;
    #endregion

    #region Cover Cannons

    /// <summary>
    /// Public for other code but hidden in the Unity Inspector by HideInInspector; CascadeCounter
    /// further down is marked the same way.
    /// </summary>
    [HideInInspector] public List<CoverCannonModel> CoverCannonsOnBoard;
    public bool AllowTickCoverCannons;
    #endregion

    #region Obstacle Spreaders
    //Obstacle Spreaders (Hatch and Move ones)
    public const string JSON_MAX_OBSTACLE_LAYER = "max_spr_layer";

    public event HatchSpreaderEventHandler HatchSpreaderEvent;
    public event MoveSpreaderEventHandler MoveSpreaderEvent;

    private int _maxLayers;
    private BlockModel _spreaderSample;
    /// <summary>
    /// Created empty in the constructor; positions are stored as Vector2Int grid coordinates.
    /// </summary>
    public List<Vector2Int> ObstacleCarrierPath;
    private List<TileModel> _hatchList;
    #endregion

    #region Builders
    //Builders
    public List<ObstacleBuilderModel> ObstacleSources;
    public event AdjacentBuilderHandler AdjacentBuilderEvent;
    public List<AdjacentBuilderModel> AdjacentBuilders;
    public List<ZoomCloudModel> ZoomClouds;
    #endregion
    #region Popsicles
    //Popsicles
    private List<PopsicleModel> _popsicles;
    public event CollectPopsicleHandler CollectPopsicleEvent;
    #endregion

    #region Rockets
    //Rockets
    public event FireRocketHandler FireRocketEvent;
    /// <summary>
    /// LockedDestinations and _rocketsToFire are created empty in the constructor, so rocket code
    /// can add to them without checking for null.
    /// </summary>
    private List<TileModel> LockedDestinations;
    private List<RocketAndDelay> _rocketsToFire;
    /// <summary>
    /// Public order of rocket target types. The constructor fills it with fifteen values,
    /// WAFFLE_OBSTACLE first and VALID last, so each type's position is its array index; any code
    /// can assign a different array.
    /// </summary>
    public RocketTargetType[] CustomPriority;
    private Dictionary<RocketTargetType, int> CustomPriorityDict;
    private Dictionary<RocketTargetType, List<TileModel>> Targets;
    private int priorityIndex;
    #endregion

    #region Weight balance
    private ObjectiveWeightModel _activeWeightBalance;
    #endregion
    #region Large Obstacles
    private const string JSON_X_COORD = "X";
    private const string JSON_Y_COORD = "Y";
    private const string JSON_CONVEYOR_BELTS = "ConveyorBelts";
    private const string JSON_CONVEYOR_LINKS = "ConveyorLinks";
    /// <summary>
    /// Unlike the other key constants in this group, this value ends with a colon, so any text
    /// built or matched from it includes that colon.
    /// </summary>
    private const string JSON_LARGE_OBSTACLE = "LargeObstacles:";
    private const string JSON_RANDOM_COLOR_GROUP = "Randoms";
    private const string JSON_OBSTACLE_CARRIER_PATH = "ObstacleCarrierPath";
    #endregion
    #region Timers
    /// <summary>
    /// SWAP_TIME and INVALID_SWAP_TIME hold the same value, 0.13, but are separate constants, so
    /// either can be changed without touching the other.
    /// </summary>
    public const float SWAP_TIME = 0.13f;
    public const float CONVEY_TIME = 0.25f;
    public const float REDUCE_AFTER_SWAP_TIME = 0.1f;
    public const float INVALID_SWAP_TIME = 0.13f;
    public const float BOARD_SHIFT_TIME = 1.0f;
    #endregion

    #region Color group ratios
    private const int MAX_ITERATIONS = 1000;
    /// <summary>
    /// Two-level map: the outer string key picks one ratio table, and each table maps a string key
    /// to a float ratio.
    /// </summary>
    public Dictionary<string, Dictionary<string, float>> ColorRatioMap;
    public Dictionary<string, float> InitialColorRatio;
    public Dictionary<string, float> ColorRatios;
    private ObjectiveWeightModel _objectiveWeight;
    #endregion
    #region Random Color Pieces
    /// <summary>
    /// Maps an int group key to a list of grid positions; created empty by the constructor.
    /// </summary>
    public Dictionary<int, List<Vector2Int>> RandomColorPieceGroups;
    #endregion
    #region Piece variant spawn patterns
    public List<BlockModel> ForcedQueue;
    public List<BlockValuePair> SpawnTable;
    #endregion
    #region Hippo
    public HippoModeManager HippoModeMgr;
    #endregion
    #region Boosters
    public DropdownManager ShoeMgr;
    #endregion
    #region Focal Point
    public List<BoardFocalPointModel> FocalPoints;
    #endregion
    #region Goal Trackers
    public List<GoalTrackerModel> MyGoalTrackers;
    public int GoalsOnBoard;
    #endregion
    public bool GodModeCheat;
    #region Post Swap Management
    public bool NeedPostSwapActions;
    public bool NeedLootSpawn;
    private bool _needMoveObstacleSources;
    #endregion

    public List<SpawnerModel> SpawnersOnBoard;

    /// <summary>
    /// FrozenBlocks and LargeObstacles both start as empty lists, so counting or looping over them
    /// on a fresh board gives zero items.
    /// </summary>
    public List<BlockModel> FrozenBlocks;
    public List<LargeObstacleModel> LargeObstacles;

    private MatchFinder finder;

    public List<Vector2Int> StartingPopsiclePositions;

    public List<Vector2Int> StartingGoldPositions;

    public List<Vector2Int> StartingWafflePositions;

    #region Private Variables
    /// <summary>
    /// The constructor sets _myState to REDUCING; _postSwapActionsState and _topState are not
    /// assigned there, so they hold their enum's zero value.
    /// </summary>
    private PostSwapActionsState _postSwapActionsState;
    private BoardState _myState;
    private TopBoardState _topState;
    #region Pathfinding
    public bool IsInfinitePath;
    #endregion
    #endregion
    [HideInInspector]
    public int CascadeCounter;
    #region Event Handlers
    public event CascadeFinishedHandler CascadeFinishedEvent;
    public event BalanceDoneHandler BalanceDoneEvent;
    public event ShuffleBoardHandler ShuffleBoardEvent;
    public event HintSwapHandler HintSwapEvent;
    public event BoardStateEventHandler BoardStateEvent;
    public event SwapEventHandler SwapEvent;
    public event SwapEventHandler SwapFailedEvent;
    public event SpawnBlockFromMatchEventHandler SpawnBlockFromMatchEvent;
    public event AnimateBlocksFallingEventHandler AnimateBlocksFallingEvent;
    public event DestroyLargeBlockHandler DestroyLargeBlockEvent;
    public event TrophyMoveEventHandler TrophyMoveEvent;
    #endregion
    #region Serializable JSON fields
    /// <summary>
    /// A rectangular two-dimensional array, so every row has the same length; sizes come from
    /// GetLength(0) and GetLength(1). The constructor does not allocate it, so it is null until
    /// some other code assigns it.
    /// </summary>
    public TileModel[,] Tiles;
    #endregion
    #region Balance State
    private int balanceStepCount;
    private float balanceTime;
    #endregion
    #region Shuffle state
    private int[] _shuffledTiles;
    private int _shuffledIndex;
    private int _shuffledRangeX;
    private int _shuffledRangeY;

    public List<TileModel> _chosenTileList;
    
    #endregion
    #region Gateways
    private List<GatewayModel> _gateways;
    #endregion
    #region Generators
    public List<GeneratorModel> GeneratorBlocks;
    #endregion
    #region Timed Blocks
    public List<TimedBlockModel> TimedBlocks;
    #endregion
    /// <summary>
    /// Each statement in the body assigns a different field, so their order does not matter; the
    /// one requirement is that construction finishes before any event is raised or any list is
    /// used.
    /// </summary>
    public BoardModel()
    {
        // An empty anonymous delegate makes the event non-null, so invoking it with no subscribers
        // runs nothing instead of throwing a NullReferenceException; other handlers added later
        // run alongside it.
        BlockBreakEvent = delegate { };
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
        StunRivalEvent = delegate { };
        ExplodeQueue = new List<BlockModel>();
        BreakAllPieceQueue = new List<BlockModel>();
        MiniAmuletQueue = new List<BlockModel>();
        MatchComboEvent = delegate { };
        AddMovesEvent = delegate { };
        IsRivalFreezeJumpEnabled = true;
        ShoeReceivedEvent = new LANVANIAEvent();
        PitfallEvent = new LANVANIAEvent<bool>();
        RivalStepAddedEvent = new LANVANIAEvent();
        RivalSwapsUntilMoveChangedEvent = new LANVANIAEvent<int, int>();
        RivalAddExtraMovesEvent = new LANVANIAEvent<int, int>();

        AdvanceCompanionEvent = delegate { };
        AdvanceRivalEvent = delegate { };

        CompanionAnimationEvent = delegate { };
        RivalAnimationEvent = delegate { };

        CompanionPath = new List<Vector2Int>();
        CurrentPathForFocalPoint = new List<Vector2Int>();

        RivalPath = new List<Vector2Int>();
        CurrentRivalPathForFocalPoint = new List<Vector2Int>();

        VineSpreadEvent = new LANVANIAEvent<TileModel>();
        MovingContainerJumpEvent = delegate { };
        ConveyorShiftEvent = delegate { };
        ConveyorBelts = new List<ConveyorModel>();
        ConveyorCycles = new List<ConveyorCycleModel>();
        ConveyorLinks = new List<ConveyorLink>();

        _activeHints = new List<Hint>();
        _finder = new MatchFinder();
        // All four tween handles are set to -1 instead of the int default 0, so a handle that has
        // never been assigned is not 0.
        _hintWaitingTween = -1;
        _hintOverrideDelayTween = -1;
        _betweenHintsTween = -1;
        _hintInProgressTween = -1;
        HintDisabledEvent = delegate { };

        SpawnLootsEvent = delegate { };
        GoldCollectedEvent = new LANVANIAEvent();

        AllowTickCoverCannons = true;

        HatchSpreaderEvent = delegate { };
        MoveSpreaderEvent = delegate { };
        AdjacentBuilderEvent = delegate { };

        ObstacleCarrierPath = new List<Vector2Int>();

        _popsicles = new List<PopsicleModel>();
        CollectPopsicleEvent = delegate { };

        FireRocketEvent = delegate { };
        LockedDestinations = new List<TileModel>();
        _rocketsToFire = new List<RocketAndDelay>();

        // Fifteen entries, in order: waffle targets, cover targets, then HIPPO, SNOW, SHOES,
        // STONE_PATH, STONE, FLAN, GENERATOR, BREAKERS and VALID.
        CustomPriority = new[]
        {
            RocketTargetType.WAFFLE_OBSTACLE,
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
            RocketTargetType.VALID
        };
        // Both dictionaries start empty and use CustomPriorityComparer for their keys, so
        // RocketTargetType lookups go through that comparer's equality and hashing instead of the
        // default enum comparer.
        CustomPriorityDict = new Dictionary<RocketTargetType, int>(new CustomPriorityComparer());
        Targets = new Dictionary<RocketTargetType, List<TileModel>>(new CustomPriorityComparer());

        RandomColorPieceGroups = new Dictionary<int, List<Vector2Int>>();


        MyGoalTrackers = new List<GoalTrackerModel>();

        SpawnersOnBoard = new List<SpawnerModel>();

        FrozenBlocks = new List<BlockModel>();

        LargeObstacles = new List<LargeObstacleModel>();

        // This creates a second MatchFinder instance, separate from the one stored in _finder
        // above.
        finder = new MatchFinder();
        
        // A new board therefore starts in the REDUCING state before any other code changes
        // _myState.
        _myState = BoardState.REDUCING;
        CascadeFinishedEvent = delegate { };
        BalanceDoneEvent = delegate { };
        ShuffleBoardEvent = delegate { };

        HintSwapEvent = delegate { };
        BoardStateEvent = delegate { };

        SwapEvent = delegate { };
        SwapFailedEvent = delegate { };
        SpawnBlockFromMatchEvent = delegate { };

        DestroyLargeBlockEvent = delegate { };
        TrophyMoveEvent = delegate { };

        // Public despite its underscore name; created empty so shuffle code can add tiles straight
        // away.
        _chosenTileList = new List<TileModel>();

        GeneratorBlocks = new List<GeneratorModel>();

        // GeneratorBlocks and TimedBlocks are both created empty, so a level with no generators or
        // timed blocks still has lists that can be looped over without a null check.
        TimedBlocks = new List<TimedBlockModel>();
    }
}
