
/*
 * Binds a ContainerView to an ObstacleCarrierModel, assigning the typed field before base
 * initialization so the Model and LayeredBlock overrides return it during that call.
 */
namespace Match3
{
	public class ObstacleCarrierView : ContainerView
	{
		[HideInSubClass]
		public ObstacleCarrierModel MyObstacleCarrier;

		public override BlockModel Model
		{
			get { return MyObstacleCarrier; }
			set { MyObstacleCarrier = value as ObstacleCarrierModel; }
		}

		protected override LayeredBlockModel LayeredBlock
		{
			get {return MyObstacleCarrier;}
		}

		public override void InitFromBlockModel (BlockModel model)
		{
			MyObstacleCarrier = model as ObstacleCarrierModel;
			base.InitFromBlockModel (model);
		}
	}
}
