using UnityEngine;

/// <summary>
/// Loads animals and hats shown outside the board: on the map, in the park and in menus.
/// </summary>
public class WorldAnimalLoader : AssetLoader
{
    public override void OnLoaded(GameObject animalObj)
    {
        if (animalObj != null)
        {
            Util.SetLayerAll(animalObj, gameObject.layer);
            base.OnLoaded(animalObj);
        }
    }
}
