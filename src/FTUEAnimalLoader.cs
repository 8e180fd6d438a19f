/// <summary>
/// Resets a loaded object's scale to one and puts it on the FTUECharacter layer before the base
/// loader gets it; null loads stop here.
/// </summary>
public class FTUEAnimalLoader : AssetLoader
{
	public override void OnLoaded (UnityEngine.GameObject animalObj)
	{		
		if (animalObj != null) {
			animalObj.transform.localScale = UnityEngine.Vector3.one;
			Util.SetLayerAll (animalObj, UnityEngine.LayerMask.NameToLayer ("FTUECharacter"));
			base.OnLoaded (animalObj);
		}
	}

	public static void Spawn (UnityEngine.GameObject obj, string prefabName, SpawnCB _cb = null)
	{
		Spawn<FTUEAnimalLoader> (obj, prefabName, _cb);
	}
}
