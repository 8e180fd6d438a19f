using UnityEngine;

/// <summary>
/// Where one board cell lies from another. Up is +y on the board.
/// </summary>
public static class Neighbor
{
    public enum Direction
    {
        NONE,
        TOP,
        BOTTOM,
        LEFT,
        RIGHT
    }

    /// <summary>
    /// The side of origin on which neighbor sits; NONE when the two are not side by side.
    /// </summary>
    public static Direction GetNeighborLocation(Vector2Int origin, Vector2Int neighbor)
    {
        Vector2Int d = neighbor - origin;
        if (d.x == 0 && d.y == 1) return Direction.TOP;
        if (d.x == 0 && d.y == -1) return Direction.BOTTOM;
        if (d.x == -1 && d.y == 0) return Direction.LEFT;
        if (d.x == 1 && d.y == 0) return Direction.RIGHT;
        return Direction.NONE;
    }
}
