/// <summary>
/// Pregame strategy that stores a random tile holding a flan block and later breaks that flan.
/// ChooseTile must run before Execute.
/// </summary>
public class PregameClearCoconutAction : IPregameStrategy
{
    private TileModel _tile = null;

    public PregameClearCoconutAction() { }
    
    public void Execute(BoardModel board, float delay)
    {
        if (_tile != null)
        {
            FlanModel flan = _tile.GetFlanBlock();
            flan.Break(delay);
        }
    }
    
    public TileModel ChooseTile(BoardModel board)
    {
        _tile = board.GetRandomTile(t => t != null && t.HasFlanBlock());
        return _tile;
    }
}
