/// <summary>
/// The view of the 2x2 lootable obstacle ("lavacake"), which holds its model for the piece table.
/// </summary>
public class LargeLootableView : LargeObstacleView
{
	public LargeLootableModel MyLargeLootable;

	public override BlockModel Model
	{
		get { return MyLargeLootable; }
		set { MyLargeLootable = value as LargeLootableModel; }
	}

	protected override LayeredBlockModel LayeredBlock
	{
		get { return MyLargeLootable; }
	}

	protected override LargeObstacleModel LargeObstacle
	{
		get { return MyLargeLootable; }
	}

	public override void InitFromBlockModel(BlockModel bm)
	{
		MyLargeLootable = bm as LargeLootableModel;
		base.InitFromBlockModel(bm);
	}
}
