using UnityEngine;

/*
 * This script sets the lightmap array on game start up. This is a little wasteful as the lightmap array will just be
 * set the same each time you start the scene in the editor.
 */

[ExecuteInEditMode]										//this allows us to see the changes in the editor
public class LightmapArrayManager : MonoBehaviour 
{
	/// <summary>
	/// Element i becomes LightmapSettings.lightmaps[i], which is the position a renderer's
	/// lightmapIndex refers to.
	/// </summary>
	public Texture2D[]		LightmapArray;				//our array put public for easy debugging
	
	// Use this for initialization
	void Start() 
    {
		setLightmapArray();								//Sets the lightmap atlases based on the array
	}
	
	/// <summary>
	/// Runs in the editor when an inspector value changes, so edits show without entering play
	/// mode.
	/// </summary>
	void OnValidate()
	{		
		setLightmapArray();								//Sets the lightmap atlases based on the array
	}
	
	void setLightmapArray()
	{
        // An empty array leaves the scene's current lightmaps in place rather than clearing them.
        if (LightmapArray.Length > 0)
        {
            //create a lightmap data array the size of our lightmap array
            LightmapData[] tempLightmaps = new LightmapData[LightmapArray.Length];
            //loop through and copy the info
            for (int i = 0; i < tempLightmaps.Length; i++)
            {
                //create a new lightmapdata
                tempLightmaps[i] = new LightmapData();
                //copy the textures from our array narrowing the type from texture2D to texture
                tempLightmaps[i].lightmapColor = LightmapArray[i];
            }
            //and finally set it
            LightmapSettings.lightmaps = tempLightmaps;
        }
	}
}
