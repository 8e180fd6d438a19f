/// <summary>
/// Pregame strategy for placement items. ChooseTile lets the board pick a tile for the stored item
/// type, and Execute raises that tile's spawn event with the delay. Execute does nothing if no tile
/// was chosen.
/// </summary>
public class PregamePlacementAction : IPregameStrategy
{
    private TileModel _tile = null;
    private PregameItemType _itemType = PregameItemType.PregameLine;
    
    public PregamePlacementAction(PregameItemType itemType)
    {
        _itemType = itemType;
    }
    
    public void Execute(BoardModel board, float delay)
    {
        if (board != null && _tile != null)
        {
            _tile.SpawnBlockFromWinStreakEvent.Invoke(delay);
        }
    }
    
    public TileModel ChooseTile(BoardModel board)
    {
        _tile = board.chooseTile(_itemType);
        return _tile;
    }
}
