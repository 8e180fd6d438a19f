/*
 * Block view for a conveyor. It picks a sprite by conveyor type, disables its 2D collider and
 * registers for events. It can also rotate to show its direction or return its arrow child to the
 * pool.
 */
using UnityEngine;

public class ConveyorView : BlockView
{
	public ConveyorModel MyConveyorModel;

	public override BlockModel Model
	{
		get
		{
			return MyConveyorModel;
		}
		set
		{
			MyConveyorModel = value as ConveyorModel;
		}
	}

	public void InitFromConveyorModel(ConveyorModel cm)
	{
		MyConveyorModel = cm;
		setSprite();
		GetComponent<Collider2D>().enabled = false;
		RegisterForEvents();
	}

	private void setSprite()
	{
		// The conveyor type's integer value indexes SpritesFromAtlas; types past the array's end
		// keep the current sprite.
		if(this.SpritesFromAtlas != null && this.SpritesFromAtlas.Length > 0 && (int)this.MyConveyorModel.MyConveyorType < this.SpritesFromAtlas.Length)
		{
			this.SetSprite(this.SpritesFromAtlas[(int)this.MyConveyorModel.MyConveyorType] as Sprite);
		}
	}

	public void ShowDirectionArrow()
	{
		ConveyorModel cm = MyConveyorModel;
		if(cm != null)
		{
			// Rotate is relative to the current rotation, so each call turns the view again; for
			// example, RIGHT adds 90 degrees about z, and directions not listed add nothing.
			if(cm.Direction == BoardModel.Direction.RIGHT)
			{
				transform.Rotate(new Vector3(0f,0f,90f));
			}
			else if(cm.Direction == BoardModel.Direction.DOWN)
			{
				transform.Rotate(new Vector3(0f,0f,-90f));
			}
			else if(cm.Direction == BoardModel.Direction.LEFT)
			{
				transform.Rotate(new Vector3(0f,0f,180f));
			}
		}
	}

	public void RemoveDirectionArrow()
	{
		// The arrow child is found by tag and returned to its pool; without a PoolObject nothing
		// happens.
		GameObject arrow = Util.FindChildByTag(gameObject, "conveyor_arrow");
		if(arrow != null)
		{
			PoolObject po = arrow.GetComponent<PoolObject>();
			if(po != null)
			{
				po.DespawnBlock();
			}
		}
	}

	public override void RegisterForEvents()
	{
		base.RegisterForEvents ();
	}

	public override void UnregisterForEvents()
	{
		base.UnregisterForEvents ();
	}
}
