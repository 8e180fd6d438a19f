/*
 * Extends the obstacle carrier view with three cloud sprite layers and a default particle effect.
 * Init binds the model, depth-sorts the layers and the effect, and starts an endless circular
 * drift of each cloud with a cascading phase offset. Sorting layer, alpha, scale and break changes
 * are passed on to the clouds, and OnDestroy cancels their drift tweens.
 */
using System;
using UnityEngine;

namespace Match3
{
	public class ObstacleBuilderView : ObstacleCarrierView
	{
		public ObstacleBuilderModel MyObstacleBuilder;
		public SpriteRenderer CloudLayerFront;
		public SpriteRenderer CloudLayerMid;
		public SpriteRenderer CloudLayerBack;
		public float CloudOscilateAmp = 0.1f;
		public float CloudOscilateFrequency = 1;
		public float CloudCascadeDelay = 0.1f;
		public EffectController DefaultEffect;

		private System.Action _cloudAnimCb;

		public override BlockModel Model
		{
			get { return MyObstacleBuilder; }
			set { MyObstacleBuilder = value as ObstacleBuilderModel; }
		}


		protected override LayeredBlockModel LayeredBlock
		{
			get {return MyObstacleBuilder;}
		}

		public override void SetSpriteForBreaks()
		{
			base.SetSpriteForBreaks();
			SoundManager.PlaySFX("cloud_destroyed");
			// Plays the cloud sound on every call and tints blue at exactly two breaks, otherwise
			// white.
			if (LayeredBlock.Breaks == 2)
			{
				SetSpriteColor(Color.blue);
			}
			else
			{
				SetSpriteColor(Color.white);
			}
		}

		public override void SetSpriteSortingLayer(string layer)
		{
			// The layer name is applied to the clouds only when all three are attached; the
			// effect's particle renderers get it as well.
			if(CloudLayerFront != null && CloudLayerMid != null && CloudLayerBack != null)
			{
				CloudLayerFront.sortingLayerName = layer;
				CloudLayerMid.sortingLayerName = layer;
				CloudLayerBack.sortingLayerName = layer;
			}

			if(DefaultEffect != null)
			{
				ParticleSystemRenderer[] emitters = DefaultEffect.GetComponentsInChildren<ParticleSystemRenderer>();
				for(int i = 0; i < emitters.Length; ++i)
				{
					emitters[i].sortingLayerName = layer;
				}
			}

			base.SetSpriteSortingLayer(layer);
		}

		public override void Break(float delay)
		{
			base.Break(delay);
			// The sound is delayed by the same amount as the break.
			LeanTween.delayedCall(gameObject, delay, ()=>
				{
					SoundManager.PlaySFX("cloud_destroyed");
				});
		}

		public override void InitFromBlockModel (BlockModel model)
		{
			MyObstacleBuilder = model as ObstacleBuilderModel;
			base.InitFromBlockModel (model);

			if(CloudLayerFront != null && CloudLayerMid != null && CloudLayerBack != null)
			{
				SpriteObject.sortSpriteZDepth(CloudLayerFront);
				SpriteObject.sortSpriteZDepth(CloudLayerMid);
				SpriteObject.sortSpriteZDepth(CloudLayerBack);
				OscilateClouds(CloudCascadeDelay, CloudOscilateFrequency, CloudOscilateAmp);
			}
			else
			{
				Log.Warning(this, "Cloud layers not attached to " + gameObject.name);
			}

			if(DefaultEffect != null)
			{
				SortEffectZDepth(DefaultEffect.gameObject);
			}
			else
			{
				Log.Warning(this, "Default effect not attached to " + gameObject.name);
			}
		}

		/// <summary>
		/// Cancels existing tweens first so repeated calls don't stack drifts. The delay acts as a
		/// phase offset: with 0.1, the mid layer runs 0.1 of a cycle ahead and the back layer 0.2.
		/// </summary>
		protected void OscilateClouds(float cascadeDelay, float frequency, float amp)
		{
			if(CloudLayerFront != null && CloudLayerMid != null && CloudLayerBack != null)
			{
				LeanTween.cancel(CloudLayerFront.gameObject);
				LeanTween.cancel(CloudLayerMid.gameObject);
				LeanTween.cancel(CloudLayerBack.gameObject);
				StartOscillation(CloudLayerFront.gameObject, 0f, frequency, amp);
				StartOscillation(CloudLayerMid.gameObject, cascadeDelay, frequency, amp);
				StartOscillation(CloudLayerBack.gameObject, cascadeDelay * 2f, frequency, amp);
			}
		}

		public void StartOscillation(GameObject cloudObject, float delay, float frequency, float amp)
		{
			// A frequency of 0 leaves the cloud still rather than dividing by zero.
			if(frequency != 0)
			{
				// Runs 0 to 1 over 1/frequency seconds, repeating forever, and traces a circle of
				// radius amp. For example, with amp 0.1 and delay 0, val 0.25 gives x = 0.1, y =
				// 0; local z is kept.
				LeanTween.value(cloudObject, 0, 1.0f, 1.0f / frequency).setOnUpdate(
					(float val) => 
					{
						Vector3 sum = Vector3.zero;
						float offSet1 = Mathf.Sin((Mathf.PI * 2.0f) * (val + delay)) * amp;
						float offSet2 = Mathf.Cos((Mathf.PI * 2.0f) * (val + delay)) * amp;
						sum.x += offSet1;
						sum.y += offSet2;
						cloudObject.transform.localPosition = new Vector3(sum.x, sum.y, cloudObject.transform.localPosition.z);
					}).setRepeat(-1);
			}
		}

		public override void SetAlpha(float alpha)
		{
			base.SetAlpha(alpha);
			// All three layers become white at the given alpha, which replaces any earlier tint.
			Color col = new Color(1f, 1f, 1f, alpha);
			CloudLayerMid.color = col;
			CloudLayerFront.color = col;
			CloudLayerBack.color = col;
		}

		public override void SetChildScale (Vector3 scale)
		{
			base.SetChildScale (scale);
			// The root transform also takes the scale.
			transform.localScale = scale;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if(CloudLayerFront != null && CloudLayerMid != null && CloudLayerBack != null)
			{
				LeanTween.cancel(CloudLayerFront.gameObject);
				LeanTween.cancel(CloudLayerMid.gameObject);
				LeanTween.cancel(CloudLayerBack.gameObject);
			}
		}
	}
}
