using UnityEngine;

/*
 * This script sets the lightmap index and the STscaleOffset on game start up. This is a little wasteful as the
 * lightmap ST is set the same each time you start the scene in the editor.
 */

[ExecuteInEditMode]
public class SetLightmapSettings : MonoBehaviour 
{
	public float					LightmapOffsetX		= 0;		//to store our setting
	public float 					LightmapOffsetY		= 0;		//to store our setting
	
	public int						LightmapIndex 		= 255;		//default to 255
	public float					LightmapTilingX 	= 1;		//to store our setting
	public float 					LightmapTilingY 	= 1;		//to store our setting

	// Use this for initialization
	void Start() 
    {
		setLightmapObjectSettings();								//Sets the lightmap indexes and offsets accordingly
	}
	
	void OnValidate()
	{		
		setLightmapObjectSettings();								//Sets the lightmap indexes and offsets accordingly
	}
	
	/// <summary>
	/// Every renderer in the hierarchy gets the same index and scale/offset.
	/// </summary>
	void setLightmapObjectSettings()
	{		
		// Without the includeInactive flag, renderers on inactive children are skipped.
		Renderer[] renderers = GetComponentsInChildren<Renderer>();	//gets all rendereres in the hirerarchy including itself

		foreach( Renderer renderer in renderers )					//loop list
		{
			renderer.lightmapIndex 		= LightmapIndex;			//no need to testing using the 255 default at startup will be sufficient
			// x,y scale and z,w shift the lightmap UVs. Tiling 0.5,0.5 with offset 0.5,0 maps onto
			// u 0.5–1, v 0–0.5 of the lightmap.
			renderer.lightmapScaleOffset = new Vector4(LightmapTilingX, LightmapTilingY, LightmapOffsetX, LightmapOffsetY); //set the offset
		}
	}
}
