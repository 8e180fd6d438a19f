/*
 * Finds the prefab for its critter type by the enum member's name and asks the asset loader to
 * spawn it. On the callback, it parents the result under itself and hands its animation settings
 * to the critter's controller.
 */
using System;
using UnityEngine;

[Serializable]
public class TrackCritterLocator : MonoBehaviour
{
	public TrackCritterType type;

	public float Interval = 1f;

	public float AnimDelay;

	public float RangeMultiplier = 1f;

	public Transform MoveTo;

	public AnimatedObjectController.AnimatedObjectWanderMode AnimMode;

	public TrackCritterLocator()
	{
	}

	public void SpawnAnimatedObject()
	{
		// The enum member name must equal a Name in the config list, or nothing is spawned.
		string critterPrefabName = TrackCritterConfig.instance.GetCritterPrefabName(Enum.GetName(typeof(TrackCritterType), this.type));
		if (!string.IsNullOrEmpty(critterPrefabName))
		{
			AssetLoader.Spawn<TrackLoader>(TrackManager.GetLoaderObject(), critterPrefabName + GameConst.WORLD_MAP_EXT, new AssetLoader.SpawnCB(this.OnCritterLoaded));
		}
	}

	protected virtual void OnCritterLoaded(GameObject critterLoaded)
	{
		if (critterLoaded != null)
		{
			critterLoaded.transform.SetParent(base.transform);
			// Local position, rotation and scale are reset so the critter sits exactly on this
			// locator.
			critterLoaded.transform.localPosition = Vector3.zero;
			critterLoaded.transform.localRotation = Quaternion.identity;
			critterLoaded.transform.localScale = Vector3.one;
			AnimatedObjectController animatedObjectController = critterLoaded.GetComponent<AnimatedObjectController>();
			if (animatedObjectController != null)
			{
				// These four settings are assigned before PlayAnimation is called.
				animatedObjectController.Delay = this.AnimDelay;
				animatedObjectController.AnimationMode = this.AnimMode;
				animatedObjectController.Interval = this.Interval;
				animatedObjectController.RangeMultiplier = this.RangeMultiplier;
				animatedObjectController.PlayAnimation();
				// Only interactive critters receive MoveTo, and it is set after the animation has
				// started.
				if (animatedObjectController is InteractiveCritterController)
				{
					InteractiveCritterController interactiveCritterController = animatedObjectController as InteractiveCritterController;
					interactiveCritterController.MoveTo = this.MoveTo;
				}
			}
		}
	}
}
