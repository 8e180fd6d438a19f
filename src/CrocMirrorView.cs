/*
 * Shows the mirrored crocodile form of the hippo-style large obstacle view. One CrocMirrorModel
 * serves as its block, layered block and large obstacle model. The creature is placed by the
 * obstacle's facing, and its idle, emerge, underwater, shake and submerge particle effects come
 * from the mirror-specific entries in ParticleManager.
 */
using UnityEngine;

public class CrocMirrorView : HippoView
{
	public CrocMirrorModel MyCrocModel;
	
	public CrocMirrorView()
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
			MyCrocModel = value as CrocMirrorModel;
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
		// The model is stored before the base call so that Model, LayeredBlock and LargeObstacle
		// already return it during base initialisation.
		MyCrocModel = bm as CrocMirrorModel;
		
		base.InitFromBlockModel (bm);
	}
	
	protected override string GetAnimalName()
	{
		return "crocodile_mirror";
	}
	
	/// <summary>
	/// MyCreature is used without a null check, so it must exist before this runs.
	/// </summary>
	protected override void setPos(float z)
	{
		// The local offset depends on facing: UP puts the creature at (-0.5, -1), LEFT at (0,
		// -0.5), RIGHT at (-1, -0.5) and DOWN at (-0.5, 0). Any other direction keeps the previous
		// local position. Afterwards only the world z is replaced with the given depth.
		Transform t = MyCreature.transform;
		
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
			// The idle effect is kept in _idleEffect, unlike the other effects here, so the base
			// view can reach it later. After spawning, its pose is copied from the creature.
			_idleEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.CrocMirrorIdleEffect, MyCreature.transform.position, new Quaternion());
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
			// The effect spawns 1.5 units lower on z, but the lines below then move it back onto
			// the creature's position and rotation.
			pos.z -= 1.5f;
			
			EffectController ed = ParticleManager.instance.CreateEffect(ParticleManager.instance.CrocMirrorEmergeEffect, pos, new Quaternion());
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
			ed = ParticleManager.instance.CreateEffect(ParticleManager.instance.CrocMirrorUnderwaterEffect, MyCreature.transform.position, new Quaternion());
			if(ed != null)
			{
				// The effect is parented to the creature with a zero local offset, so it follows
				// the creature while submerged. The result is null when there is no creature or no
				// effect.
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
			EffectController ed = ParticleManager.instance.CreateEffect(ParticleManager.instance.CrocMirrorShakeEffect, MyCreature.transform.position, new Quaternion());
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
			EffectController ed = ParticleManager.instance.CreateEffect(ParticleManager.instance.CrocMirrorSubmergeEffect, MyCreature.transform.position, new Quaternion());
			if(ed != null)
			{
				ed.transform.position = MyCreature.transform.position;
				ed.transform.rotation = MyCreature.transform.rotation;
			}
		}
	}
}
