/// <summary>
/// The view of a vine, the container that locks its tile's piece and spreads over waffles; the vine
/// piece ("vine") holds its model, so BoardModel's GetBlockModel("vine") gives a VineModel.
/// </summary>
public class VineView : ContainerView
{
	public VineModel MyVine;

	public override BlockModel Model
	{
		get { return MyVine; }
		set { MyVine = value as VineModel; }
	}

	protected override LayeredBlockModel LayeredBlock
	{
		get { return MyVine; }
	}

	public override void InitFromBlockModel(BlockModel bm)
	{
		MyVine = bm as VineModel;
		base.InitFromBlockModel(bm);
	}
}
