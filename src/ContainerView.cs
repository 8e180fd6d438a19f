/*
 * Block view for containers. It stores the model as ContainerModel for both Model and
 * LayeredBlock, and after a break delay plays the cage sound when a cage has no breaks left.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ContainerView : LayeredBlockView
{
	[HideInSubClass]
	public ContainerModel MyContainer;

	public override BlockModel Model
	{
		get
		{
			return MyContainer;
		}
		set
		{
			MyContainer = value as ContainerModel;
		}
	}

	protected override LayeredBlockModel LayeredBlock
	{
		get
		{
			return MyContainer;
		}
	}

	public override void InitFromBlockModel(BlockModel bm)
	{
		// Set before the base call, so Model and LayeredBlock already return the container while
		// base initialization runs.
		MyContainer = bm as ContainerModel;
		base.InitFromBlockModel(bm);
	}

	public override void Break(float delay)
	{
		base.Break (delay);
		LeanTween.delayedCall(gameObject, delay, () => {
			// Checked after the delay, so Breaks is read as it stands when the sound would play.
			if(this.MyContainer != null && this.MyContainer.Breaks == 0 && this.Model.Type == BlockTypes.CAGE)
			{
				SoundManager.PlaySFX("cage_break");
			}
		});
	}
}
