using UnityEngine;
using System;

/// <summary>
/// Creates a block that attempts to add blocks to spots adjacent to it.
/// If the piece is broken, no other pieces will be spawned.
/// Therefore it's a one-time use piece.
/// </summary>
[Serializable]
public class AdjacentBuilderModel : ObstacleCarrierModel {
    public int Ticks;

    public delegate void TicksChangedHandler(float delay = 0.0f);

    private event TicksChangedHandler _ticksChangedEvent = delegate { };

    public void RegisterForTicksChangedEvent(TicksChangedHandler handler) {
        // Removing before adding keeps a handler from being subscribed twice. Both events start
        // with an empty delegate, so raising them needs no null check.
        _ticksChangedEvent -= handler;
        _ticksChangedEvent += handler;
    }

    public void UnregisterForTicksChangedEvent(TicksChangedHandler handler) {
        _ticksChangedEvent -= handler;
    }

    public delegate void BuildAdjacentIceHandler();

    private event BuildAdjacentIceHandler _buildAdjacentIceEvent = delegate { };

    public void RegisterForBuildAdjacentIceEvent(BuildAdjacentIceHandler handler) {
        _buildAdjacentIceEvent -= handler;
        _buildAdjacentIceEvent += handler;
    }

    public void UnregisterForBuildAdjacentIceEvent(BuildAdjacentIceHandler handler) {
        _buildAdjacentIceEvent -= handler;
    }

    public AdjacentBuilderModel() {
        Color = BlockColors.NONE;
        Type = BlockTypes.ADJACENT_BUILDER;
        TileLayer = 13;
        Matchable = false;
        Swappable = false;
        Ticks = 3;
        // A single break destroys it.
        Breaks = 1;
    }

    public override bool Break(float delay = 0.0f, bool ignoreEffect = false) {
        if (MyBoardModel != null) {
            // Runs before the base break and whatever it returns, so the board stops counting this
            // builder.
            MyBoardModel.NeedMoveObstacleSources = false;
            MyBoardModel.AdjacentBuilders.Remove(this);
        }

        return base.Break(delay, ignoreEffect);
    }

    /// <summary>
    /// Tick this instance.
    /// </summary>
    public void Tick() {
        Ticks--;
        // Reaching zero raises no event; the caller is expected to call Build. Further ticks
        // without Build push Ticks below zero.
        if (Ticks > 0) {
            _ticksChangedEvent();
        }
    }

    /// <summary>
    /// Build this instance. I.e. perform actions according to Ticks=zero event.
    /// </summary>
    public void Build(ObjectiveWeightModel _activeWeightBalance) {
        // With no board or tile nothing is built and Ticks is not reset.
        if (MyBoardModel != null && MyTileModel != null) {
            TileModel[] tiles = MyTileModel.GetAdjacentTiles();

            if (tiles != null) {
                for (int i = 0; i < tiles.Length; i++) {
                    if (TileModel.IsValidBuildTile(tiles[i])) {
                        SpreadingObstacleModel model = tiles[i].ContainerBlock() as SpreadingObstacleModel;
                        float progress = 0.0f;
                        // Tiles without a spreading obstacle get a new cocoon_1 block. Only those
                        // blocks can count toward the weight balance.
                        if (model == null) // If the model is not SpreadingObstacleModel, create a block and add it
                        {
                            BlockModel adjBlock = GameResourceManager.instance.GetBlockModel("cocoon_1");
                            tiles[i].AddBlock(adjBlock, false, false);
							
							if(_activeWeightBalance != null)
                            	progress = _activeWeightBalance.UpdateProgress(adjBlock, false);
                        } else // it is, so just increment it's level instead of adding a new block
                        {
                            model.AddLayer(GameConfig.instance.Board.AdjacentBuilderBuildupDuration);
                        }

                        // Broadcast once per valid tile, with 0 for grown layers or when no weight
                        // balance is given.
                        MyBoardModel.broadcastProgress(progress);
                    }
                }
            }

            // Resets from the config value, not the constructor's 3.
            Ticks = GameConfig.instance.NUM_TICKS_FOR_ADJACENT_BUILDER;
            _buildAdjacentIceEvent();
        }
    }

    public override string ToString() {
        return Type.ToString().ToLower();
    }

    #region ISerializable implementation
    /// <summary>
    /// Used to internally determine the name of this BlockModel.
    /// </summary>
    /// <returns>The returns the name of this BlockModel.</returns>
    public override string ShortName() {
        return ToString();
    }
    #endregion ISerializable implementation

    public override BlockModel Copy() {
        // A fresh instance built from ToJson output, so event handlers are not carried over.
        return JsonUtility.FromJson<AdjacentBuilderModel>(ToJson());
    }
}
