using System;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;

[System.Serializable]
public class TileModel
{
    #region Data storage

    // Predefined layers to insert blocks into and knowing the intended outcome
    public const int SWAP_LAYER = 0;
    /// <summary>
    /// Layers 2, 7 and 10 have no constant but are still slots in the 14-entry Blocks array.
    /// </summary>
    public const int COMPANION_LAYER = 1;
    public const int TRANSPORT_LAYER = 3;
    public const int WAY_POINT_LAYER = 4;
    public const int CONVEYOR_LAYER = 5;
    public const int STATIONARY_LAYER = 6;
    public const int ICE_LAYER = 8;
    public const int WAFFLE_LAYER = 9;
    public const int CONTAINER_LAYER = 11;
    public const int POPSICLE_LAYER = 12;
    public const int OBSTACLE_BUILDER_LAYER = 13;

    /* Position in Board */
    [SerializeField]
    private Vector2Int BoardPos;        // X and Y

    // Active - if false, should not include this tile in the game!
    public bool Active = true;

    // Is this tile just a placeholder? If so, not valid place to put anything.
    public bool InvisibleBrick = false;

    // Blocks in this hex tile.  Indices by layer, as layers are static blocks that don't move.
    // Layer 0 gets its own property for ease of use / readable code
    public BlockModel[] Blocks;

    // Can this tile's blocks be changed during a shuffle?
    public bool CanShuffle = true;

    // Can this tile's blocks be spawned or booster'ed over?
    public bool CanBeReplaced = true;

    // Optimization for going fast in certain places
    public bool DarkTile = false;

    /// <summary>
    /// Gold and pitfall live outside Blocks. RemoveAllBlocks, RemoveObstacles and SetEmpty clear
    /// gold but never the pitfall.
    /// </summary>
    private GoldModel _myGold;

    private PitfallModel _myPitfall;

    // Flag that indicates if this tile is part of the story path.  Used by Companion
    // for seek pathing and visibility rules.
    public bool IsCompanionPathTile = false;

    // Flag that indicates if this tile is part of a rival path.  Used by balance test
    // bot for continuing rival path after the player circumnavigates there.
    public bool IsRivalPathTile = false;

    // Flag that indicates if the tile is on the carrier path.
    public bool IsCarrierPathTile = false;

    /// <summary>
    /// Reference to our board.. Set by BoardModel on creation
    /// </summary>
    [NonSerialized, JsonIgnore]
    public BoardModel MyBoardModel;

    /* IS BROKEN EVENT */
    public readonly LANVANIAEvent<float> BreakEvent = new LANVANIAEvent<float>();

    /* ADD ICE AT THIS TILE EVENT (CANNON) */
    public readonly LANVANIAEvent<float> AddCoverFromCannonEvent = new LANVANIAEvent<float>();

    /* ADD ICE AT THIS TILE EVENT (ZOOM CLOUD) */
    public readonly LANVANIAEvent<float> AddIceFromZoomEvent = new LANVANIAEvent<float>();

    /* SPAWN THIS TILE EVENT */
    public LANVANIAEvent<float> SpawnBlockFromWinStreakEvent = new LANVANIAEvent<float>();

    /* REPLACE BLOCK EVENT */
    public delegate void ReplaceBlockHandler(int layer, BlockModel bm, float delay = 0f);
    /// <summary>
    /// Each event starts with a shared no-op handler, so it can be invoked without a null check
    /// even after every subscriber leaves.
    /// </summary>
    private static ReplaceBlockHandler _replaceEmpty = (a, b, c) => { };
    event ReplaceBlockHandler _replaceBlockEvent = _replaceEmpty;
    #endregion


    #region Constructors

    public TileModel()
    {

    }

    /// <summary>
    /// References are copied shallowly, so both tiles share the same BlockModel instances, still
    /// pointing at the source tile. Gold, pitfall, spawner, CanShuffle, CanBeReplaced, DarkTile and
    /// the board are not copied. The source must hold at least 14 blocks.
    /// </summary>
    public TileModel(TileModel tile)
    {
        X = tile.X;
        Y = tile.Y;
        Active = tile.Active;
        InvisibleBrick = tile.InvisibleBrick;
        Blocks = new BlockModel[14];
        Array.Copy(tile.Blocks, Blocks, Blocks.Length);
        IsCompanionPathTile = tile.IsCompanionPathTile;
        IsRivalPathTile = tile.IsRivalPathTile;
        IsCarrierPathTile = tile.IsCarrierPathTile;
    }

    /// <summary>
    /// The shade alternates with X + Y: (0,0) and (1,1) are light, and (1,0) is dark.
    /// </summary>
    public TileModel(int x, int y)
    {
        X = x;
        Y = y;

        // Define stores for different things that might be assigned here
        Blocks = new BlockModel[14];

        // Do checkered board coloring
        if ((X + Y) % 2 == 0)
        {
            DarkTile = false;
        }
        else
        {
            DarkTile = true;
        }
    }
    #endregion


    #region Block Add/Remove/Query
    /**
     * Blocks may be added from various sources and will be 
     * put onto the closed layer (depending on the contents
     * of the block.
     */
    public void AddBlock(BlockModel bm, bool tempPlacement = false, bool force = false)
    {
        // Ignore null blocks and attempts to add blocks to blocked tiles
        if (bm != null)
        {
            // Gold rejects the block unless force is set. TileLayer is used as the index without a
            // range check, so it must be between 0 and 13.
            if (hasGoldBlockingTile(bm) && !force)
            {
                return;
            }

            // Stick it into its layer
            Blocks[bm.TileLayer] = bm;

            // Add position
            bm.X = X;
            bm.Y = Y;
            bm.MyTileModel = this;
            bm.MyBoardModel = MyBoardModel;

            // Temp placements or forced placements are used for things like blast cones moving pieces from one tile to another, so they don't need to worry about their previous layer conflicts
            if (!tempPlacement)
            {
                // The new block is stored first and the conflicting layer is cleared afterwards. A
                // stationary block evicts the swappable, and a swappable evicts the stationary
                // block; temp placements skip this clearing.
                if (bm.TileLayer == STATIONARY_LAYER)
                {
                    RemoveBlock();
                }
                else if (bm.TileLayer == SWAP_LAYER)        // this is in case we add a swappable block to beakable or collectable tile
                {
                    RemoveBlockFromLayer(6);
                }
            }
        }
    }

    /**
     * Set the specified layer to the specified blockmodel.
     */
    public void SetBlockOnLayer(BlockModel bm, int layer)
    {
        // Unlike AddBlock, the layer is explicit and range-checked, gold cannot be forced past,
        // and no other layer is cleared. A null block or an out-of-range layer is ignored without
        // notice.
        if ((bm != null) && (layer >= 0) && (layer < Blocks.Length))
        {
            if (hasGoldBlockingTile(bm))
            {
                return;
            }

            Blocks[layer] = bm;

            bm.X = X;
            bm.Y = Y;
            bm.LastMove = Time.frameCount;
            bm.MyTileModel = this;
            bm.MyBoardModel = MyBoardModel;
        }
    }

    /**
     * Replace the specified layer with a new block model
     */
    public void ReplaceBlock(int layer, BlockModel bm, float delay = 0f)
    {
        // The given layer is emptied, but bm lands on its own TileLayer, which can be a different
        // slot. The event fires whether or not AddBlock kept bm, and also when bm is null.
        RemoveBlockFromLayer(layer);
        AddBlock(bm, false, false);
        _replaceBlockEvent(layer, bm, delay);
    }

    /**
     * Remove a block using an index, referring to its static place on the tile (stationary, transportable, conveyor, whatever)
     */
    public void RemoveBlockFromLayer(int layer)
    {
        Blocks[layer] = null;
    }

    /**
     * Get the block from the tile, specifying the layer that we want, maybe swap, maybe stationary or whatever.
     */
    public BlockModel GetBlockFromLayer(int layer)
    {
        return Blocks[layer];
    }

    /**
     * Clear every layer on the tile, free em all
     */
    public void RemoveAllBlocks()
    {
        // Gold goes too; the pitfall, spawner and flags stay.
        for (int i = 0; i < Blocks.Length; i++)
        {
            Blocks[i] = null;
        }

        // Remove gold as well.. they should be symbiotic
        SetGold(null);
    }

    /**
     * Set the transportable block for a tile, usually called after a roll over or a swap
     */
    public void SetTransportableBlock(BlockModel bm)
    {
        if (bm == null)
        {
            RemoveTransportableBlock();
        }
        else
        {
            // A swappable always goes to layer 0, even when it is also transportable. A block with
            // neither flag is stored nowhere, yet its position and tile reference still point
            // here.
            if (bm.Swappable)
            {
                Blocks[SWAP_LAYER] = bm;
            }
            else if (bm.Transportable)
            {
                Blocks[bm.TileLayer] = bm;    // Companion actually needs to go into its layer.. because it may overwrite the swappable layer
            }

            // Add position
            bm.X = X;
            bm.Y = Y;
            bm.LastMove = Time.frameCount;
            bm.MyTileModel = this;
            bm.MyBoardModel = MyBoardModel;
        }
    }

    /**
     * Get the transportable block from the two known locations..
     */
    public BlockModel TransportableBlock()
    {
        // First see if there is a swappable block, this always gets precedence over the others
        BlockModel bm = Blocks[SWAP_LAYER];

        // Now check the stationary block layer and make sure its movable
        if (bm == null)
        {
            // Layer 0 wins. Next comes a transportable layered stationary block, and otherwise
            // whatever sits on TRANSPORT_LAYER, which may be null.
            bm = GetStationaryBlock();
            if ((bm == null) || (!bm.Transportable))
            {
                bm = Blocks[TRANSPORT_LAYER];
            }
        }


        return bm;
    }

    /**
     * Clear our transportable block (Or run to the hills after a swap, whatever)
     */
    public void RemoveTransportableBlock()
    {
        // All three slots are cleared regardless of which one held the block.
        Blocks[SWAP_LAYER] = null;      // Companion or Swappable
        Blocks[STATIONARY_LAYER] = null;        // Transportanble block
        Blocks[TRANSPORT_LAYER] = null;     // Companion
    }

    public void RemoveSpreadable()
    {
        if ((Blocks[CONTAINER_LAYER] != null) && (Blocks[CONTAINER_LAYER].Type == BlockTypes.SPREADABLE))
        {
            Blocks[CONTAINER_LAYER] = null;
        }
    }

    public bool HasSpreadable()
    {
        return ((Blocks[CONTAINER_LAYER] != null) && (Blocks[CONTAINER_LAYER].Type == BlockTypes.SPREADABLE));
    }

    public bool HasLargeObstacle()
    {
        bool answer = false;

        BlockModel storedObstacle = Blocks[STATIONARY_LAYER];
        if (storedObstacle != null)
        {
            if (BlockModel.IsAnimalType(storedObstacle.Type) || storedObstacle.Type == BlockTypes.LARGE_AMULET)
                answer = true;
        }

        return answer;
    }

    public LayeredBlockModel GetRocksBlock()
    {
        LayeredBlockModel result = null;
        if (Blocks[STATIONARY_LAYER] != null)
        {
            if (Blocks[STATIONARY_LAYER].Type == BlockTypes.ROCK || Blocks[STATIONARY_LAYER].Type == BlockTypes.METAL_ROCK)
            {
                result = Blocks[STATIONARY_LAYER] as LayeredBlockModel;
            }
        }

        return result;
    }

    /* Swappable Blocks - these can go anywhere!  dont worry too much where they are! */
    /**
        * Set our tile icon, usually when we first generate tiles and put our blocks on top, then also
        * be sure to set the level when we're reshuffling as well.
        */
    public void SetSwappableBlock(BlockModel bm)
    {
        // While gold is present this does nothing, not even clear the slot when given null; use
        // RemoveBlock for that.
        if (!HasGold())
        {
            Blocks[SWAP_LAYER] = bm;
            if (bm != null)
            {
                bm.X = X;
                bm.Y = Y;
                bm.LastMove = Time.frameCount;
                bm.MyTileModel = this;
                bm.MyBoardModel = MyBoardModel;
            }
        }
    }

    /**
      * Does this tile have a block on it?
      */
    public bool HasSwappableBlock()
    {
        // A contained swappable counts as absent here, while SwappableBlock still returns it.
        return ((Blocks[SWAP_LAYER] != null) && (!Blocks[SWAP_LAYER].IsContained));
    }

    /**
     * Return the block on this tile
     */
    public BlockModel SwappableBlock()
    {
        return Blocks[SWAP_LAYER];
    }

    /**
      * Set the block on this tile to null
      */
    public void RemoveBlock()
    {
        Blocks[SWAP_LAYER] = null;
    }

    /**
     * Set companion on this block, if provided..
     */
    public void SetCompanionBlock(BlockModel bm)
    {
        // bm must not be null. The slot is assigned before the dereference, and unlike the other
        // setters MyTileModel and MyBoardModel are not set.
        Blocks[COMPANION_LAYER] = bm;
        bm.X = X;
        bm.Y = Y;
    }

    /**
     * Remove the companion
     */
    public void RemoveCompanionBlock()
    {
        Blocks[COMPANION_LAYER] = null;
    }

    /**
     * Is there a companion on this tile?
     */
    public bool HasCompanionBlock()
    {
        return (Blocks[COMPANION_LAYER] != null);
    }

    /**
     * Get the companion block on this tile!
     */
    public BlockModel GetCompanionBlock()
    {
        return Blocks[COMPANION_LAYER];
    }

    /**
     * Remove the waypoint block
     */
    public void RemoveWayPoint()
    {
        Blocks[WAY_POINT_LAYER] = null;
    }

    /* Stationary blocks - can only go in certain, block specific slots */
    /**
      * Get the stationary block on the tile, if there is one
      */
    public LayeredBlockModel GetStationaryBlock()
    {
        // Only LayeredBlockModel instances are returned. Any other block on layer 6 reads as null,
        // so HasStationaryBlock, CanHoldSwappableBlock, IsSwappable and IsOpenForWarpIn do not see
        // it.
        LayeredBlockModel bm = Blocks[STATIONARY_LAYER] as LayeredBlockModel;
        return bm;
    }

    public bool HasStationaryBlock()
    {
        bool answer = (GetStationaryBlock() != null);
        return answer;
    }

    public CoverCannonModel GetCoverCannon()
    {
        CoverCannonModel c = Blocks[STATIONARY_LAYER] as CoverCannonModel;
        return c;
    }

    /**
      * Remove the stationary block, if any..
      */
    public void RemoveStationaryBlock()
    {
        Blocks[STATIONARY_LAYER] = null;
    }

    public IceModel GetIceBlock()
    {
        IceModel model = Blocks[ICE_LAYER] as IceModel;
        return model;
    }

    /**
     * Remove ice block, if any
     */
    public void RemoveIceBlock()
    {
        Blocks[ICE_LAYER] = null;
    }

    /**
     * Does this tile have an ice block?
     */
    public bool HasIceLayer()
    {
        return (Blocks[ICE_LAYER] != null);
    }

    public LayeredBlockModel WaffleBlock()
    {
        LayeredBlockModel bm = Blocks[WAFFLE_LAYER] as WaffleModel;
        return bm;
    }

    public bool HasWaffleLayer()
    {
        return (Blocks[WAFFLE_LAYER] != null);
    }

    public void RemoveWaffleBlock()
    {
        Blocks[WAFFLE_LAYER] = null;
    }

    public BlockModel ContainerBlock()
    {
        return Blocks[CONTAINER_LAYER];
    }

    public void RemoveContainerBlock()
    {
        Blocks[CONTAINER_LAYER] = null;
    }

    /* POPSICLE Blocks - These are special layered obstacles..  They have several layers, one for swap, one for static .. how many layers? all of them!!! */
    /**
     * Set our popsticle block on the popsicle layer
     */
    public void SetPopsicleBlock(PopsicleModel bm)
    {
        Blocks[POPSICLE_LAYER] = bm;
        bm.X = X;
        bm.Y = Y;
        bm.LastMove = Time.frameCount;
    }

    /**
     * Get whether this tile has a popsicle block or not
     */
    public bool HasPopsicleLayer()
    {
        return (Blocks[POPSICLE_LAYER] != null);
    }

    public PopsicleModel PopsicleBlock()
    {
        PopsicleModel bm = Blocks[POPSICLE_LAYER] as PopsicleModel;
        return bm;
    }

    /**
     * Clear this tile contents
     */
    public void RemovePopsicleBlock()
    {
        Blocks[POPSICLE_LAYER] = null;
    }

    /* OBSTACLE BUILDER BLOCKS */
    /**
     * Get our builder block
     */
    public BlockModel BuilderBlock()
    {
        return Blocks[OBSTACLE_BUILDER_LAYER];
    }

    /**
     * Remvoe our builder
     */
    public void RemoveBuilderBlock()
    {
        Blocks[OBSTACLE_BUILDER_LAYER] = null;
    }

    /* Blocks that can be broken before they can be swapped */
    /**
     * Get the cage block, if any, on this tile
     */
    public ContainerModel GetCage()
    {
        ContainerModel model = ContainerBlock() as ContainerModel;
        if ((model != null) && (model.Type != BlockTypes.CAGE))
        {
            model = null;
        }
        return model;
    }

    /**
     * Get if we have cage or not, return true if so..
     */
    public bool HasCage()
    {
        bool answer = (GetCage() != null);
        return answer;
    }

    /**
      * Break the cage on this tile
      */
    public void RemoveCage()
    {
        if ((Blocks[CONTAINER_LAYER] != null) && (Blocks[CONTAINER_LAYER].Type == BlockTypes.CAGE))
        {
            Blocks[CONTAINER_LAYER] = null;
        }
    }

    /**
     * Get the ice block, if any
     */
    public IceCageModel IceCage()
    {
        IceCageModel model = ContainerBlock() as IceCageModel;
        if ((model != null) && (model.Type != BlockTypes.ICE_CAGE))
        {
            model = null;
        }
        return model;
    }

    /**
     * Get  if we have an ice cage or not
     */
    public bool HasIceCage()
    {
        return (IceCage() != null);
    }

    /**
     * Remove the ice cage
     */
    public void RemoveIceCage()
    {
        if ((Blocks[CONTAINER_LAYER] != null) && (Blocks[CONTAINER_LAYER].Type == BlockTypes.ICE_CAGE))
        {
            Blocks[CONTAINER_LAYER] = null;
        }
    }

    public bool HasMysteryBox()
    {
        bool answer = (GetMysterBox() != null);
        return answer;
    }

    public MysteryBoxModel GetMysterBox()
    {
        MysteryBoxModel model = Blocks[SWAP_LAYER] as MysteryBoxModel;
        return model;
    }

    public bool HasBlockHider()
    {
        bool answer = (GetBlockHider() != null);
        return answer;
    }

    public BlockHiderModel GetBlockHider()
    {
        BlockHiderModel model = Blocks[SWAP_LAYER] as BlockHiderModel;
        return model;
    }

    public VineModel GetVine()
    {
        VineModel model = Blocks[CONTAINER_LAYER] as VineModel;
        return model;
    }

    public bool HasGenerator()
    {
        bool answer = (GetGenerator() != null);
        return answer;
    }

    public GeneratorModel GetGenerator()
    {
        GeneratorModel model = Blocks[STATIONARY_LAYER] as GeneratorModel;
        return model;
    }

    public bool HasColoredPie()
    {
        bool answer = (GetColoredPie() != null);
        return answer;
    }

    public ColoredPieModel GetColoredPie()
    {
        ColoredPieModel model = Blocks[STATIONARY_LAYER] as ColoredPieModel;
        return model;
    }

    /* Layered blocks that are breakable before swap, but not very quickly..*/
    public bool HasRockBlock()
    {
        bool answer = (GetRockBlock() != null);
        return answer;
    }

    public RockModel GetRockBlock()
    {
        RockModel model = Blocks[STATIONARY_LAYER] as RockModel;
        return model;
    }

    public bool HasMetalRock()
    {
        bool answer = (GetMetalRock() != null);
        return answer;
    }

    public MetalRockModel GetMetalRock()
    {
        MetalRockModel metalRock = Blocks[STATIONARY_LAYER] as MetalRockModel;
        return metalRock;
    }

    /* Obstacle Carrier methods - these will provide assistance determining direction to go to get an obstacle from the source */
    public bool HasObstacleCarrier()
    {
        return (Blocks[OBSTACLE_BUILDER_LAYER] != null) && (Blocks[OBSTACLE_BUILDER_LAYER].Type == BlockTypes.OBSTACLE_CARRIER);
    }

    public void RemoveObstacleCarrier()
    {
        if ((Blocks[OBSTACLE_BUILDER_LAYER] != null) && (Blocks[OBSTACLE_BUILDER_LAYER].Type == BlockTypes.OBSTACLE_CARRIER))
        {
            Blocks[OBSTACLE_BUILDER_LAYER] = null;
        }
    }

    /* Blocks that are stationary and must be matched over 3 times to break */
    public FlanModel GetFlanBlock()
    {
        FlanModel model = Blocks[SWAP_LAYER] as FlanModel;
        return model;
    }

    /**
     * Get whether this tile has flan or not
     */
    public bool HasFlanBlock()
    {
        bool answer = (GetFlanBlock() != null);
        return answer;
    }

    public bool HasMiniAmulet()
    {
        bool answer = (GetMiniAmulet() != null);
        return answer;
    }

    public MiniAmuletModel GetMiniAmulet()
    {
        MiniAmuletModel model = Blocks[STATIONARY_LAYER] as MiniAmuletModel;
        return model;
    }

    /* Blocks that are stationary and must be matched before breaking, but can also move */
    public bool HasMobileMetalRock()
    {
        MobileMetalRockModel mobileMetalRock = Blocks[SWAP_LAYER] as MobileMetalRockModel;
        bool answer = (mobileMetalRock != null);
        return answer;
    }

    public bool HasShoe()
    {
        BlockModel block = SwappableBlock();
        return ((block != null) && (block.Type == BlockTypes.SHOE));
    }

    public void RemoveGateway()
    {
        if ((Blocks[CONTAINER_LAYER] != null) && (Blocks[CONTAINER_LAYER].Type == BlockTypes.GATEWAY))
        {
            Blocks[CONTAINER_LAYER] = null;
        }
    }


    /* Conveyor Belt methods */
    public bool HasConveyor()
    {
        bool answer = false;

        ConveyorModel belt = Blocks[CONVEYOR_LAYER] as ConveyorModel;
        if (belt != null)
        {
            answer = true;
        }

        return answer;
    }

    public LayeredBlockModel GetStationaryColorBlocksBlock()
    {
        LayeredBlockModel result = null;
        if (Blocks[STATIONARY_LAYER] != null)
        {
            if (Blocks[STATIONARY_LAYER].Type == BlockTypes.STATIONARY_COLOR_BLOCK)
            {
                result = Blocks[STATIONARY_LAYER] as LayeredBlockModel;
            }
        }

        return result;
    }

    /* General query methodology *************************************************/

    public bool IsWayPoint()
    {
        return Blocks[WAY_POINT_LAYER] != null;
    }

    public bool IsSingleUseWayPoint()
    {
        var wayPoint = Blocks[WAY_POINT_LAYER] as WayPointModel;

        return wayPoint != null && wayPoint.SingleUse;
    }

    public bool IsPermanentWayPoint()
    {
        var wayPoint = Blocks[WAY_POINT_LAYER] as WayPointModel;

        return wayPoint != null && !wayPoint.SingleUse;
    }

    public TileModel GetWaypointDestination()
    {
        TileModel result = null;

        // This returns null when there is no waypoint, no board, or no tile in that direction. UP
        // means Y + 1 and DOWN means Y - 1.
        if (IsWayPoint() && MyBoardModel != null)
        {
            var wayPoint = Blocks[WAY_POINT_LAYER] as WayPointModel;

            switch (wayPoint.MyDirection)
            {
                case BoardModel.Direction.UP:
                    result = MyBoardModel.GetTile(X, Y + 1);
                    break;
                case BoardModel.Direction.LEFT:
                    result = MyBoardModel.GetTile(X - 1, Y);
                    break;
                case BoardModel.Direction.DOWN:
                    result = MyBoardModel.GetTile(X, Y - 1);
                    break;
                case BoardModel.Direction.RIGHT:
                    result = MyBoardModel.GetTile(X + 1, Y);
                    break;
                default:
                    Log.Error(this, "Unrecognized direction enum!");
                    break;
            }
        }

        return result;
    }

    public BoardModel.Direction GetWayPointDirection()
    {
        // RIGHT is returned when there is no waypoint or no board.
        var result = BoardModel.Direction.RIGHT;

        if (IsWayPoint() && MyBoardModel != null)
        {
            var wayPoint = Blocks[WAY_POINT_LAYER] as WayPointModel;

            if (wayPoint != null)
            {
                result = wayPoint.MyDirection;
            }
        }

        return result;
    }


    public int X
    {
        get
        {
            return BoardPos.x;
        }
        set
        {
            BoardPos.x = value;
        }
    }

    public int Y
    {
        get
        {
            return BoardPos.y;
        }
        set
        {
            BoardPos.y = value;
        }
    }

    public GoldModel MyGold
    {
        get
        {
            return _myGold;
        }
        set
        {
            _myGold = value;
        }
    }

    public PitfallModel MyPitFall
    {
        get
        {
            return _myPitfall;
        }
        set
        {
            _myPitfall = value;
        }
    }

    public bool IsInteractionDisabled { get; set; }

    /**
     * See if it has the same blocks..
     */
    public bool HasSameBlocks(TileModel tile)
    {
        bool answer = false;
        if ((tile != null) && (tile.Blocks != null))
        {
            answer = true;
            for (int i = 0; i < Blocks.Length; i++)
            {
                // The first clause catches a block that differs from its counterpart; the XOR
                // catches exactly one side being null. Two nulls count as equal. tile.Blocks must
                // be at least as long as Blocks.
                if ((Blocks[i] != null && !Blocks[i].Equals(tile.Blocks[i])) || (Blocks[i] == null ^ tile.Blocks[i] == null))
                {
                    answer = false;
                    break;
                }
            }
        }

        return answer;
    }

    /**
     * Lock or unlock the swappable block depending on the container on this tile
     */
    public void Lock(bool flag, ContainerModel.LockType lockType)
    {
        // An unlock request is overridden whenever any container sits on the tile, so the
        // swappable stays locked until the container is gone.
        if (!flag)
        {
            flag = (Blocks[CONTAINER_LAYER] != null);
        }

        BlockModel block = SwappableBlock();
        if (block != null)
        {
            if (flag)
            {
                // EXPOSED leaves the block breakable and matchable. HIDDEN makes it neither. Any
                // other lock type keeps it matchable but not breakable.
                block.Breakable = (lockType == ContainerModel.LockType.EXPOSED);
                block.Matchable = (lockType != ContainerModel.LockType.HIDDEN);
            }
            else
            {
                block.Breakable = true;
                block.Matchable = true;
            }
        }
    }
    #endregion


    #region Tile status
    /**
     * Static method to detect whether or not a tile is a place that we can hold a swappable block
     */
    public static bool CanHoldSwappableBlock(TileModel tm)
    {
        bool answer = false;
        // A null tile can never hold a block. This static form also refuses tiles carrying gold.
        if ((tm != null) && (tm.Active) && (!tm.InvisibleBrick) && (!tm.HasCompanionBlock()) && (!tm.HasStationaryBlock()) && (tm.MyGold == null))
        {
            answer = true;
        }

        return answer;
    }

    /**
     * Non static version..
     */
    public bool CanHoldSwappableBlock()
    {
        return (Active) && (!InvisibleBrick) && (!HasCompanionBlock()) && (!HasStationaryBlock());
    }

    /**
     * Static method to see if we have a stationary block, inactive block or invisible block or an open block .. 
     */
    public static bool IsBlocked(TileModel tm)
    {
        bool answer = false;
        // A null tile counts as blocked. Any container also blocks, and a closed tile reaches
        // IsOpenForFallIn, which needs MyBoardModel.
        if ((tm == null) || ((!tm.Active) && (tm.InvisibleBrick) || (tm.HasStationaryBlock()) || (tm.HasLargeObstacle()) || (tm.InvisibleBrick) || (!tm.IsOpenForFallIn())) || tm.ContainerBlock() != null)
        {
            answer = true;
        }

        return answer;
    }

    public bool IsBlocked()
    {
        return (!Active) && (InvisibleBrick) || (HasStationaryBlock()) || (HasLargeObstacle()) || (InvisibleBrick) || (!IsOpenForFallIn()) || ContainerBlock() != null;
    }

    /**
     * Return whether or not this tile is a valid fall through tile...
     * have to evaluate state based on tiles above..
     */
    public bool IsOpenForFallIn()
    {
        // Only layered stationary blocks count, because HasStationaryBlock goes through
        // GetStationaryBlock. A contained swappable does not close the tile.
        bool answer = (Active) && (!InvisibleBrick) && (!HasCompanionBlock())
            && (!HasLargeObstacle())
            && (!HasStationaryBlock()) && (!HasSwappableBlock());

        // if initially we show it as a invalid fallthru, we want to check up the stream
        // for possibilities that can change
        // buildings with no pathway, outbricks with no boundary are false..
        if (!answer)
        {
            // If the tile is closed, the same column is scanned from Y - 1 down to row 0. Any
            // active tile there without an uncontained swappable reopens it; for (3,5) that means
            // checking (3,4) through (3,0). This path needs MyBoardModel to be set.
            for (int i = Y - 1; i >= 0; i--)
            {
                TileModel tileAbove = MyBoardModel.GetTile(X, i);
                if (tileAbove != null)
                {
                    if ((tileAbove.Active) && (!tileAbove.HasSwappableBlock()))
                    {
                        answer = true;
                        break;
                    }
                }
            }
        }

        return answer;
    }

    /**
     * Return whether or not this tile is a valid fall through tile
     */
    public bool IsFallThroughBlock()
    {
        // && binds tighter than ||, so a companion block alone is enough to make this true.
        return (!Active) && (!InvisibleBrick) || (HasCompanionBlock());
    }

    /**
     * Special case to detect an empty block...
     */
    public bool IsEmptyBlock()
    {
        return (!Active) && (!InvisibleBrick);
    }

    /**
     * Return whether or not this tile is a valid place to put a swappable..
     */
    public bool IsSwappable()
    {
        bool answer = false;
        // Disabled interaction overrides everything else. Otherwise the tile needs an uncontained
        // swappable, or no swap, layered stationary, container, builder or companion block at all;
        // a contained swappable gives false.
        if (!IsInteractionDisabled)
        {
            if (Active && !InvisibleBrick)
            {
                if (HasSwappableBlock())
                {
                    answer = true;
                }
                else if ((SwappableBlock() == null) && (GetStationaryBlock() == null) && (ContainerBlock() == null) && (BuilderBlock() == null)
                && (GetCompanionBlock() == null))
                {
                    answer = true;
                }
            }
        }
        return answer;
    }

    public bool IsOccupied
    {
        get
        {
            bool answer = false;
            // Only Blocks is checked, so gold, a pitfall or a spawner alone leave the tile
            // unoccupied.
            for (int i = 0; i < Blocks.Length; i++)
            {
                if (Blocks[i] != null)
                {
                    answer = true;
                    break;
                }
            }
            return answer;
        }
    }

    /* Methods dealing with Gold blocks */
    public void SetGold(GoldModel gold)
    {
        MyGold = gold;
    }

    public bool HasGold()
    {
        return MyGold != null;
    }

    #endregion


    #region Query

    /**
     * See if we can have a random shade or not..
     */
    public bool CanHaveRandomShade()
    {
        // This is true for a matchable swappable with no colour, or a mini amulet with no colour.
        return ((SwappableBlock() != null) && SwappableBlock().Matchable && (SwappableBlock().Color == BlockColors.NONE)) ||
        ((HasMiniAmulet()) && (GetMiniAmulet().Color == BlockColors.NONE));
    }

    /**
     * Check to see if a block might be trying to get placed on a gold block - disallow
     */
    bool hasGoldBlockingTile(BlockModel bm)
    {
        // Gold blocks every placement except spreadable, obstacle builder and conveyor belt types.
        // bm must not be null.
        bool result = (HasGold() && bm.Type != BlockTypes.SPREADABLE &&
                bm.Type != BlockTypes.OBSTACLE_BUILDER && bm.Type != BlockTypes.CONVEYOR_BELT);

        return result;
    }

    /**
     * Vines can only grow on a waffle with nothing else blocking it
     */
    public bool CanHaveVine()
    {
        bool result = (WaffleBlock() != null && ContainerBlock() == null && GetStationaryBlock() == null &&
                GetBlockHider() == null && GetFlanBlock() == null);

        return result;
    }

    /**
     * Return whether or not this tile is penetrable..
     */
    public bool IsPenetrable()
    {
        // A null Blocks array or an empty tile counts as penetrable.
        bool answer = true;

        if (Blocks != null)
        {
            for (int i = 0; i < Blocks.Length; i++)
            {
                if ((Blocks[i] != null) && (!Blocks[i].IsPenetrable))
                {
                    answer = false;
                    break;
                }
            }
        }

        return answer;
    }

    /**
    * Returns If this tile has a block that a race character might be able to clear
    */
    public bool HasBlockBreaksFromRaceChar()
    {
        return HasMetalRock() || HasRockBlock();
    }

    /**
     * Method to determine if this tile has both a waffle and an obstacle (used for Snu Snu Warpper spawning)
     */
    public bool HasWaffleWithObstacle()
    {
        return HasWaffleLayer() && (HasRockBlock() || HasFlanBlock() || HasMobileMetalRock() || HasMetalRock() || HasCage());
    }

    /**
     * Method to determine if this tile has both a cover and an obstacle (used for Mouka Kawahiri spawning)
     */
    public bool HasCoverWithObstacle()
    {
        return HasIceLayer() && (HasRockBlock() || HasFlanBlock() || HasMobileMetalRock() || HasMetalRock() || HasCage());
    }

    #endregion


    #region Actions

    /* Gateway related methods */
    public delegate void GatewayWarpIn(BlockModel block);      // The event that gets fired when a gateway / warper pops a piece
    static GatewayWarpIn _gatewayWarpEmpty = bm => { };
    event GatewayWarpIn _gatewayWarpIn = _gatewayWarpEmpty;

    public void WarpInBlockFromGateway(BlockModel bm)
    {
        // The warp event fires after AddBlock, whether or not gold let the block stay.
        if (bm != null)
        {
            AddBlock(bm, false, false);
            _gatewayWarpIn(bm);
        }
    }

    #endregion


    #region Utility methods

    /// <summary>
    /// These short keys are the property names in compressed JSON. Renaming one stops existing
    /// saved data from loading that property.
    /// </summary>
    private static string ACTIVE = "a";
    private static string INVISIBLE_BRICK = "i";
    private static string BLOCKS = "b";
    private static string SPAWNER_TOP = "s_t";
    private static string GOLD = "g";
    private static string PITFALL = "pf";
    private static string CONVEYOR_PIECE = "conv";

    string _myString = null;
    int _myStringXY;

    public override string ToString()
    {
        // The cached string is rebuilt when the position changes, so repeated calls do not
        // allocate. The key packs X above Y; for (2,3) it is (2 << 8) + 3 = 515.
        if (_myString == null || ((X << 8) + Y) != _myStringXY)
        {
            _myString = Util.BuildString(new string[] { "[Tile: X={", X.ToString(), "}, Y={", Y.ToString(), "}]" });
            _myStringXY = (X << 8) + Y;
        }
        return _myString;
    }

    /**
     * Pass this tile..
     */
    public void PrintTile()
    {
        string message = "Tile : (" + X + ", " + Y + ")";
        BlockModel bm = Blocks[SWAP_LAYER];
        if (bm != null)
        {
            message += " : " + bm.ToString();
        }
        Log.Debug(this, message);
    }


    public string SimpleTileString()
    {
        string result = string.Empty;
        // The swap layer takes precedence over the stationary one, and an empty cell prints three
        // spaces.
        if (Blocks[SWAP_LAYER] != null)
        {
            result += Blocks[SWAP_LAYER].ToStringSymbol();
        }
        else if (Blocks[STATIONARY_LAYER] != null)
        {
            result += Blocks[STATIONARY_LAYER].ToStringSymbol();
        }
        else
        {
            result += "   ";
        }

        return result;
    }


    /**
     * Method to 'break' a block on a tile.  9/24/14 We generally have two codepaths:
      * 1) Swappable existsBreak on a match - break into container layer, break the swappable layer.  Match will be determined
      * based on the swappables color..
      * 2) Match N would fall here if there was no swappable (think rock).
     */
    public void Break(float delay = 0.0f, bool fromMatch = true, bool ignoreEffect = false, MatchCombo combo = null, List<BlockColors> colors = null, BlockModel breaker = null)
    {
        // First, check containers..
        var model = Blocks[CONTAINER_LAYER] as ContainerModel;
        // Only one of three paths runs per call. An obstacle builder takes the whole hit;
        // otherwise a container that is not EXPOSED takes it; only when neither applies do the
        // swappable, stationary, waffle and ice layers get hit.
        var builderBlock = Blocks[OBSTACLE_BUILDER_LAYER];
        if (builderBlock != null)
        {
            // Let the corn take it from here...
            builderBlock.Break(delay, ignoreEffect);
        }
        else if (model != null && model.MyLockType != ContainerModel.LockType.EXPOSED)
        {
            model.Break(delay, ignoreEffect);
            if (model.Broken)
            {
                // The container leaves the tile only once its own Break reports it Broken. A
                // container with layers left stays in place and keeps shielding the swappable.
                Blocks[CONTAINER_LAYER] = null;
            }
        }
        else
        {
            BlockModel swappableBlock = SwappableBlock();
            // This is taken before anything breaks, so it reflects the tile as it was when the hit
            // arrived. Waffle and ice below break only when no layered stationary block, flan or
            // block hider was present.
            bool isImpenetrablePath = !HasStationaryBlock() && !HasFlanBlock() && GetBlockHider() == null;

            if (swappableBlock != null && !swappableBlock.IsContained && swappableBlock.Type == BlockTypes.ROCKET)
            {
                // Handle rockets specially - when broken, they need to turn into directed particles.  Otherwise we will never match them
                var rocket = swappableBlock as RocketBreakerModel;
                // A rocket that has already been triggered is neither queued again nor removed by
                // this call.
                if(!rocket.Triggered)
                {
                    // Fires both the vertical and horizontal bombs. Doesn't send the bomb if rocket has already been triggered
                    // First, tell the board we're busting a rocket in this tile..  Direction comes from the type of block we infuse it with!!!!
                    MyBoardModel.AddRocketsToFire(new BoardModel.RocketAndDelay(rocket, delay, ignoreEffect));
                }                
            }
            else if (swappableBlock != null && !swappableBlock.IsRainbow || BlockModel.IsBreakableRainbow(swappableBlock, breaker, ignoreEffect))
            {
                // This branch is reached for any non-rainbow swappable, or whenever
                // IsBreakableRainbow agrees; && binds tighter than || in that condition. A
                // swappable with Breakable false absorbs the hit untouched.
                if (swappableBlock.Breakable)
                {
                    // Non-layered blocks leave the tile before their Break runs. Layered blocks
                    // stay, so that their own Break decides when they are gone.
                    if (!swappableBlock.IsLayered)
                    {
                        RemoveBlock();
                    }

                    // Layered blocks need different handling...
                    if (swappableBlock.IsLayered && breaker != null && BlockModel.IsAnimalType(breaker.Type))
                    {
                        // When the breaker is an animal type, Breaks is forced to 1 and a block
                        // hider drops its hidden block before Break runs.
                        var rock = swappableBlock as LayeredBlockModel;
                        if (rock != null)
                        {
                            rock.Breaks = 1;
                        }

                        var blockHider = swappableBlock as BlockHiderModel;
                        if (blockHider != null)
                        {
                            blockHider.HiddenBlock = null;
                        }
                    }


                    // The combo and breaker must be set before Break, so the block can read them
                    // while breaking.
                    swappableBlock.DestroyCombo = combo;
                    // Pass it to the model we were supposed to match on..
                    swappableBlock.BreakerSource = breaker;
                    swappableBlock.Break(delay, ignoreEffect);

                    // Break any rainbows..
                    if (swappableBlock.IsRainbow && !ignoreEffect)
                    {
                        // A broken rainbow sends a colourless MATCH block to BreakRainbow. This
                        // step is skipped when ignoreEffect is set.
                        var match = new BlockModel();
                        match.Type = BlockTypes.MATCH;
                        match.Color = BlockColors.NONE;
                        MyBoardModel.BreakRainbow(swappableBlock.MyTileModel, match, null, 0f);
                    }
                }
            }
            else if (GetStationaryBlock() != null)
            {
                var largeObstacle = GetStationaryBlock();
                //If the block is an amulet, we give it the animal as a parameter to know which animal made the amulet break
                if (largeObstacle is LargeAmuletModel)
                {
                    var amulet = largeObstacle as LargeAmuletModel;
                    // A large amulet is told which block broke it, so the source can be passed on.
                    amulet.BreakLargeAmuletFromSource(delay, breaker);
                }
                else
                {
                    GetStationaryBlock().Break(delay, ignoreEffect);
                }
            }
            else if (HasLargeObstacle())
            {
                BreakObstacleOnLayer(STATIONARY_LAYER, delay);
            }
            

            // If either of these obstacles are sitting here and we are not blocked (for example, a building with flan on it) we want these to break as well..
            LayeredBlockModel waffle = WaffleBlock();
            if (waffle != null)
            {
                if (isImpenetrablePath)
                {
                    waffle.Break(delay, ignoreEffect);
                }
            }

            BlockModel ice = GetIceBlock();
            if (ice != null)
            {
                if (isImpenetrablePath)
                {
                    ice.Break(delay, ignoreEffect);
                }
            }
        }
    }

    /**
     * Call break on a specific layer - for flan..
     */
    public void BreakObstacleOnLayer(int layer, float delay = 0.0f)
    {
        if (layer >= 0 && layer < Blocks.Length)
        {
            var bm = Blocks[layer] as LayeredBlockModel;
            if (bm != null)
            {
                // A block that is already broken or has had its layer removed is not hit again. If
                // it is Broken, it is still cleared from the tile below.
                if (!bm.Broken && !bm.LayerRemoved)
                {
                    bm.Break(delay, false);
                }

                if (bm.Broken)
                {
                    Blocks[layer] = null;
                }
            }
        }
    }

    /**
     * Clean up tile.. everything except the bottom
     */
    public void RemoveObstacles()
    {
        // Swap, companion, container, builder, conveyor and waypoint layers stay, and Active is
        // not changed.
        RemoveWaffleBlock();
        RemoveIceBlock();
        RemoveStationaryBlock();
        RemovePopsicleBlock();

        // Clear out other crud?
        InvisibleBrick = false;

        SetGold(null);
    }

    /**
     * Set our tile as inactive (empty)
     */
    public void SetEmpty()
    {
        // Remove a block used during shuffling, etc..
        RemoveBlock();

        // Clear out layers
        RemoveWaffleBlock();
        RemoveIceBlock();
        RemoveStationaryBlock();

        RemovePopsicleBlock();

        RemoveSpawners();

        Active = false;
        InvisibleBrick = false;

        SetGold(null);
    }

    /**
     * Returns whether or not pieces should warp into the tile
     */
    public bool IsOpenForWarpIn()
    {
        return GetStationaryBlock() == null && SwappableBlock() == null;
    }

    /**
     * Set the tile as active (board).. reset everything..?
     */
    public void SetActive()
    {
        // SetEmpty forces Active to false, so Active must be set after it.
        SetEmpty();
        Active = true;
    }

    /**
     * Set a tile to belong to some section outside of the board, i.e. hiding it from the view
     */
    public void AddInvisibleBrick()
    {
        InvisibleBrick = true;
    }

    /**
     * Remove our invisible state
     */
    public void RemoveInvisibleBrick()
    {
        InvisibleBrick = false;
    }

    /**
     * Determine if the 'Swappable' block is affected by any rockets..  Note, rockets don't do anything but get targeted, the finishing touch comes
     * when the match resolves, in match count.
     */
    public bool IsTargetableByRocket()
    {
        // Active gates the whole expression. A large amulet is excluded from the large-obstacle
        // case, and a generator always qualifies.
        return (
            ((SwappableBlock() != null) && (SwappableBlock().Breakable) && (!SwappableBlock().Broken)) ||
            ((HasRockBlock() && !GetRocksBlock().Broken)) ||
            ((GetIceBlock() != null) && (!GetIceBlock().Broken)) ||
            ((WaffleBlock() != null) && (!WaffleBlock().Broken)) || // Keeping this one as some tests depend on it
            ((HasLargeObstacle() && (GetStationaryBlock().Type != BlockTypes.LARGE_AMULET))) ||
            ((ContainerBlock() != null) && (!ContainerBlock().Broken)) ||
            ((HasMetalRock() && !GetMetalRock().Broken)) ||
            (HasGenerator()))      // If there's a generator on the tile
            && (Active)
            ;
    }



    /**
     * Searches board for tile adjacent from given source 
     **/
    public TileModel[] GetAdjacentTiles()
    {
        TileModel[] adjacentTiles = null;

        // With no board this returns null rather than an empty array. The order is right, up,
        // left, down, with inactive or missing neighbours dropped.
        if (MyBoardModel != null)
        {
            List<TileModel> foundAdjacentTiles = new List<TileModel>();
            foundAdjacentTiles.Add(MyBoardModel.GetActiveTile(X + 1, Y));   // right
            foundAdjacentTiles.Add(MyBoardModel.GetActiveTile(X, Y + 1));   // up
            foundAdjacentTiles.Add(MyBoardModel.GetActiveTile(X - 1, Y));   // left
            foundAdjacentTiles.Add(MyBoardModel.GetActiveTile(X, Y - 1));   // down

            // Remove nulls from list..
            for (int i = 3; i >= 0; i--)
            {
                // Walking backwards lets RemoveAt shift only entries already visited.
                if (foundAdjacentTiles[i] == null)
                {
                    foundAdjacentTiles.RemoveAt(i);
                }
            }

            // Create array of adjacent tile models 
            adjacentTiles = new TileModel[foundAdjacentTiles.Count];
            for (int i = 0; i < foundAdjacentTiles.Count; i++)
            {
                adjacentTiles[i] = foundAdjacentTiles[i];
            }
        }

        return adjacentTiles;
    }

    public TileModel[] GetSurroundingTiles()
    {
        TileModel[] adjacentTiles = null;

        if (MyBoardModel != null)
        {
            List<TileModel> foundAdjacentTiles = new List<TileModel>();

            // The x offset is the outer loop, so results run column by column from (-1,-1) to
            // (1,1). A corner tile yields at most 3.
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    if (x != 0 || y != 0)
                    {
                        TileModel tileAtRelativePos = MyBoardModel.GetActiveTile(X + x, Y + y);
                        if (tileAtRelativePos != null)
                        {
                            foundAdjacentTiles.Add(tileAtRelativePos);
                        }
                    }
                }
            }
            
            // Create array of adjacent tile models 
            adjacentTiles = foundAdjacentTiles.ToArray();
        }

        return adjacentTiles;
    }

    /**
     * Add cover (if applicable) to this tile..
     */
    public void AddCoverFromCannon(int distance)
    {
        bool added = false;
        IceModel ice = GetIceBlock();
        // With no ice, a new "ice_1" block is added. Existing ice gains one break up to 3, so
        // Breaks 2 becomes 3, while 3 stays and fires no event.
        if (ice == null)
        {
            added = true;
            AddBlock(GameResourceManager.instance.GetBlockModel("ice_1"));
        }
        else if (ice.Breaks < 3)
        {
            added = true;
            ice.Breaks++;
        }

        if (added)
        {
            // The delay grows 0.1 per unit of distance, so distance 4 gives 0.4.
            AddCoverFromCannonEvent.Invoke(distance * 0.1f);
        }
    }

    /**
     * Add cover (if applicable) to this tile..
     */
    public void AddIceFromZoomCloud(int distance)
    {
        bool added = false;
        // A fresh "cocoon_1" block is added when the container layer holds no
        // SpreadingObstacleModel. An existing one gets another layer instead, and only then is the
        // weight balance progress updated and broadcast.
        var currentCover = ContainerBlock() as SpreadingObstacleModel;
        if (currentCover == null)
        {
            added = true;
            AddBlock(GameResourceManager.instance.GetBlockModel("cocoon_1"));
        }
        else
        {
            bool added2 = currentCover.AddLayer(distance * 0.1f);
            if ((added2) && (MyBoardModel != null) && (MyBoardModel.ActiveWeightBalance != null))
            {
                // Update the weight balance
                float progress = MyBoardModel.ActiveWeightBalance.UpdateProgress(currentCover, false);
                MyBoardModel.broadcastProgress(progress);
            }
        }

        // The event fires only for a freshly added cover, not for an extra layer on an existing
        // one.
        if (added)
        {
            AddIceFromZoomEvent.Invoke(distance * 0.1f);
        }
    }

    /**
     * Return a tile based on cardinal direction
     */
    public TileModel GetAdjacentTileByDirection(BoardModel.Direction adjacentTileDirection)
    {
        TileModel adjacentTile = null;

        // MyBoardModel must be set. GetTile is used here, so inactive neighbours can be returned,
        // unlike GetAdjacentTiles.
        switch (adjacentTileDirection)
        {
            case BoardModel.Direction.UP:
                adjacentTile = MyBoardModel.GetTile(X, Y + 1);
                break;
            case BoardModel.Direction.DOWN:
                adjacentTile = MyBoardModel.GetTile(X, Y - 1);
                break;
            case BoardModel.Direction.LEFT:
                adjacentTile = MyBoardModel.GetTile(X - 1, Y);
                break;
            case BoardModel.Direction.RIGHT:
                adjacentTile = MyBoardModel.GetTile(X + 1, Y);
                break;
            default:
                Log.Error(this, "Unrecognized direction enum!");
                break;
        }

        return adjacentTile;
    }

    /**
     * Get an adjacent tile by Vector2 offset in Unity Board coordinates
     **/
    public TileModel GetAdjacentTileByOffset(Vector2Int locationOffset)
    {
        // Check Unity Board Coordinate for Der Drache
        TileModel tileAtLocation = MyBoardModel.GetTile(this.X + locationOffset.x, this.Y + locationOffset.y);

        return tileAtLocation;
    }

    /**
     * Simply checks if a model equals another tile or not by position
     **/
    public bool Equals(TileModel tile)
    {
        // This overload does not override object.Equals and the class does not implement
        // IEquatable. Collections using default equality therefore still compare tiles by
        // reference. tile must not be null.
        return tile.X == this.X && tile.Y == this.Y;
    }

    /**
    *   A simpler way to clone the board tile
    */
    public TileModel SimplifiedClone()
    {
        // Only position and per-block clones carry over. Flags take their defaults, DarkTile is
        // recomputed, and no board is attached.
        TileModel newTileModel = new TileModel(X, Y);
        newTileModel.Blocks = new BlockModel[Blocks.Length];

        for (int i = 0; i < Blocks.Length; i++)
        {
            if (Blocks[i] != null)
            {
                newTileModel.Blocks[i] = Blocks[i].SimplifiedClone();
            }
        }

        return newTileModel;
    }

    public static bool CanShuffleTile(TileModel tm)
    {
        return ((tm != null) && tm.Active && tm.CanShuffle);
    }

    public static bool CanReplaceTile(TileModel tm)
    {
        return ((tm != null) && tm.Active && tm.CanBeReplaced);
    }

    public static bool IsValidBuildTile(TileModel tile)
    {
        bool isValid = tile != null &&
                       tile.Active &&
                       !tile.InvisibleBrick &&
                       tile.GetCage() == null &&
                       tile.GetStationaryBlock() == null &&
                       (tile.SwappableBlock() == null ||
                        (tile.SwappableBlock() != null &&
                         tile.SwappableBlock().Type != BlockTypes.FLAN &&
                         tile.SwappableBlock().Type != BlockTypes.BLOCK_HIDER));

        return isValid;
    }

    public string ToJson(bool compressed = false, JsonWriter wr = null)
    {
        string result = string.Empty;

        if (compressed)
        {
            var sb = new StringBuilder();

            JsonWriter writer;

            // When a caller passes its own writer, the output goes into that writer and the string
            // returned here stays empty. Only a locally created writer fills sb.
            if (wr == null)
            {
                writer = new JsonWriter(sb);
            }
            else
            {
                writer = wr;
            }

            writer.WriteObjectStart();

            // Active tiles never write the "a" key. FromJsonData then keeps the constructor
            // default of true. For example, an active empty tile saves as {"b":[]}, and an
            // inactive invisible one saves as {"a":false,"i":true}.
            if (Active)
            {
                // Add a. b will be an array, then layer by layer add all of the elements on it
                writer.WritePropertyName(BLOCKS);
                writer.WriteArrayStart();

                // The bound is fixed at 14, so Blocks must hold at least 14 entries here.
                for (int i = 0; i < 14; i++)
                {
                    // Large blocks and the conveyor layer are left out of the "b" array. The
                    // conveyor is written separately under "conv" further down, so it is not saved
                    // twice.
                    if (Blocks[i] != null && !Blocks[i].IsLarge && i != CONVEYOR_LAYER)
                    {
                        Blocks[i].ToJson(compressed, writer);
                    }
                }

                writer.WriteArrayEnd();

                if (MyGold != null)
                {
                    writer.WritePropertyName(GOLD);
                    MyGold.ToJson(compressed, writer);
                }

                if (MyPitFall != null)
                {
                    writer.WritePropertyName(PITFALL);
                    // Only the presence of a pitfall is saved. Loading creates a fresh
                    // PitfallModel, so no pitfall state survives a round trip.
                    writer.Write(true);
                }

                if (SpawnerTop != null)
                {
                    writer.WritePropertyName(SPAWNER_TOP);
                    // The top spawner is saved by Name only. Loading rebuilds it through
                    // SpawnerModel.FromJsonData and forces its location to TOP.
                    writer.Write(SpawnerTop.Name);
                }

                if (!CanShuffle)
                {
                    writer.WritePropertyName("noshuff");
                    // Readers test only whether the key exists, so the written value does not
                    // matter.
                    writer.Write(1L);
                }

                if (!CanBeReplaced)
                {
                    writer.WritePropertyName("no_replace");
                    writer.Write(1L);
                }

                if(HasConveyor())
                {
                    writer.WritePropertyName(CONVEYOR_PIECE);
                    ConveyorModel conv = Blocks[CONVEYOR_LAYER] as ConveyorModel;
                    conv.ToJson(compressed, writer);
                }
            }
            else
            {
                writer.WritePropertyName(ACTIVE);
                writer.Write(Active);

                if (InvisibleBrick)
                {
                    writer.WritePropertyName(INVISIBLE_BRICK);
                    writer.Write(InvisibleBrick);
                }
            }

            writer.WriteObjectEnd();

            result = sb.ToString();
        }
        else
        {
            // Unity's JsonUtility writes public fields and [SerializeField] private ones, such as
            // BoardPos. The private gold, pitfall and spawner fields lack that attribute, so this
            // format leaves them out.
            result = UnityEngine.JsonUtility.ToJson(this);
        }

        return result;
    }

    public static TileModel FromJsonData(JsonData jsonData, BoardModel board, int x, int y)
    {
        // Gold is restored only after the blocks are added. That way hasGoldBlockingTile cannot
        // reject blocks that were saved alongside the gold.
        var result = new TileModel(x, y);

        // The board must be assigned before any block is added, because AddBlock copies
        // MyBoardModel onto every block it places.
        result.MyBoardModel = board;

        if (jsonData.Keys.Contains(ACTIVE))
        {
            result.Active = (bool)jsonData[ACTIVE];
        }


        if (result.Active)
        {
            // Otherwise it is state dependent..
            if (jsonData.Keys.Contains(BLOCKS))
            {
                for (int i = 0; i < jsonData[BLOCKS].Count; i++)
                {
                    // Loaded blocks go through AddBlock, so its rules apply during load. Each
                    // block lands on its own TileLayer, and a stationary or swap block clears the
                    // other of those two layers.
                    BlockModel bm = BlockModel.FromJsonData(jsonData[BLOCKS][i]);
                    result.AddBlock(bm);
                }
            }

            if (jsonData.Keys.Contains(GOLD))
            {
                result.SetGold(GoldModel.FromJsonData(jsonData[GOLD]));
            }

            if (jsonData.Keys.Contains(PITFALL))
            {
                result.MyPitFall = new PitfallModel();
            }

            // These flags come from whether the key is present, matching how ToJson writes them.
            result.CanShuffle = !jsonData.Keys.Contains("noshuff");
            result.CanBeReplaced = !jsonData.Keys.Contains("no_replace");

            if (jsonData.Keys.Contains(SPAWNER_TOP))
            {
                var sm = SpawnerModel.FromJsonData(jsonData[SPAWNER_TOP], true);
                sm.MyLocation = SpawnerModel.SpawnerLocation.TOP;
                result.SetSpawnerTop(sm);
            }

            if(jsonData.Keys.Contains(CONVEYOR_PIECE))
            {
                var conv = ConveyorModel.ConveyorModelFromJson(jsonData[CONVEYOR_PIECE]);
                result.SetBlockOnLayer(conv, CONVEYOR_LAYER);
            }
        }
        else if (jsonData.Keys.Contains(INVISIBLE_BRICK))
        {
            // The invisible flag is read only for inactive tiles, matching how it is written.
            result.InvisibleBrick = (bool)jsonData[INVISIBLE_BRICK];
        }

        return result;
    }

    public static TileModel FromJson(string json)
    {
        // JsonUtility fills the plain fields first. Blocks is then rebuilt from the LitJson view,
        // because each layer needs its own model type. Only layers 0, 1, 6, 8 and 9 are restored;
        // every other layer stays null. MyBoardModel is not set here.
        var result = JsonUtility.FromJson<TileModel>(json);

        var jsonData = JsonMapper.ToObject(json);

        var jsonBlocks = new BlockModel[14];
        for (int i = 0; i < jsonData["Blocks"].Count; i++)
        {
            if (jsonData["Blocks"][i] != null)
            {
                if (i == SWAP_LAYER)
                {
                    jsonBlocks[SWAP_LAYER] = BlockModel.FromJson(jsonData["Blocks"][i].ToJson());
                }
                else if (i == COMPANION_LAYER)
                {
                    jsonBlocks[COMPANION_LAYER] = BlockModel.FromJson(jsonData["Blocks"][i].ToJson());
                }
                else if (i == WAFFLE_LAYER)
                {
                    jsonBlocks[9] = LayeredBlockModel.LayeredModelFromJson(jsonData["Blocks"][i].ToJson());
                }
                else if (i == STATIONARY_LAYER)
                {
                    jsonBlocks[6] = LayeredBlockModel.LayeredModelFromJson(jsonData["Blocks"][i].ToJson());
                }
                else if (i == ICE_LAYER)
                {
                    jsonBlocks[ICE_LAYER] = LayeredBlockModel.LayeredModelFromJson(jsonData["Blocks"][i].ToJson());
                }
            }
        }
        result.Blocks = jsonBlocks;

        return result;
    }
    #endregion


    #region Spawner methods
    public delegate void SpawnBlockFromBoosterRainbowHandler(float delay);        // The event that gets fired when a booster rainbow pushes the button
    public delegate void SpawnBlockFromFlyingBonusHandler(float delay);        // The event that gets fired when a flying bonus lands on us
    public delegate void SpawnBlockHandler(float delay);        // The event that gets fired when a tile spawns from a spawner
    [LitJson.JsonInclude]
    SpawnerModel Spawner, SpawnerTop;
    static SpawnBlockHandler _spawnBlockFromRainbowEmpty = a => { };
    event SpawnBlockHandler _spawnBlockFromRainbowEvent = _spawnBlockFromRainbowEmpty;

    static SpawnBlockFromBoosterRainbowHandler _spawnBlockFromBoosterRainbowEmpty = a => { };
    event SpawnBlockFromBoosterRainbowHandler _spawnBlockFromBoosterRainbowEvent = _spawnBlockFromBoosterRainbowEmpty;

    static SpawnBlockFromFlyingBonusHandler _spawnBlockFromFlyingBonusEmpty = a => { };
    event SpawnBlockFromFlyingBonusHandler _spawnBlockFromFlyingBonusEvent = _spawnBlockFromFlyingBonusEmpty;

    /// <summary>
    /// Null clears the top spawner. A spawner whose location is not TOP is ignored.
    /// </summary>
    public void SetSpawner(SpawnerModel s)
    {
        // Sets it based on location..
        if (s == null)
        {
            SetSpawnerTop(s);
        }
        else
        {
            if (s.MyLocation == SpawnerModel.SpawnerLocation.TOP)
            {
                SetSpawnerTop(s);
            }
        }
    }

    public void SetSpawnerTop(SpawnerModel s)
    {
        SpawnerTop = s;
    }

    public SpawnerModel GetSpawnerTop()
    {
        return SpawnerTop;
    }

    public bool HasSpawner()
    {
        return ((SpawnerTop != null) && (SpawnerTop.Active));
    }

    public SpawnerModel GetActiveSpawner()
    {
        SpawnerModel result = null;

        if ((SpawnerTop != null) && (SpawnerTop.Active))
        {
            result = SpawnerTop;
        }

        return result;
    }

    public void RemoveSpawners()
    {
        SetSpawner(null);
    }

    public void RegisterForReplaceBlockEvent(ReplaceBlockHandler handler)
    {
        // Removing before adding means registering the same handler twice still leaves a single
        // subscription.
        _replaceBlockEvent -= handler;
        _replaceBlockEvent += handler;
    }

    public void UnregisterForReplaceBlockEvent(ReplaceBlockHandler handler)
    {
        _replaceBlockEvent -= handler;
    }

    public void RegisterForGatewayWarpInEvent(GatewayWarpIn handler)
    {
        _gatewayWarpIn -= handler;
        _gatewayWarpIn += handler;
    }

    public void UnregisterForGatewayWarpInEvent(GatewayWarpIn handler)
    {
        _gatewayWarpIn -= handler;
    }

    public void RegisterForSpawnBlockFromRainbowEvent(SpawnBlockHandler handler)
    {
        _spawnBlockFromRainbowEvent -= handler;
        _spawnBlockFromRainbowEvent += handler;
    }

    public void UnregisterForSpawnBlockFromRainbowEvent(SpawnBlockHandler handler)
    {
        _spawnBlockFromRainbowEvent -= handler;
    }

    public void RegisterForSpawnBlockFromBoosterRainbowEvent(SpawnBlockFromBoosterRainbowHandler handler)
    {
        _spawnBlockFromBoosterRainbowEvent -= handler;
        _spawnBlockFromBoosterRainbowEvent += handler;
    }

    public void UnregisterForSpawnBlockFromBoosterRainbowEvent(SpawnBlockFromBoosterRainbowHandler handler)
    {
        _spawnBlockFromBoosterRainbowEvent -= handler;
    }

    public void RegisterForSpawnBlockFromFlyingBonusEvent(SpawnBlockFromFlyingBonusHandler handler)
    {
        _spawnBlockFromFlyingBonusEvent -= handler;
        _spawnBlockFromFlyingBonusEvent += handler;
    }

    public void UnregisterForSpawnBlockFromFlyingBonusEvent(SpawnBlockFromFlyingBonusHandler handler)
    {
        _spawnBlockFromFlyingBonusEvent -= handler;
    }

    public void SpawnBlockFromRainbowEvent(float delay = 0.0f)
    {
        _spawnBlockFromRainbowEvent(delay);
    }

    public void SpawnBlockFromBoosterRainbowEvent(float delay = 0.0f)
    {
        _spawnBlockFromBoosterRainbowEvent(delay);
    }

    public void SpawnBlockFromFlyingBonusEvent(float delay = 0.0f)
    {
        _spawnBlockFromFlyingBonusEvent(delay);
    }

    /**
     * Spawn a new swappable block from the active spawner on this tile, if any..
     */
    public void SpawnBlockAt(int stepCount, float balanceTime)
    {
        if (HasSpawner() && Active)
        {
            SpawnerModel key = GetActiveSpawner();
            if (key != null)
            {
                BlockModel newBlock = key.SpawnBlock();
                if (newBlock != null)
                {
                    // Step count and balance time are set before placement, and FinalizeSpawn runs
                    // afterwards with the spawner's colour ratios.
                    newBlock.stepCount = stepCount;
                    newBlock.balanceTime = balanceTime;
                    SetSwappableBlock(newBlock);
                    newBlock.FinalizeSpawn(key.ColorRatios);
                }
            }
        }
    }
    #endregion
}
