/*
 * Booster sequence in which the animal jumps to a target cell, celebrates there with an ice effect
 * plus light and warp effects, then jumps away and destroys the controller. Init sets the target,
 * with z placed 15 below the "Booster" sprite layer offset, and prepares the animal. start queues
 * six steps in an ActionSequence and runs the first. The ice instance is created in celebrate and
 * removed in jumpAway.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IceChamberController : BoosterSequence
{
	private const float ICE_CHAMBER_OFFSET = -15f;

	public GameObject _iceEffect;

	private GameObject iceEffect;

	public void Init(Vector3 targetPos)
	{
		// For example, a layer offset of 0 puts the target at z = −15.
		_targetPosition = new Vector3(targetPos.x, targetPos.y, BoardUtil.GetSpriteLayerOffset("Booster") - 15f);
		initAnimal();
	}

	protected override void initAnimal()
	{
		base.initAnimal();
		// Moves the whole animal hierarchy onto the UI layer.
		Util.SetLayerAll(AnimalRoot, LayerMask.NameToLayer("UI"));
	}

	protected override void start()
	{
		IceChamberController iceChamberController = this;
		List<System.Action> list = new List<System.Action>();
		list.Add(anticipateJump);
		list.Add(jumpTo);
		list.Add(followThrough);
		list.Add(celebrate);
		list.Add(jumpAway);
		list.Add(end);
		iceChamberController._actionSequence = new ActionSequence(list);
		_actionSequence.Next();
	}

	protected override void celebrate()
	{
		base.celebrate();
		if (_iceEffect != null)
		{
			iceEffect = UnityEngine.Object.Instantiate(_iceEffect);
			if (iceEffect != null)
			{
				// The ice effect is placed 30 units lower on z than the target.
				iceEffect.transform.position = new Vector3(_targetPosition.x, _targetPosition.y, _targetPosition.z - 30f);
			}
		}
		// Light and warp reuse the line breaker values from the board config.
		float fieldLightIntensity = GameConfig.instance.Board.LineBreakerLightIntensity;
		float fieldLightRange = GameConfig.instance.Board.LineBreakerLightRange;
		float fieldLightDuration = GameConfig.instance.Board.LineBreakerLightDuration;
		ParticleManager.instance.SetUpLightFX(_targetPosition, fieldLightIntensity, fieldLightRange, fieldLightDuration, 0f);
		float lineBreakerWarpIntensity = GameConfig.instance.Board.LineBreakerWarpIntensity;
		float lineBreakerWarpRange = GameConfig.instance.Board.LineBreakerWarpRange;
		float lineBreakerWarpDuration = GameConfig.instance.Board.LineBreakerWarpDuration;
		ParticleManager.instance.SetUpWarpFX(_targetPosition, lineBreakerWarpIntensity, lineBreakerWarpRange, lineBreakerWarpDuration, 0f);
	}

	protected override void jumpAway()
	{
		base.jumpAway();
		if (iceEffect != null)
		{
			UnityEngine.Object.Destroy(iceEffect);
		}
	}

	protected override void end()
	{
		base.end();
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
