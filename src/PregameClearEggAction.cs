/*
 * Pregame strategy that picks a random tile with gold and collects it in Execute. Execute does
 * nothing unless that tile still has gold.
 */
using UnityEngine;

public class PregameClearEggAction : IPregameStrategy
{
    private TileModel _tile = null;

    public PregameClearEggAction() { }
    
    public void Execute(BoardModel board, float delay)
    {
        if (_tile != null && _tile.MyGold != null)
        {
            board.CollectEgg(delay);
            _tile.MyGold.Collect(delay);
            ServiceManager.Analytics.GoldCollected( new Vector2Int(_tile.X, _tile.Y ));
            // Runs after collection and analytics so those steps still see the tile's gold.
            _tile.SetGold(null);
        }
    }
    
    public TileModel ChooseTile(BoardModel board)
    {
        _tile = board.GetRandomTile(t => t != null && t.HasGold());
        return _tile;
    }
}
