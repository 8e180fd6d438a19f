/*
 * Models the large snake obstacle, which covers four cells in a straight line starting at the
 * anchor cell, with the line's axis and sense set by direction, and takes four hits. The static
 * GetLocationsForPos reproduces the same cells for any position.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[System.Serializable]
public class LargeSnakeModel : LargeObstacleModel {

    public const int NUM_BREAKS = 4;

    public LargeSnakeModel() : base() {
        Type = BlockTypes.LSNAKE;
        InitLocations();
        Breaks = NUM_BREAKS;
    }

    public LargeSnakeModel(int x , int y, BoardModel.Direction dir) : base(x, y) {
        Type = BlockTypes.LSNAKE;
        _direction = dir;
        InitLocations();
        Breaks = NUM_BREAKS;
    }

    /// <summary>
    /// Traced for RIGHT at (6,2): (6,2), (5,2), (4,2), (3,2). UP runs toward smaller y, LEFT toward
    /// larger x, and the final branch (DOWN or anything else) toward larger y.
    /// </summary>
    protected override void InitLocations() {
        base.InitLocations();
        if (Direction == BoardModel.Direction.UP) {
            for (int y = Y; y > Y - 4; y--) {
                AddLocation(X, y);
            }
        } else if (Direction == BoardModel.Direction.RIGHT) {
            for (int x = X; x > X - 4; x--) {
                AddLocation(x, Y);
            }
        } else if (Direction == BoardModel.Direction.LEFT) {
            for (int x = X; x < X + 4; x++) {
                AddLocation(x, Y);
            }
        } else {
            for (int y = Y; y < Y + 4; y++) {
                AddLocation(X, y);
            }
        }
    }

    /// <summary>
    /// Must yield the same cells in the same order as InitLocations; change both together.
    /// </summary>
    public static List<Vector2Int> GetLocationsForPos(Vector2Int pos, BoardModel.Direction dir) {
        List<Vector2Int> _locations = new List<Vector2Int>();
        if (dir == BoardModel.Direction.UP) {
            for (int y = pos.y; y > pos.y - 4; y--) {
                _locations.Add(new Vector2Int(pos.x, y));
            }
        } else if (dir == BoardModel.Direction.RIGHT) {
            for (int x = pos.x; x > pos.x - 4; x--) {
                _locations.Add(new Vector2Int(x, pos.y));
            }
        } else if (dir == BoardModel.Direction.LEFT) {
            for (int x = pos.x; x < pos.x + 4; x++) {
                _locations.Add(new Vector2Int(x, pos.y));
            }
        } else {
            for (int y = pos.y; y < pos.y + 4; y++) {
                _locations.Add(new Vector2Int(pos.x, y));
            }
        }

        return _locations;
    }    

    public override string ShortName()
    {
        return this.ToString();
    }
    
    public override string ToString() {
        return Type.ToString().ToLower();
    }

    public override BlockModel Copy() {
        return JsonUtility.FromJson<LargeSnakeModel>(ToJson());
    }
}
