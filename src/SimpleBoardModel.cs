/// <summary>
/// A copy of a board's tiles for trying swaps out. The tiles are copies, the blocks are the board's
/// own, so a trial swap must be swapped back.
/// </summary>
public class SimpleBoardModel : MatchFinderBoardContext
{
    private TileModel[,] _tiles;

    public int ActiveMinX { get; private set; }
    public int ActiveMinY { get; private set; }
    public int ActiveMaxX { get; private set; }
    public int ActiveMaxY { get; private set; }
    public int TileWidth { get; private set; }
    public int TileHeight { get; private set; }

    public SimpleBoardModel(BoardModel board)
    {
        TileWidth = board.TileWidth;
        TileHeight = board.TileHeight;
        ActiveMinX = board.ActiveMinX;
        ActiveMinY = board.ActiveMinY;
        ActiveMaxX = board.ActiveMaxX;
        ActiveMaxY = board.ActiveMaxY;
        _tiles = new TileModel[TileWidth, TileHeight];
        for (int x = 0; x < TileWidth; x++)
        {
            for (int y = 0; y < TileHeight; y++)
            {
                TileModel tile = board.GetTile(x, y);
                if (tile != null)
                {
                    _tiles[x, y] = new TileModel(tile);
                }
            }
        }
    }

    public TileModel GetTile(int x, int y)
    {
        return x >= 0 && x < TileWidth && y >= 0 && y < TileHeight ? _tiles[x, y] : null;
    }

    public bool IsActiveRange(int x, int y)
    {
        return x >= ActiveMinX && x < ActiveMaxX && y >= ActiveMinY && y < ActiveMaxY;
    }

    public BlockModel GetSwappableBlock(int x, int y)
    {
        TileModel tile = GetTile(x, y);
        return tile != null ? tile.SwappableBlock() : null;
    }

    public BlockModel GetActiveSwappableBlock(int x, int y)
    {
        return IsActiveRange(x, y) ? GetSwappableBlock(x, y) : null;
    }

    /// <summary>
    /// Exchanges the swappable blocks of two tiles and their positions; false, doing nothing, when
    /// either block is missing or cannot be swapped.
    /// </summary>
    public bool SimpleSwap(int fromX, int fromY, int toX, int toY)
    {
        BlockModel from = GetActiveSwappableBlock(fromX, fromY);
        BlockModel to = GetActiveSwappableBlock(toX, toY);
        if (from == null || to == null || !from.IsSwappable || !to.IsSwappable)
        {
            return false;
        }

        _tiles[fromX, fromY].Blocks[TileModel.SWAP_LAYER] = to;
        _tiles[toX, toY].Blocks[TileModel.SWAP_LAYER] = from;
        from.X = toX;
        from.Y = toY;
        to.X = fromX;
        to.Y = fromY;
        return true;
    }
}
