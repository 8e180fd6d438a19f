/// <summary>
/// Pregame strategy that stores a random tile with a rock block in ChooseTile. Execute later breaks
/// that rock with the given delay.
/// </summary>
public class PregameClearClayAction : IPregameStrategy
{
    private TileModel _tile = null;

    public PregameClearClayAction() { }
    
    public void Execute(BoardModel board, float delay)
    {
        if (_tile != null)
        {
            RockModel rock = _tile.GetRockBlock();
            rock.Break(delay);
        }
    }
    
    public TileModel ChooseTile(BoardModel board)
    {
        _tile = board.GetRandomTile(t => t != null && t.HasRockBlock());
        return _tile;
    }
}
