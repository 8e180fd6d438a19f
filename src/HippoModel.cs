/*
 * Models the hippo obstacle, which covers a 2x2 square whose position around the anchor cell
 * depends on its direction, and takes six hits. Every call to Break adds one to the
 * "collected_frogs" achievement stat. The static GetLocationsForPos mirrors InitLocations so
 * callers can test a footprint without an instance.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[System.Serializable]
public class HippoModel : LargeObstacleModel {

    public const int NUM_BREAKS = 6;

    public HippoModel() : base() {
        Type = BlockTypes.HIPPO;
        InitLocations();
        Breaks = NUM_BREAKS;
    }

    public HippoModel(int x, int y, BoardModel.Direction dir) : base(x, y) {
        Type = BlockTypes.HIPPO;
        _direction = dir;
        InitLocations();
        Breaks = NUM_BREAKS;
    }

    /// <summary>
    /// The stat is bumped on every call, whatever base.Break did. That includes calls where a
    /// bubble absorbed the hit or the block was not breakable, so it counts calls rather than
    /// cleared hippos.
    /// </summary>
    public override bool Break(float delay = 0.0f, bool ignoreEffect = false) {
        bool _retVal = base.Break(delay, ignoreEffect);
        ServiceManager.Achievement.Stats.IncrementIntStat("collected_frogs", 1);
        return _retVal;
    }

    /// <summary>
    /// The anchor is always the first cell. The loops walk x and then y away from it. Traced for UP
    /// at (5,5): (5,5), (5,4), (4,5), (4,4). RIGHT goes left in x and up in y; LEFT goes right in x
    /// and down in y; the final branch goes right and up.
    /// </summary>
    protected override void InitLocations() {
        base.InitLocations();
        if (Direction == BoardModel.Direction.UP) {
            for (int x = X; x >= X - 1; x--) {
                for (int y = Y; y >= Y - 1; y--) {
                    AddLocation(x, y);
                }
            }
        } else if (Direction == BoardModel.Direction.RIGHT) {
            for (int x = X; x >= X - 1; x--) {
                for (int y = Y; y <= Y + 1; y++) {
                    AddLocation(x, y);
                }
            }
        } else if (Direction == BoardModel.Direction.LEFT) {
            for (int x = X; x <= X + 1; x++) {
                for (int y = Y; y >= Y - 1; y--) {
                    AddLocation(x, y);
                }
            }
        } else {
            for (int x = X; x <= X + 1; x++) {
                for (int y = Y; y <= Y + 1; y++) {
                    AddLocation(x, y);
                }
            }
        }
    }

    /// <summary>
    /// Produces the same cells in the same order as InitLocations; keep the two in step.
    /// </summary>
    public static List<Vector2Int> GetLocationsForPos(Vector2Int pos, BoardModel.Direction dir) {
        List<Vector2Int> _locations = new List<Vector2Int>();
        if (dir == BoardModel.Direction.UP) {
            for (int x = pos.x; x >= pos.x - 1; x--) {
                for (int y = pos.y; y >= pos.y - 1; y--) {
                    _locations.Add(new Vector2Int(x, y));
                }
            }
        } else if (dir == BoardModel.Direction.RIGHT) {
            for (int x = pos.x; x >= pos.x - 1; x--) {
                for (int y = pos.y; y <= pos.y + 1; y++) {
                    _locations.Add(new Vector2Int(x, y));
                }
            }
        } else if (dir == BoardModel.Direction.LEFT) {
            for (int x = pos.x; x <= pos.x + 1; x++) {
                for (int y = pos.y; y >= pos.y - 1; y--) {
                    _locations.Add(new Vector2Int(x, y));
                }
            }
        } else {
            for (int x = pos.x; x <= pos.x + 1; x++) {
                for (int y = pos.y; y <= pos.y + 1; y++) {
                    _locations.Add(new Vector2Int(x, y));
                }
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
        return JsonUtility.FromJson<HippoModel>(ToJson());
    }
}
