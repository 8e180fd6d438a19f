/// <summary>
/// Pregame action that stores a random tile with a vine in ChooseTile, then breaks that vine once
/// in Execute, passing the delay; with no tile stored, Execute does nothing.
/// </summary>
public class PregameClearVineAction : IPregameStrategy
{
    private TileModel _tile;

    public void Execute(BoardModel board, float delay)
    {
        if (_tile != null)
        {
            VineModel vine = _tile.GetVine();
            vine.Break(delay, false);
        }
    }

    public TileModel ChooseTile(BoardModel board)
    {
        _tile = board.GetRandomTile((TileModel t) => t != null && t.GetVine() != null, 1000);
        return _tile;
    }
}
