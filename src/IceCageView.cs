/*
 * Ties an IceCageModel to the ContainerView base and exposes it through Model and LayeredBlock; a
 * model of another type becomes null through the as cast.
 */
using UnityEngine;

/// <summary>
/// Manager class for icecage object & behavior 
/// </summary>
public class IceCageView : ContainerView
{
	public IceCageModel MyIceCage;

	public override BlockModel Model
	{
		get
		{
			return MyIceCage;
		}
		set
		{
			MyIceCage = value as IceCageModel;
		}
	}

	protected override LayeredBlockModel LayeredBlock
	{
		get
		{
			return MyIceCage;
		}
	}

	public override void InitFromBlockModel(BlockModel model)
	{
		MyIceCage = model as IceCageModel;
		base.InitFromBlockModel(model);
	}
}
