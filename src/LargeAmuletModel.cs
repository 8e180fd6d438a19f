/*
 * Models a 2x2 amulet worth 2000 points that takes eight hits. Each hit source counts only once.
 * At zero hits it queues itself in the board's BreakAllPieceQueue instead of breaking through the
 * layered base. ExplodeEvent later removes it from the board, breaks everything from its tile, and
 * then notifies handlers registered through RegisterForExplodeEvent.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[System.Serializable]
public class LargeAmuletModel : LargeObstacleModel {

    public delegate void ExplodeHandler();
    /// <summary>
    /// Starts with an empty delegate so _explodeEvent() can be invoked without a null check when
    /// nobody has registered.
    /// </summary>
    event ExplodeHandler _explodeEvent = delegate { };
    public void RegisterForExplodeEvent(ExplodeHandler handler) {
        // Removing the handler before adding it means registering the same handler twice still
        // leaves it subscribed only once.
        _explodeEvent -= handler;
        _explodeEvent += handler;
    }

    public void UnregisterForExplodeEvent(ExplodeHandler handler) {
        _explodeEvent -= handler;
    }

    public const int NUM_BREAKS = 8;

    /// <summary>
    /// Holds the blocks that have already hit this amulet; it stays null until the first sourced
    /// hit.
    /// </summary>
    List<BlockModel> _hitSources;

    public LargeAmuletModel() : base() {
        Type = BlockTypes.LARGE_AMULET;
        InitLocations();
        Breaks = NUM_BREAKS;
        _pointValue = 2000;
    }

    public LargeAmuletModel(int x, int y) : base(x,y) {
        Type = BlockTypes.LARGE_AMULET;
        _direction = BoardModel.Direction.DOWN;
        InitLocations();
        Breaks = NUM_BREAKS;
        _pointValue = 2000;
    }

    void addHitSource(BlockModel bm) {
        if (_hitSources == null) {
            _hitSources = new List<BlockModel>();
        }
        _hitSources.Add(bm);
    }

    /// <summary>
    /// Ignores a source that has already hit. One blast that reaches several of the amulet's four
    /// cells therefore removes one hit, not several.
    /// </summary>
    public void BreakLargeAmuletFromSource(float delay, BlockModel hitSource) {
        if (_hitSources == null || (_hitSources != null && !_hitSources.Contains(hitSource))) {
            addHitSource(hitSource);
            Break(delay);
        }
    }

    public void ExplodeEvent() {
        if (MyBoardModel != null && MyTileModel != null) {
            MyBoardModel.RemoveLargeObstacle(this);
            // The break-all is scheduled at the amulet's explode-effect delay plus its break delay
            // from GameConfig, using the double-rainbow cascade multiplier, with this amulet
            // passed as the source.
            MyBoardModel.BreakAll(MyTileModel, GameConfig.instance.Board.LargeAmuletExplodeEffectDelay + GameConfig.instance.Board.LargeAmuletExplodeBreakDelay, GameConfig.instance.Board.DoubleRainbowCascadeMultiplier, this);
        }

        _explodeEvent();
    }

    /// <summary>
    /// Replaces the layered break entirely: bubbles, the extra final-hit delay, removal and loot
    /// from LargeObstacleModel do not apply. Traced: Breaks goes 8 to 7 and onward to 0 on the
    /// eighth hit. The Broken flag keeps the amulet from being queued twice, and the method keeps
    /// returning true on any call made at zero.
    /// </summary>
    public override bool Break(float delay = 0.0f, bool ignoreEffect = false) {
        if (Breakable && Breaks > 0) {
            Breaks--;
            if (Breaks == 0 && !Broken) {
                Broken = true;
                if (MyBoardModel != null) {
                    MyBoardModel.BreakAllPieceQueue.Add(this);
                }
            }

            if (MyBoardModel != null) {
                MyBoardModel.BreakBlockEvent(this, ignoreEffect, delay);
            }

            breakEvent(delay);
        }
        return Breaks == 0;
    }

    protected override void InitLocations() {
        base.InitLocations();
        // Swaps in a fresh list for the one base.InitLocations just cleared. The list holds (X,Y),
        // (X,Y+1), (X+1,Y) and (X+1,Y+1) regardless of direction.
        _locations = GetLocationsForPos(new Vector2Int(X, Y));
    }

    public static List<Vector2Int> GetLocationsForPos(Vector2Int pos) {
        List<Vector2Int> _locations = new List<Vector2Int>();
        for (int x = pos.x; x <= pos.x + 1; x++) {
            for (int y = pos.y; y <= pos.y + 1; y++) {
                _locations.Add(new Vector2Int(x,y));
            }
        }
        return _locations;
    }

    public override string ToString() {
        return Type.ToString().ToLower();
    }

    public override string ShortName() {
        return ToString();
    }

    public override BlockModel Copy() {
        return JsonUtility.FromJson<LargeAmuletModel>(ToJson());
    }
}
