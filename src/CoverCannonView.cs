/*
 * Displays a cover cannon block: its sprite tint follows the model's tick count and its scale
 * follows the break count. Setup binds the model, resets ticks to 3, and subscribes to the tick
 * and fire events. DestroyBlock unsubscribes before the base teardown.
 */
using UnityEngine;

public class CoverCannonView : LayeredBlockView
{
	public CoverCannonModel MyCoverCannonModel;
	
	public CoverCannonView()
	{
	}
	
	public override BlockModel Model
	{
		get
		{
			return MyCoverCannonModel;
		}
		set
		{
			MyCoverCannonModel = value as CoverCannonModel;
		}
	}
	
	protected override LayeredBlockModel LayeredBlock
	{
		get
		{
			return MyCoverCannonModel;
		}
	}
	
	public override void InitFromBlockModel (BlockModel model)
	{
		MyCoverCannonModel = model as CoverCannonModel;
		
		base.InitFromBlockModel (model);
		
		// Ticks is set after base setup, so the first refresh below always shows blue.
		MyCoverCannonModel.Ticks = 3;
		
		MyCoverCannonModel.UpdateTicks.Register(onTicksChanged);
		MyCoverCannonModel.FireEvent.Register(onFire);
		
		onTicksChanged();
	}
	
	void onTicksChanged()
	{
		if(MyCoverCannonModel != null)
		{
			Color c = Color.white;
			
			// 3 is blue, 2 magenta, 1 red; any other count, 0 included, leaves white.
			switch(MyCoverCannonModel.Ticks)
			{
			case 3: c = Color.blue; break;
			case 2: c = Color.magenta; break;
			case 1: c = Color.red; break;
			}
			
			updateColor(c);
		}
	}
	
	void updateColor(Color c)
	{
		SetSpriteColor(c);
	}
	
	void onFire()
	{
		onTicksChanged();
	}
	
	public override void SetSpriteForBreaks()
	{
		if(MyCoverCannonModel != null)
		{
			// A third of full size per break: 3 breaks gives 0.99, 1 gives 0.33, and 0 shrinks the
			// block to nothing.
			transform.localScale = Vector3.one * ((float)MyCoverCannonModel.Breaks * 0.33f);
		}
	}
	
	public override void DestroyBlock ()
	{
		if(MyCoverCannonModel != null)
		{
			MyCoverCannonModel.UpdateTicks.UnRegister(onTicksChanged);
			MyCoverCannonModel.FireEvent.UnRegister(onFire);
		}
		
		base.DestroyBlock ();
	}
}
