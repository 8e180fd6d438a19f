/*
 * Drives the plain crocodile large obstacle on top of the hippo view, with CrocModel serving as
 * its block, layered block and large obstacle model. It positions the creature from the obstacle
 * direction and spawns crocodile-specific particle effects from ParticleManager for idling,
 * emerging, staying underwater, shaking and submerging.
 */
using UnityEngine;

public class CrocView : HippoView
{
	public CrocModel MyCrocModel;

	public CrocView()
	{
	}

	public override BlockModel Model
	{
		get
		{
			return MyCrocModel;
		}
		set
		{
			MyCrocModel = value as CrocModel;
		}
	}

	protected override LayeredBlockModel LayeredBlock
	{
		get
		{
			return MyCrocModel;
		}
	}

	protected override LargeObstacleModel LargeObstacle
	{
		get
		{
			return MyCrocModel;
		}
	}

	public override void InitFromBlockModel (BlockModel bm)
	{
		// The model is assigned first so the overridden properties return it while the base
		// initialisation runs.
		MyCrocModel = bm as CrocModel;

		base.InitFromBlockModel (bm);
	}

	protected override string GetAnimalName()
	{
		return "crocodile";
	}

	/// <summary>
	/// This needs MyCreature to be non-null, because it is dereferenced straight away.
	/// </summary>
	protected override void setPos(float z)
	{
		Transform t = MyCreature.transform;

		// Each facing has a fixed local offset, for example LEFT gives (0, -0.5) and RIGHT gives
		// (-1, -0.5). Any unlisted direction leaves the local position as it was. The final line
		// then forces the world z to the requested depth.
		if(LargeObstacle.Direction == BoardModel.Direction.UP)
		{
			t.localPosition = new Vector3(-0.5f, -1f, 0f);
		}
		else if(LargeObstacle.Direction == BoardModel.Direction.LEFT)
		{
			t.localPosition = new Vector3(0f, -0.5f, 0f);
		}
		else if(LargeObstacle.Direction == BoardModel.Direction.RIGHT)
		{
			t.localPosition = new Vector3(-1f, -0.5f, 0f);
		}
		else if(LargeObstacle.Direction == BoardModel.Direction.DOWN)
		{
			t.localPosition = new Vector3(-0.5f, 0f, 0f);
		}

		t.position = new Vector3(t.position.x, t.position.y, z);
	}

	protected override void CreateIdleEffect()
	{
		if(MyCreature != null)
		{
			// The effect is stored in the inherited _idleEffect field rather than a local, then
			// aligned to the creature's position and rotation.
			_idleEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.CrocIdleEffect, MyCreature.transform.position, new Quaternion());
			if(_idleEffect != null)
			{
				_idleEffect.transform.position = MyCreature.transform.position;
				_idleEffect.transform.rotation = MyCreature.transform.rotation;
			}
		}
	}

	protected override void CreateEmergeEffect()
	{
		if(MyCreature != null)
		{
			Vector3 pos = MyCreature.transform.position;
			// The spawn point sits 1.5 units lower on z, yet the effect is reset to the creature's
			// exact position right after it is created.
			pos.z -= 1.5f;
			
			EffectController ed = ParticleManager.instance.CreateEffect(ParticleManager.instance.CrocEmergeEffect, pos, new Quaternion());
			if(ed != null)
			{
				ed.transform.position = MyCreature.transform.position;
				ed.transform.rotation = MyCreature.transform.rotation;
			}
		}
	}

	protected override EffectController CreateUnderwaterEffect()
	{
		EffectController ed = null;

		if(MyCreature != null)
		{
			ed = ParticleManager.instance.CreateEffect(ParticleManager.instance.CrocUnderwaterEffect, MyCreature.transform.position, new Quaternion());
			if(ed != null)
			{
				// Parenting at zero local offset and identity rotation keeps the effect attached
				// to the creature. The caller receives it, or null if no creature or effect
				// exists.
				ed.transform.SetParent(MyCreature.transform);
				ed.transform.localPosition = Vector3.zero;
				ed.transform.localRotation = Quaternion.identity;
			}
		}
		
		return ed;
	}

	protected override void CreateShakeEffect()
	{
		if(MyCreature != null)
		{
			EffectController ed = ParticleManager.instance.CreateEffect(ParticleManager.instance.CrocShakeEffect, MyCreature.transform.position, new Quaternion());
			if(ed != null)
			{
				ed.transform.position = MyCreature.transform.position;
				ed.transform.rotation = MyCreature.transform.rotation;
			}
		}
	}

	protected override void CreateSubmergeEffect()
	{
		if(MyCreature != null)
		{
			EffectController ed = ParticleManager.instance.CreateEffect(ParticleManager.instance.CrocSubmergeEffect, MyCreature.transform.position, new Quaternion());
			if(ed != null)
			{
				ed.transform.position = MyCreature.transform.position;
				ed.transform.rotation = MyCreature.transform.rotation;
			}
		}
	}
}
