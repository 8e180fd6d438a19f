/// <summary>
/// View layers of a tile (indexes into TileView.Blocks, the same slots as TileModel.Blocks).
/// </summary>
public enum Depths
{
    DEBRIS = TileModel.ICE_LAYER,
    SPAWNING_POOL_DEBRIS = TileModel.WAFFLE_LAYER,
    VINE = TileModel.CONTAINER_LAYER,
    OBSTACLE_LEVEL = TileModel.OBSTACLE_BUILDER_LAYER
}
