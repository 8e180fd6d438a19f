/// <summary>
/// Pregame strategy that stores a random tile with a metal rock in ChooseTile. Execute breaks that
/// rock with the given delay.
/// </summary>
public class PregameClearStoneAction : IPregameStrategy
{
    private TileModel _tile = null;

    public PregameClearStoneAction() { }
    
    public void Execute(BoardModel board, float delay)
    {
        if (_tile != null)
        {
            MetalRockModel metalRock = _tile.GetMetalRock();
            metalRock.Break(delay);
        }
    }
    
    public TileModel ChooseTile(BoardModel board)
    {
        _tile = board.GetRandomTile(t => t != null && t.HasMetalRock());
        return _tile;
    }
}
