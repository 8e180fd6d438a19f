using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Covers a set of board cells with one rectangle, or two when the cells form an L, T or cross.
/// Corners are inclusive cell coordinates.
/// </summary>
public static class RectangleSolver
{
    public struct Rectangle
    {
        public Vector2Int BottomLeft;
        public Vector2Int TopRight;
    }

    public struct RectangleSolverResult
    {
        public bool HasSecondRect;
        public Rectangle Rect1;
        public Rectangle Rect2;
    }

    /// <summary>
    /// One rectangle when the cells fill their bounds; otherwise the first split, by rows or by
    /// columns, into two filled rectangles; otherwise the bounds.
    /// </summary>
    public static RectangleSolverResult Solve(HashSet<Vector2Int> cells)
    {
        RectangleSolverResult result = new RectangleSolverResult();
        result.Rect1 = bounds(cells);
        if (filled(cells, result.Rect1))
        {
            return result;
        }

        foreach (Vector2Int cell in cells)
        {
            // Try every row and every column as the one that splits off a strip.
            for (int axis = 0; axis < 2; axis++)
            {
                HashSet<Vector2Int> strip = new HashSet<Vector2Int>();
                HashSet<Vector2Int> rest = new HashSet<Vector2Int>();
                foreach (Vector2Int other in cells)
                {
                    bool inStrip = axis == 0 ? other.y == cell.y : other.x == cell.x;
                    (inStrip ? strip : rest).Add(other);
                }
                Rectangle a = bounds(strip);
                Rectangle b = bounds(rest);
                if (rest.Count > 0 && filled(strip, a) && filled(rest, b))
                {
                    result.HasSecondRect = true;
                    result.Rect1 = a;
                    result.Rect2 = b;
                    return result;
                }
            }
        }
        return result;
    }

    private static Rectangle bounds(HashSet<Vector2Int> cells)
    {
        Rectangle r = new Rectangle();
        bool first = true;
        foreach (Vector2Int c in cells)
        {
            if (first)
            {
                r.BottomLeft = c;
                r.TopRight = c;
                first = false;
            }
            r.BottomLeft = new Vector2Int(Mathf.Min(r.BottomLeft.x, c.x), Mathf.Min(r.BottomLeft.y, c.y));
            r.TopRight = new Vector2Int(Mathf.Max(r.TopRight.x, c.x), Mathf.Max(r.TopRight.y, c.y));
        }
        return r;
    }

    private static bool filled(HashSet<Vector2Int> cells, Rectangle r)
    {
        return cells.Count == (r.TopRight.x - r.BottomLeft.x + 1) * (r.TopRight.y - r.BottomLeft.y + 1);
    }
}
