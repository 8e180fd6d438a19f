/*
 * Static helpers for moving the companion character across the board. They look up tile views,
 * swap the companion block and the block in its way between two tiles, and count how many further
 * steps of a path keep the same direction. MoveBlock updates both the tiles' records and on-screen
 * positions, and the step count feeds the walk animation.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BoardCharacterUtils
{
    /// <summary>
    /// Returns null when the view or its board view is missing, so callers get no tile rather than
    /// an exception.
    /// </summary>
    public static TileView GetTile(InGameView igv, int x, int y)
    {
        TileView result = null;

        if (igv != null && igv.GetBoardView() != null)
        {
            result = igv.GetBoardView().GetTile(x, y, false);
        }

        return result;
    }

    /// <summary>
    /// Unless the step is blocked, the companion on tile1 jumps to tile2 at once. Any swappable
    /// block on tile2 then tweens back to tile1, so the two trade places.
    /// </summary>
    public static void MoveBlock(TileView tile1, TileView tile2, bool isBlocked, float moveSeconds)
    {
        if (tile1 != null && tile2 != null)
        {
            BlockView companionBlock1 = tile1.GetCompanionBlock();
            BlockView swappableBlock = tile2.GetSwappableBlock();

            // Move the companion
            if (!isBlocked)
            {
                // Move the companion block
                tile2.SetCompanionBlock(companionBlock1);
                tile1.SetCompanionBlock(null);

                // Save z value so we don't move blocks below the animal, and move the current block
                Vector3 targetPosition = tile2.transform.position;

                if (companionBlock1 != null)
                {
                    targetPosition.z = companionBlock1.transform.position.z;
                    companionBlock1.transform.position = targetPosition;
                }
            }

            // Move the block the animal intended to break
            if (swappableBlock != null)
            {
                swappableBlock.Pulse(moveSeconds / 2f, 0f, 0f);
                // The tile records are swapped right away while this tween is still running, so
                // board lookups see the block on tile1 before it visibly arrives.
                LeanTween.move(swappableBlock.gameObject, tile1.transform.position, moveSeconds).setEase(LeanTweenType.easeOutQuad);

                // Move the block on the current tile to the target tile
                tile1.SetSwappableBlock(swappableBlock);
                tile2.SetSwappableBlock(null);
            }
        }
    }

    /// <summary>
    /// Finds the next tile in the path and counts the following moves that repeat the previous
    /// move's delta, stopping at the first turn or the path end. Returns 0 for a null path or when
    /// the next tile is not in it. Example: start (0,0), next (1,0), path [(1,0),(2,0),(3,0),(3,1)]
    /// counts at index 0 and index 1, then stops at (3,0)-&gt;(3,1), returning 2.
    /// </summary>
    public static int GetStepsLeftInDirectionOnPath(List<Vector2Int> path, int startX, int startY, int nextX, int nextY)
    {
        int count = 0;

        if (path != null)
        {
            Vector2Int previous = new Vector2Int(startX, startY);
            int startIndex = path.IndexOf(new Vector2Int(nextX, nextY));

            if (startIndex != -1)
            {
                for (int index = startIndex; index < path.Count - 1; index++)
                {
                    Vector2Int current = path[index];
                    Vector2Int next = path[index + 1];

                    if (IsSameDelta(previous, current, next))
                    {
                        count++;
                        previous = current;
                    }
                    else
                        break;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// True when the move vec1-&gt;vec2 equals the move vec2-&gt;vec3 on both axes, e.g.
    /// (0,0),(1,0),(2,0).
    /// </summary>
    public static bool IsSameDelta(Vector2Int vec1, Vector2Int vec2, Vector2Int vec3)
    {
        int deltaX1 = vec2.x - vec1.x;
        int deltaX2 = vec3.x - vec2.x;
        int deltaY1 = vec2.y - vec1.y;
        int deltaY2 = vec3.y - vec2.y;

        return (deltaX1 == deltaX2 && deltaY1 == deltaY2);
    }
}
