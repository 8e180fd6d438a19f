/*
 * Plays an animal booster animation in which the animal charges, leaps to the first destination
 * tile, hops along a list of jump records and then jumps off screen, after which the object
 * destroys itself. Init stores the jump list and aims the base sequence at the first destination
 * tile. start then runs anticipateJump, jumpTo, followThrough, main and end in order through an
 * ActionSequence, with the shown steps scheduling the next one by a LeanTween delayed call. main
 * adds up the time of every hop and the off-screen jump so that end waits for all of them. Trail
 * effects made along the way are collected and destroyed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class OutOfMovesBoosterSequence : BoosterSequence
{
	#region Variables

	[SerializeField]
	private GameObject AnimalRotation;

	[SerializeField]
	private Vector3 LeftRotation;

	[SerializeField]
	private Vector3 RightRotation;

	/// <summary>
	/// Jump records in hop order: element 0's destination becomes the initial target, and the last
	/// element's destination is where the off-screen jump starts.
	/// </summary>
	private List<BoardModel.BoosterRainbowJumpData> _jumpDataList;

	/// <summary>
	/// Every trail made by createTrailEffect is kept here so OnDestroy can remove it, even after it
	/// has been reparented away from the animal.
	/// </summary>
	List<EffectController> _trailEffects = new List<EffectController>();

	/// <summary>
	/// Created once in anticipateJump, where the null check prevents a second copy, and stopped in
	/// jumpTo.
	/// </summary>
	EffectController _chargeEffect = null;

	/// <summary>
	/// These offsets are added to the "Booster" sprite layer offset; BOOSTER_OFFSET + ANIMAL_OFFSET
	/// gives -80 for the animal's z.
	/// </summary>
	const float BOOSTER_OFFSET = -75.0f;
	const float CAGE_OFFSET = -1.0f;
	const float ANIMAL_OFFSET = -5.0f;

	#endregion //Variables

	#region Init

	/// <summary>
	/// If the list is null or empty, or the first destination has no tile view, no target is set,
	/// but initAnimal still runs.
	/// </summary>
	public void Init(List<BoardModel.BoosterRainbowJumpData> jumpDataList)
	{
		_jumpDataList = jumpDataList;

		if((_jumpDataList != null) && (_jumpDataList.Count > 0))
		{
			TileModel targetTile = _jumpDataList[0].destinationTile;
			if(targetTile != null)
			{
				TileView tileView = BoardUtil.BoardView.GetTile(targetTile.X, targetTile.Y);
				if (tileView != null)
				{
					_targetTile = tileView;
					setTargetPosition(tileView.transform.position);
				}
			}
		}

		initAnimal();
	}
	
	protected override void start()
	{
		// The order of this list is the order of the sequence, and each step advances it by
		// calling Next.
		_actionSequence = new ActionSequence(new List<System.Action> {
			anticipateJump,
			jumpTo,
			followThrough,
			main,
			end
		});
		
		_actionSequence.Next();
	}

	#endregion //Init

	protected override void jumpTo() 
	{
		if (_chargeEffect != null) {
			_chargeEffect.StopEffect ();
		}
		
		if (AnimalRoot != null)
		{
			ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterAnimalChargeEndEffect, AnimalRoot.transform.position, default(Quaternion));
		}

		// The trail lives for the jump time minus the anticipation already played, e.g. 1.0 - 0.3
		// = 0.7 s. It is then moved onto this object so it stays behind instead of following the
		// animal; `this != null` guards against the object having been destroyed first.
		float duration = GameConfig.instance.Board.BoosterSequenceJumpDuration-GameConfig.instance.Board.BoosterSequenceAnticipationDuration;
		EffectController trailEffect = createTrailEffect(ParticleManager.instance.BoosterAnimalTrailEffect, duration);
		LeanTween.delayedCall(gameObject, duration, ()=>{
			if(this != null && trailEffect != null)
			{
				trailEffect.transform.SetParent(gameObject.transform);
			}
		});
		
		base.jumpTo();
	}

	protected override void anticipateJump() 
	{
		float duration = GameConfig.instance.Board.BoosterAnimalChargeDuration;
		playAnimation(AnimalConfig.instance.BreakerCelebrate, duration);
		
		if(AnimalRoot != null && _chargeEffect == null)
		{
			_chargeEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.BoosterAnimalChargeEffect, AnimalRoot.transform.position, default(Quaternion));
		}

		// The animal turns to 310 degrees over the first half of the charge and back to 130 over
		// the second half, and the sequence advances when the charge ends.
		Vector3 startRotationOffset = new Vector3(0.0f, 130.0f, 0.0f);
		Vector3 endRotationOffset = new Vector3(0.0f, 310.0f, 0.0f);
		LeanTween.rotateLocal(AnimalRoot, endRotationOffset, duration*0.5f);
		LeanTween.rotateLocal(AnimalRoot, startRotationOffset, duration*0.5f).setDelay(duration*0.5f);
		LeanTween.delayedCall(gameObject, duration, _actionSequence.Next);
	}

	protected override void followThrough() 
	{
        SoundManager.PlaySFX("parakeet_land");
        SoundManager.PlaySFX("rainbow_booster_land1");
        float duration = GameConfig.instance.Board.BoosterSequencFollowThroughDuration;
		playAnimation(AnimalConfig.instance.BreakerJumpFollowThrough, duration);
		
		// Over the follow-through the animal turns to face 240 degrees while the landing impact
		// plays at the target position.
		Vector3 rotationOffset = new Vector3(0.0f, 240.0f, 0.0f);
		LeanTween.rotateLocal(AnimalRoot, rotationOffset, duration);

		CreateLandingImpactEffect(ParticleManager.instance.BoosterSingleLandEffect, _targetPosition, 0.5f, 1.0f);
		LeanTween.delayedCall(gameObject, duration, _actionSequence.Next);
	}

	protected override void main() 
	{
		if (AnimalRoot != null)
		{
			// Puts the animal at the booster layer depth minus 80, so hops and the final jump all
			// happen at one z.
			float zOffset = BoardUtil.GetSpriteLayerOffset("Booster") + BOOSTER_OFFSET + ANIMAL_OFFSET;
			AnimalRoot.transform.position = new Vector3(AnimalRoot.transform.position.x, AnimalRoot.transform.position.y, zOffset);
		}

		// The model is moved under the AnimalRotation pivot, so the facing of each hop is tweened
		// on the pivot while AnimalRoot carries the position.
		if(_animal != null && AnimalRotation != null)
		{
			Util.SetLayerAll(_animal, LayerMask.NameToLayer("Board"));
			_animal.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
			_animal.transform.SetParent(AnimalRotation.transform);
		}

		// PlayJumping returns the total time of all hops, and that is passed as the start delay of
		// the off-screen jump. The sum of the two is when the sequence may end.
		float startJumpDelay = PlayJumping();
		float offscreenJumpDelay = PlayOffscreenJump(startJumpDelay);

		LeanTween.delayedCall(gameObject, startJumpDelay+offscreenJumpDelay, _actionSequence.Next);
	}

	#region Moving

	/// <summary>
	/// All hops are scheduled at once with growing delays instead of being chained. The returned
	/// jumpDelay is the sum of each hop's anticipation plus its duration, or 0 if the animal, pivot
	/// or list is missing.
	/// </summary>
	private float PlayJumping(float delay = 0.0f)
	{
		float jumpDelay = 0.0f;
		if (_animal != null && AnimalRotation != null && _jumpDataList != null && _jumpDataList.Count > 0)
		{
			// The total time of all hops sets how long each trail stays visible.
			float totalJumpDuration = 0.0f;
			foreach(BoardModel.BoosterRainbowJumpData jumpData in _jumpDataList)
			{
				totalJumpDuration += jumpData.jumpDuration;
			}

			_thisAnimation.Stop();
			// The animal starts facing left; each hop then turns it toward its destination.
			AnimalRotation.transform.localRotation = Quaternion.Euler(LeftRotation);
			float sortingOffset = 0.0f;
			for (int i = 0; i < _jumpDataList.Count; i++)
			{
				TileModel sourceTile = _jumpDataList[i].sourceTile;
				TileModel destTile = _jumpDataList[i].destinationTile;
				if(sourceTile != null && destTile != null)
				{
					TileView sourceTileView = BoardUtil.BoardView.GetTile(sourceTile.X, sourceTile.Y);
					TileView destTileView = BoardUtil.BoardView.GetTile(destTile.X, destTile.Y);
					
					if (sourceTileView != null && destTileView != null)
					{
						Vector3 sourcePosition = sourceTileView.transform.position;
						Vector3 destPosition = destTileView.transform.position;

						Vector3 rotation = Vector3.zero;
						// Destinations to the right use RightRotation; destinations to the left or
						// straight above or below use LeftRotation.
						if(sourcePosition.x < destPosition.x)
						{
							rotation = RightRotation;
						}
						else
						{
							rotation = LeftRotation;
						}
						
						float jumpDuration = _jumpDataList[i].jumpDuration;
						float jumpHeight = _jumpDataList[i].jumpHeight;

						if (_thisAnimation != null)
						{
							if (_thisAnimation[AnimalConfig.instance.BreakerJumpLoop] != null)
							{
								float anticipationOffset = GameConfig.instance.Board.BoosterRainbowAnticipationOffset;
								// anticipationTime is the share of the jump-loop clip spent before
								// takeoff. With an offset of 0.1 s, a 1.0 s clip and a 0.5 s hop,
								// that gives 0.1 and an anticipation of 0.05 s, and the turn takes
								// twice that long.
								float anticipationTime =  anticipationOffset / _thisAnimation[AnimalConfig.instance.BreakerJumpLoop].length;
								float anticipationDuration = jumpDuration * anticipationTime;
								LeanTween.rotateLocal(AnimalRotation, rotation, anticipationDuration*2.0f).setDelay(delay+jumpDelay);
								jumpDelay += anticipationDuration;
								float zOffset = BoardUtil.GetSpriteLayerOffset("Booster") + BOOSTER_OFFSET + ANIMAL_OFFSET;
								Vector3 customDestPos = new Vector3 (destPosition.x, destPosition.y, zOffset);
								// The trail covers the time left in the whole run plus 0.1 per
								// earlier hop. With hops of 0.5 s, 0.5 s and 0.5 s and 0.05 s
								// anticipation, the second hop gets 1.5 - 0.6 + 0.1 = 1.0.
								float trailDuration = totalJumpDuration-jumpDelay+sortingOffset;
								// A non-null Blocks[1] on the destination makes the landing use
								// the stomp effect instead of the normal impact.
								if(destTile.Blocks[1] == null)
								{
									JumpAnimal(customDestPos, jumpDuration, jumpHeight, delay + jumpDelay, trailDuration);
								}
								else
								{
									JumpAnimal(customDestPos, jumpDuration, jumpHeight, delay + jumpDelay, trailDuration, false, true);
								}
								float defaultScale = GameConfig.instance.Board.BoosterRainbowDefaultAnimalScale;
								// The scale tween runs for the part of the hop after anticipation,
								// easing the animal to its default size.
								LeanTween.scale(AnimalRotation, Vector3.one*defaultScale, jumpDuration-anticipationDuration).setDelay(delay+jumpDelay+anticipationDuration).setEase(LeanTweenType.easeOutSine);
								jumpDelay += jumpDuration;

								sortingOffset += 0.1f;
							}
							else
							{
								Log.Error(this, "Animation not found " + AnimalConfig.instance.BreakerJumpLoop);
							}
						}
					}
				}
			}
		}

		return jumpDelay;
	}

	/// <summary>
	/// Sends the animal from the last hop's tile to the configured off-screen point. The configured
	/// duration is returned even if nothing could be scheduled, so main's wait does not depend on
	/// it.
	/// </summary>
	private float PlayOffscreenJump(float delay)
	{
		float duration = GameConfig.instance.Board.BoosterRainbowEndingJumpDuration;
		float jumpHeight = 2.0f;

		if(_targetTile != null)
		{
			// With an empty jump list this falls back to the target tile.
			TileModel endJumpPosition = _targetTile.MyTileModel;
			if(_jumpDataList != null && _jumpDataList.Count > 0)
			{
				endJumpPosition = _jumpDataList[_jumpDataList.Count-1].destinationTile;
			}

			if(endJumpPosition != null)
			{
				TileView endTileView = BoardUtil.BoardView.GetTile(endJumpPosition.X, endJumpPosition.Y);

				if (endTileView != null && _thisAnimation != null)
				{
					if (_thisAnimation[AnimalConfig.instance.BreakerJumpLoop] != null)
					{
						float anticipationOffset = GameConfig.instance.Board.BoosterRainbowAnticipationOffset;
						float anticipationTime =  anticipationOffset / _thisAnimation[AnimalConfig.instance.BreakerJumpLoop].length;
						float length = duration * anticipationTime;
						
						LeanTween.rotateLocal(AnimalRotation, LeftRotation, length).setDelay(delay);
						
						// JumpAnimal adds the same anticipation length back onto the movement
						// delay, so the move off screen starts exactly at delay, right after the
						// last hop.
						float destDelay = delay - length;
						
						Vector3 additionalOffset = Vector3.zero;
						if(endTileView.transform.position.x < 0)
						{
							additionalOffset.x = endTileView.transform.position.x*0.2f;
						}
						
						if(endTileView.transform.position.y > 0)
						{
							additionalOffset.y = endTileView.transform.position.y*0.2f;
						}

						float zOffset = BoardUtil.GetSpriteLayerOffset("Booster") + BOOSTER_OFFSET + ANIMAL_OFFSET;
						Vector3 customDestPos = GameConfig.instance.Board.BoosterJumpOffScreenPosition + new Vector3(0.0f, 0.0f, zOffset);
						// isLast suppresses the landing sound, since this landing is off screen.
						JumpAnimal(customDestPos, duration, jumpHeight, destDelay, duration, true);
						Vector3 defaultScale = Vector3.one * GameConfig.instance.Board.BoosterSequenceJumpAwayAnimalScale;
						LeanTween.scale(AnimalRoot, defaultScale, duration).setDelay(delay);
					}
					else
					{
						Log.Error(this, "Animation not found" + AnimalConfig.instance.BreakerJumpLoop);
					}
				}
			}
		}
		
		return duration;
	}

	/// <summary>
	/// Timeline of one hop: at delay the jump sound and loop animation start, and after the
	/// anticipation the trail appears and the move begins. The move lasts duration minus two
	/// anticipations, e.g. 0.5 - 2 × 0.05 = 0.4 s, and when it ends the impact effect plays at
	/// destination.
	/// </summary>
	private void JumpAnimal (Vector3 destination, float duration, float height, float delay, float trailDuration = 0.0f, bool isLast = false, bool stun = false)
	{
		if (_thisAnimation != null)
		{
			if (_thisAnimation[AnimalConfig.instance.BreakerJumpLoop] != null)
			{
				float anticipationOffset = GameConfig.instance.Board.BoosterRainbowAnticipationOffset;
				float anticipationTime =  anticipationOffset / _thisAnimation[AnimalConfig.instance.BreakerJumpLoop].length;
				float anticipationDuration = duration * anticipationTime;
				float movingDuration = duration-(anticipationDuration*2.0f);

				// Written by the trail callback and read by the landing callback. The trail is
				// created at delay plus anticipation, before the landing time, so the landing
				// normally sees it.
				EffectController trailEffect = null;

				LeanTween.delayedCall(_animal, delay, () => {
					SoundManager.PlaySFX("rainbow_booster_jump");
					playAnimation(AnimalConfig.instance.BreakerJumpLoop, duration);
					LeanTween.delayedCall(gameObject, anticipationDuration, ()=>{
						trailEffect = createTrailEffect(ParticleManager.instance.BoosterAnimalTrailEffect, trailDuration);
					});
				});
					
				if(AnimalRoot != null)
				{
					LeanTween.move(AnimalRoot, destination, movingDuration).setDelay(delay+anticipationDuration).setOnComplete(()=>{
						if(!isLast)
						{
                            SoundManager.PlaySFX("rainbow_booster_land1");
                        }
					});
				}
				
				if(_animal != null)
				{
					// The animal rises to the local height over half the move and comes back down
					// over the other half, so the peak is reached mid-move.
					LeanTween.moveLocalY(_animal, height, movingDuration*0.5f).setDelay(delay+anticipationDuration).setLoopPingPong().setRepeat(2).setEase(LeanTweenType.easeOutQuad);
				}
				
				LeanTween.delayedCall(gameObject, delay+anticipationDuration+movingDuration, ()=>{
					EffectData ed = ParticleManager.instance.BoosterAnimalImpactEffect;
					if(stun)
					{
						ed = ParticleManager.instance.IceChamberStompEffect;
					}
					CreateLandingImpactEffect(ed, destination, 0.5f, 1.0f);
					if(trailEffect != null)
					{
						// Moving the trail off the animal leaves the streak in place while the
						// animal goes on to the next hop.
						trailEffect.transform.SetParent(gameObject.transform);
					}
				});
			}
			else
			{
				Log.Error(this, "Animation not found " + AnimalConfig.instance.BreakerJumpLoop);
			}
		}
	}

	#endregion //Moving

	#region Particles / Effects / Rotation

	/// <summary>
	/// The trail is attached 0.25 above the animal. TrailRenderer time is set so the streak lasts
	/// trailDuration, and trailIndex, if given, raises each renderer's sorting order.
	/// </summary>
	EffectController createTrailEffect(EffectData trailEffectData, float trailDuration, int trailIndex = 0)
	{
		EffectController trailEffect = ParticleManager.instance.CreateEffect(trailEffectData, _animal.transform.position, default(Quaternion));

		if(trailEffect != null && _animal != null)
		{
			trailEffect.transform.SetParent(_animal.transform);
			trailEffect.transform.localPosition = Vector3.zero + new Vector3(0.0f, 0.25f, 0.0f);

			TrailRenderer[] trails = trailEffect.GetComponentsInChildren<TrailRenderer>();
			foreach(TrailRenderer trail in trails)
			{
				trail.time = trailDuration;

				RendererSortingSettings rendererSortingSettings = trail.GetComponent<RendererSortingSettings>();
				if(rendererSortingSettings != null)
				{
					rendererSortingSettings.SortingOrder += trailIndex;
					rendererSortingSettings.SetSorting(rendererSortingSettings.LayerName, rendererSortingSettings.SortingOrder);
				}
				
			}

			// Kept for OnDestroy, because trails may be reparented onto this object and outlive
			// the animal.
			_trailEffects.Add(trailEffect);
		}

		return trailEffect;
	}
	
	#endregion //Particles / Effects / Rotation

	#region End and delete
	
	protected override void end()
	{
		base.end();
		// Destroying the object runs OnDestroy, which removes trails and cancels the pivot's
		// tweens.
		Destroy(gameObject);
	}

	public override void OnDestroy()
	{
		if (_trailEffects != null)
		{
			foreach (EffectController effect in _trailEffects)
			{
				if (effect != null)
				{
					Destroy(effect.gameObject);
				}
			}
			_trailEffects.Clear ();
		}

		if(AnimalRotation != null)
		{
			// Stops pending rotation and scale tweens on the pivot so they do not keep running on
			// a destroyed sequence.
			LeanTween.cancel(AnimalRotation);
		}

		base.OnDestroy();
	}
	
	#endregion
}
