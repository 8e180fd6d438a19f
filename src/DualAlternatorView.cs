/// <summary>
/// The view of a dual alternator ("dual_alternator"), which holds its model for the piece table.
/// </summary>
public class DualAlternatorView : BlockView
{
	public DualAlternatorModel MyDualAlternator;

	public override BlockModel Model
	{
		get { return MyDualAlternator; }
		set { MyDualAlternator = value as DualAlternatorModel; }
	}

	public override void InitFromBlockModel(BlockModel bm)
	{
		MyDualAlternator = bm as DualAlternatorModel;
		base.InitFromBlockModel(bm);
	}
}
