
/*
 * Binds a ContainerView to a MovingContainerModel, setting the typed field before base
 * initialization so the Model and LayeredBlock overrides return it.
 */
namespace Match3
{
	public class MovingContainerView : ContainerView
	{
		public MovingContainerModel MyMovingContainer;

		public override BlockModel Model
		{
			get { return MyMovingContainer; }
			set { MyMovingContainer = value as MovingContainerModel; }
		}

		protected override LayeredBlockModel LayeredBlock
		{
			get {return MyMovingContainer;}
		}

		public override void InitFromBlockModel (BlockModel bm)
		{
			MyMovingContainer = bm as MovingContainerModel;
			base.InitFromBlockModel (bm);
		}
	}
}
