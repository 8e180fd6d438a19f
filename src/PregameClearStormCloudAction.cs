/// <summary>
/// Picks a tile whose block at index 13 is an unbroken OBSTACLE_BUILDER. Execute then breaks it
/// fully.
/// </summary>
public class PregameClearStormCloudAction : IPregameStrategy
{
    private TileModel _tile = null;
    
    public void Execute(BoardModel board, float delay)
    {
        if (_tile != null)
        {
            LayeredBlockModel stormCloud = _tile.Blocks[13] as LayeredBlockModel;

            // The count is read once, so the loop bound stays fixed while Break runs. For example,
            // Breaks of 3 gives three Break calls with the same delay.
            int numBreaks = stormCloud.Breaks;
            for(int i = 0; i < numBreaks; i++)
            {
                stormCloud.Break(delay);
            }

        }
    }
    
    public TileModel ChooseTile(BoardModel board)
    {
        _tile = board.GetRandomTile(t => t != null && t.Blocks[13] != null && t.Blocks[13].Type == BlockTypes.OBSTACLE_BUILDER && !t.Blocks[13].Broken);
        return _tile;
    }
}
