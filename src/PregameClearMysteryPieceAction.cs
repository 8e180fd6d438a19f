/*
 * Pregame action that stores a random tile with a block hider in ChooseTile, then breaks that
 * hider fully in Execute, so ChooseTile must run first.
 */
using UnityEngine;

public class PregameClearMysteryPieceAction : IPregameStrategy
{
    private TileModel _tile;

    public void Execute(BoardModel board, float delay)
    {
        if (_tile != null)
        {
            BlockHiderModel blockHiderModel = _tile.GetBlockHider();
            int breaks = blockHiderModel.Breaks;
            for (int i = 0; i < breaks; i++)
            {
                blockHiderModel.Break(delay, false);
            }
        }
    }

    public TileModel ChooseTile(BoardModel board)
    {
        _tile = board.GetRandomTile((TileModel t) => t != null && t.HasBlockHider(), 1000);
        return _tile;
    }
}
