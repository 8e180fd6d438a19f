/*
 * Pregame action that stores a random tile holding a cover cannon in ChooseTile, then fully breaks
 * that cannon in Execute, so ChooseTile must run first.
 */
using UnityEngine;

public class PregameClearCoverCannonAction : IPregameStrategy
{
    private TileModel _tile;

    public void Execute(BoardModel board, float delay)
    {
        if (_tile != null)
        {
            CoverCannonModel coverCannon = _tile.GetCoverCannon();
            int breaks = coverCannon.Breaks;
            // Breaks is read once before the loop, so exactly that many Break calls run even if
            // each call lowers the count.
            for (int i = 0; i < breaks; i++)
            {
                coverCannon.Break(delay, false);
            }
        }
    }

    public TileModel ChooseTile(BoardModel board)
    {
        _tile = board.GetRandomTile((TileModel t) => t != null && t.GetCoverCannon() != null, 1000);
        return _tile;
    }
}
