/*
 * Serializable description of one track, holding asset names, a localization key, an icon path and
 * its FirstLevel and LastLevel. The NonSerialized fields hold runtime-only state.
 */
using UnityEngine;

[System.Serializable]
public class TrackData
{
	public string TrackName;

	public string GateName;

	public string EffectsName;

	public string AnimatedObjectsName;

	public string FolderName;

	public string WorldLocKey;

	public string IconPath;

	public int FirstLevel;

	public int LastLevel;

	[System.NonSerialized]
	public GameObject Model;

	[System.NonSerialized]
	public TrackController Controller;

	[System.NonSerialized]
	public Vector3 Center;

	[System.NonSerialized]
	public bool Playable;
}
