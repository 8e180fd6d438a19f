
/*
 * Binds a FlanView to a MobileMetalRockModel, setting the typed field before base initialization
 * so that the Model and LayeredBlock overrides already return it during that call.
 */
namespace Match3
{
	public class MobileMetalRockView : FlanView
	{	
		public MobileMetalRockModel MyMobileMetalRock;

		public override BlockModel Model
		{
			get { return MyMobileMetalRock; }
			set { MyMobileMetalRock = value as MobileMetalRockModel; }
		}

		protected override LayeredBlockModel LayeredBlock
		{
			get {return MyMobileMetalRock;}
		}

		public override void InitFromBlockModel (BlockModel model)
		{
			MyMobileMetalRock = model as MobileMetalRockModel;
			base.InitFromBlockModel (model);
		}
	}
}
