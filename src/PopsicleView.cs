/// <summary>
/// The view of a popsicle ("popsicle"), the piece under ice collected once its tiles are free, which holds
/// its model for the piece table and leaves the board when its model is collected.
/// </summary>
public class PopsicleView : BlockView
{
	public PopsicleModel MyPopsicle;

	public override BlockModel Model
	{
		get { return MyPopsicle; }
		set { MyPopsicle = value as PopsicleModel; }
	}

	public override void InitFromBlockModel(BlockModel bm)
	{
		MyPopsicle = bm as PopsicleModel;
		base.InitFromBlockModel(bm);
	}

	public override void RegisterForEvents()
	{
		base.RegisterForEvents();
		if (MyPopsicle != null)
		{
			MyPopsicle.RegisterForCollectEvent(collect);
		}
	}

	public override void UnregisterForEvents()
	{
		if (MyPopsicle != null)
		{
			MyPopsicle.UnregisterForCollectEvent(collect);
		}
		base.UnregisterForEvents();
	}

	private void collect()
	{
		Break(0f);
	}
}
