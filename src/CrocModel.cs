/*
 * Models the croc obstacle, which covers four cells: a three-cell line running from the anchor
 * cell (X, Y) plus one side cell, laid out by its direction, and it takes five hits to clear. The
 * instance InitLocations fills the inherited cell list. The static GetLocationsForPos computes the
 * same cells for any position without needing an instance. Copy makes a duplicate by
 * round-tripping through uncompressed JSON.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[System.Serializable]
public class CrocModel : LargeObstacleModel {

    public const int NUM_BREAKS = 5;

    public CrocModel() : base() {
        Type = BlockTypes.CROC;
        InitLocations();
        Breaks = NUM_BREAKS;
    }

    /// <summary>
    /// Sets _direction directly rather than through the Direction property, so the cells are built
    /// once by the explicit InitLocations call that follows.
    /// </summary>
    public CrocModel(int x, int y, BoardModel.Direction dir) : base(x, y) {
        Type = BlockTypes.CROC;
        _direction = dir;
        InitLocations();
        Breaks = NUM_BREAKS;
    }

    /// <summary>
    /// Traced for UP at (5,5): the side cell (4,5) comes first, then (5,5), (5,4) and (5,3). DOWN
    /// and any other direction not matched here fall to the final branch.
    /// </summary>
    protected override void InitLocations() {
        base.InitLocations();
        if (Direction == BoardModel.Direction.UP) {
            AddLocation(X - 1, Y);
            for (int i = Y; i > Y - 3; i--) {
                AddLocation(X, i);
            }
        } else if (Direction == BoardModel.Direction.RIGHT) {
            AddLocation(X, Y + 1);
            for (int i = X; i > X - 3; i--) {
                AddLocation(i, Y);
            }
        }
        else if (Direction == BoardModel.Direction.LEFT) {
            AddLocation(X, Y - 1);
            for (int i = X; i < X + 3; i++) {
                AddLocation(i, Y);
            }
        }
        else {
            AddLocation(X + 1, Y);
            for (int i = Y; i < Y + 3; i++) {
                AddLocation(X, i);
            }
        }
    }

    /// <summary>
    /// Must stay case-for-case identical to InitLocations, so placement checks agree with the cells
    /// the croc actually occupies; change both together.
    /// </summary>
    public static List<Vector2Int> GetLocationsForPos(Vector2Int pos, BoardModel.Direction dir) {
        List<Vector2Int> _locations = new List<Vector2Int>();
        if (dir == BoardModel.Direction.UP) {
            _locations.Add(new Vector2Int(pos.x - 1, pos.y));
            for (int i = pos.y; i > pos.y - 3; i--) {
                _locations.Add(new Vector2Int(pos.x, i));
            }
        } else if (dir == BoardModel.Direction.RIGHT) {
            _locations.Add(new Vector2Int(pos.x, pos.y + 1));
            for (int i = pos.x; i > pos.x - 3; i--) {
                _locations.Add(new Vector2Int(i, pos.y));
            }
        }
        else if (dir == BoardModel.Direction.LEFT) {
            _locations.Add(new Vector2Int(pos.x, pos.y - 1));
            for (int i = pos.x; i < pos.x + 3; i++) {
                _locations.Add(new Vector2Int(i, pos.y));
            }
        }
        else {
            _locations.Add(new Vector2Int(pos.x + 1, pos.y));
            for (int i = pos.y; i < pos.y + 3; i++) {
                _locations.Add(new Vector2Int(pos.x, i));
            }
        }

        return _locations;
    }

    public override string ShortName() {
        return ToString();
    }

    public override string ToString() {
        return Type.ToString().ToLower();
    }

    /// <summary>
    /// ToJson() with no arguments takes the uncompressed JsonUtility path, so every serialized
    /// field survives the copy.
    /// </summary>
    public override BlockModel Copy() {
        return JsonUtility.FromJson<CrocModel>(ToJson());
    }
}
