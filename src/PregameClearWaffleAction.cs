/// <summary>
/// Pregame strategy that stores a random tile with a waffle layer. Execute breaks the block at
/// index 9 once.
/// </summary>
public class PregameClearWaffleAction : IPregameStrategy
{
    private TileModel _tile = null;
    
    public void Execute(BoardModel board, float delay)
    {
        if (_tile != null)
        {
            BlockModel waffle = _tile.Blocks[9];
            waffle.Break(delay);
                }
    }
    
    public TileModel ChooseTile(BoardModel board)
    {
        _tile = board.GetRandomTile(t => t != null && t.HasWaffleLayer());
        return _tile;
    }
}
