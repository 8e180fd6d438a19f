/*
 * Exposes a GatewayModel to ContainerView through Model and LayeredBlock; a model of another type
 * leaves MyGateway null.
 */
using UnityEngine;

public class GatewayView : ContainerView
{
	public GatewayModel MyGateway;

	public override BlockModel Model
	{
		get {
			return MyGateway;
		}
		set {
			MyGateway = value as GatewayModel;
		}
	}
	protected override LayeredBlockModel LayeredBlock
	{
		get{ return MyGateway; }
	}

	public override void InitFromBlockModel(BlockModel model) 
	{
		MyGateway = model as GatewayModel;

		base.InitFromBlockModel(model);
	}
}
