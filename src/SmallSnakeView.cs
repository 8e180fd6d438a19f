/// <summary>
/// The view of the small snake ("ssnake"), three tiles in a line, which holds its model for the piece table.
/// </summary>
public class SmallSnakeView : LargeObstacleView
{
	public SmallSnakeModel MySmallSnake;

	public override BlockModel Model
	{
		get { return MySmallSnake; }
		set { MySmallSnake = value as SmallSnakeModel; }
	}

	protected override LayeredBlockModel LayeredBlock
	{
		get { return MySmallSnake; }
	}

	protected override LargeObstacleModel LargeObstacle
	{
		get { return MySmallSnake; }
	}

	public override void InitFromBlockModel(BlockModel bm)
	{
		MySmallSnake = bm as SmallSnakeModel;
		base.InitFromBlockModel(bm);
	}
}
