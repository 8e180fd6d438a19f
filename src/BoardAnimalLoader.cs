/*
 * Puts loaded animals on the "Board" layer via Util.SetLayerAll, skipping null objects.
 */
using UnityEngine;

public class BoardAnimalLoader : AssetLoader
{
	public override void OnLoaded(GameObject animalObj)
	{
		if (animalObj != null)
		{
			Util.SetLayerAll(animalObj, LayerMask.NameToLayer("Board"));
			base.OnLoaded(animalObj);
		}
	}
}
