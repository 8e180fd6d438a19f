/// <summary>
/// The view of a spreading obstacle (cocoon clouds), which draws joined to the same obstacles
/// around it.
/// </summary>
public class SpreadingObstacleView : ContainerView
{
    [HideInSubClass]
    public SpreadingObstacleModel MySpreadingObstacle;

    public override BlockModel Model
    {
        get { return MySpreadingObstacle; }
        set { MySpreadingObstacle = value as SpreadingObstacleModel; }
    }

    protected override LayeredBlockModel LayeredBlock
    {
        get { return MySpreadingObstacle; }
    }

    public override void InitFromBlockModel(BlockModel model)
    {
        MySpreadingObstacle = model as SpreadingObstacleModel;
        base.InitFromBlockModel(model);
    }

    /// <summary>
    /// Redraws this obstacle and the spreading obstacles around it.
    /// </summary>
    public void UpdateSurroundingTiles()
    {
        SetSpriteForBreaks();
        if (MyTileView != null)
        {
            TileView[] around = MyTileView.GetSurroundingTiles();
            for (int i = 0; i < around.Length; i++)
            {
                SpreadingObstacleView other = around[i].GetBlockForLayer(TileModel.CONTAINER_LAYER) as SpreadingObstacleView;
                if (other != null)
                {
                    other.SetSpriteForBreaks();
                }
            }
        }
    }
}
