/// <summary>
/// Tile layers a block can sit on (indexes into TileModel.Blocks).
/// </summary>
public enum BlockLayers
{
    PLAYGROUND = TileModel.WAY_POINT_LAYER,
    OBSTACLE = TileModel.OBSTACLE_BUILDER_LAYER
}
