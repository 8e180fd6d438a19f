/*
 * Moves a loaded safari object onto the "World" layer through Util.SetLayerAll before the base
 * loader handles it; null objects are ignored.
 */
using UnityEngine;

public class SafariLoader : AssetLoader
{
	public override void OnLoaded(GameObject safariObject)
	{
		if (safariObject != null)
		{
			Util.SetLayerAll(safariObject, LayerMask.NameToLayer("World"));
			base.OnLoaded(safariObject);
		}
	}
}
