using UnityEngine;

/// <summary>
/// Loads the pieces of the world map: tracks, their effects and critters, chests.
/// </summary>
public class TrackLoader : AssetLoader
{
    public override void OnLoaded(GameObject trackObject)
    {
        if (trackObject != null)
        {
            Util.SetLayerAll(trackObject, LayerMask.NameToLayer("World"));
            base.OnLoaded(trackObject);
        }
    }
}
