/*
 * Drives the view of a metal-rock layered block: it binds a MetalRockModel, reacts to the model's
 * blocking event with a directional effect and a small nudge, and shakes and plays sounds when a
 * layer breaks or the block is destroyed. The nudge moves _childTransform, and tweenResetPosition
 * then eases _childSprite back to the origin. The layer-break shake is a rotation on _childSprite,
 * guarded by _layerBreakShakeTween so that only one shake runs at a time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Match3
{
	public class MetalRockView : LayeredBlockView
	{
		public MetalRockModel MyMetalRockModel;
		[SerializeField]
		public List<Transform> BlockerLocators;

		/// <summary>
		/// Non-null while a layer-break shake is running; clearShakeTween and DespawnBlock reset
		/// it.
		/// </summary>
		private LTDescr _layerBreakShakeTween;

		public override BlockModel Model
		{
			get { return MyMetalRockModel; }
			set { MyMetalRockModel = value as MetalRockModel; } 
		}

		public override void RegisterForEvents()
		{
			base.RegisterForEvents();
			if(Model != null)
			{
				Model.StationaryBlockBlockingEvent.Register(OnLineBreakerImpact);
			}
		}

		public override void UnregisterForEvents()
		{
			base.UnregisterForEvents();
			if(Model != null)
			{
				Model.StationaryBlockBlockingEvent.UnRegister(OnLineBreakerImpact);
			}
		}

		protected override LayeredBlockModel LayeredBlock
		{
			get {return MyMetalRockModel;}
		}

		public override void InitFromBlockModel (BlockModel bm)
		{
			MyMetalRockModel = bm as MetalRockModel;
			base.InitFromBlockModel (bm);
			// The collider is switched on every time the view is initialized.
			gameObject.GetComponent<Collider2D>().enabled = true;
		}

		/// <summary>
		/// Maps the impact to one of the evenly spaced locators. With 4 locators each sector is 90
		/// degrees, so a z angle of 180 gives RoundToInt(2) - 1 = 1, and an angle near 0 gives -1,
		/// which shows no effect.
		/// </summary>
		private void OnLineBreakerImpact(float delay, Vector3 impactDirection)
		{
			if (_childTransform != null) 
			{
				if (BlockerLocators != null) 
				{
					float angle;
					var rotation = Quaternion.FromToRotation (-impactDirection, Vector3.up);
					angle = rotation.eulerAngles.z;
					float blockerLocatorCount = 360;

					// An empty list keeps a 360-degree sector, and the range check below then
					// skips the effect.
					if(BlockerLocators.Count > 0)
					{
						blockerLocatorCount = 360f / BlockerLocators.Count;
					}

					int locIndex = Mathf.RoundToInt(angle / blockerLocatorCount) - 1;
					LeanTween.delayedCall(_childTransform.gameObject, delay, () =>
						{
							// The index is checked when the delayed call runs, against the list's
							// count at that time.
							if(locIndex >= 0 && locIndex < BlockerLocators.Count)
							{
								Transform loc = BlockerLocators[locIndex];
								if(loc != null)
								{
									ParticleManager.instance.CreateEffect(ParticleManager.instance.MetalRockBlockerEffect, loc.position, loc.rotation);
								}
							}
						});  
				}

				// After the same delay, nudges the child 0.03 units along the impact over 0.05 s,
				// then eases the sprite back over 0.08 s.
				LeanTween.moveLocal (_childTransform.gameObject, impactDirection * 0.03f, 0.05f).setEase (LeanTweenType.easeInQuad).setDelay (delay).setOnComplete (tweenResetPosition);
			}
		}

		private void playBreakImpactAnimation()
		{
			if(_childSprite != null)
			{
				// The integer Range excludes its upper bound, so this returns 0 or 1 and picks the
				// shake direction at even odds.
				int mulValue = UnityEngine.Random.Range(0, 2);
				float shakeAngle = 5.0f;
				if(mulValue == 0)
				{
					shakeAngle *= -1;
				}
				// A break during a running shake does not start a second rotation.
				if(_layerBreakShakeTween == null)
				{
					_layerBreakShakeTween = LeanTween.rotateAroundLocal(_childSprite.gameObject, Vector3.forward, shakeAngle, 0.4f).setEase(GameConfig.instance.Board.BlockHiderShakeCurve).setOnComplete(clearShakeTween);
				}
			}
		}

        protected override void breakLayer () 
        {
            SoundManager.PlaySFX ("break_stone_layer");
            playBreakImpactAnimation();
        }

		private void tweenResetPosition()
		{
			float shakeTime = 0.08f;

			if(_childSprite != null)
			{
				LeanTween.moveLocal(_childSprite.gameObject, Vector3.zero, shakeTime).setEase(LeanTweenType.easeInOutSine);
			}
		}

		private void resetPosition()
		{
			if(_childSprite != null)
			{
				_childSprite.transform.localPosition = Vector3.zero;
			}
		}

		/// <summary>
		/// Snaps the sprite back to the origin and frees the guard so the next break can shake.
		/// </summary>
		private void clearShakeTween()
		{
			resetPosition();
			_layerBreakShakeTween = null;
		}

        protected override void destroySFX () 
        {
			SoundManager.PlaySFX ("break_stone");
        }

		public override void DespawnBlock()
		{
			// Clears the guard so a reused view can shake again.
			base.DespawnBlock();
			if(_layerBreakShakeTween != null)
			{
				_layerBreakShakeTween = null;
			}
		}
	}
}
