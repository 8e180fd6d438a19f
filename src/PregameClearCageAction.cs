/// <summary>
/// Pregame strategy that stores a random caged tile in ChooseTile and breaks its cage in Execute.
/// Execute does nothing if no tile was stored.
/// </summary>
public class PregameClearCageAction : IPregameStrategy
{
    private TileModel _tile = null;

    public PregameClearCageAction() { }
    
    public void Execute(BoardModel board, float delay)
    {
        if (_tile != null)
        {
            ContainerModel cage = _tile.GetCage();
            cage.Break(delay);
        }
    }
    
    public TileModel ChooseTile(BoardModel board)
    {
        _tile = board.GetRandomTile(t => t != null && t.HasCage());
        return _tile;
    }
}
