/// <summary>
/// Board view for match finding: active bounds, tile size, and swappable-block lookup by cell, with
/// an active-area variant.
/// </summary>
public interface MatchFinderBoardContext
{
    int ActiveMinX { get; }
    int ActiveMinY { get; }
    int ActiveMaxX { get; }
    int ActiveMaxY { get; }
    int TileWidth { get; }
    int TileHeight { get; }
    BlockModel GetSwappableBlock(int x, int y);
    BlockModel GetActiveSwappableBlock(int x, int y);
}
