/// <summary>
/// Pregame strategy that targets a tile whose large obstacle is a layered block with breaks left
/// and is shown as a hippo. Execute breaks it once.
/// </summary>
public class PregameClearFrogAction : IPregameStrategy
{
    private TileModel _tile = null;
    
    public void Execute(BoardModel board, float delay)
    {
        if (_tile != null)
        {
            BlockModel hippo = _tile.Blocks[6];
            hippo.Break(delay);
        }
    }
    
    public TileModel ChooseTile(BoardModel board)
    {
        // The layered-block check runs before the cast, and checkHippo runs last.
        _tile = board.GetRandomTile(t => t != null && t.HasLargeObstacle() && t.Blocks[6] is LayeredBlockModel && (t.Blocks[6] as LayeredBlockModel).Breaks > 0 && checkHippo(t));
        return _tile;
    }

    public bool checkHippo(TileModel t)
    {
        bool isHippo = false;
        // Looks up the board view at the same coordinates to confirm the obstacle's view type.
        TileView tv = BoardUtil.BoardView.GetTile(t.X, t.Y);
        if (tv != null)
        {
            if (tv.GetLargeObstacle() as HippoView != null)
            {
                isHippo = true;
            }
        }
        return isHippo;
    }
}
