/// <summary>
/// Tile layer indexes, for TileModel.GetBlockFromLayer.
/// </summary>
public static class TilesLayers
{
    public static class Layer
    {
        public const int CONVEYOR = TileModel.CONVEYOR_LAYER;
    }
}
