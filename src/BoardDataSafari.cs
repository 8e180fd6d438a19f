/*
 * Serializable data shapes for safari content: a SafariInfo lists parks, each ParkInfo names its
 * prefab and holds single and arrayed transforms for cameras, gates, nodes and signs, plus dialog
 * scenes built from named objects with their own transforms.
 */
using System;
using UnityEngine;

[Serializable]
public class DialogScene
{
	public string name;

	public DialogSceneObj[] objects;

	/// <summary>
	/// Stores the given array reference as is; no copy is made.
	/// </summary>
	public DialogScene(string _name, DialogSceneObj[] _objects)
	{
		name = _name;
		objects = _objects;
	}
}
[Serializable]
public class DialogSceneObj
{
	public string name;

	public PRSTransform trans;

	public DialogSceneObj(string _name, PRSTransform _trans)
	{
		name = _name;
		trans = _trans;
	}
}
[Serializable]
public class SafariInfo
{
	public ParkInfo[] Parks;
}
[Serializable]
public class ParkInfo
{
	public string Name;

	public string PrefabName;

	public PRTransform CameraStart;

	public PRTransform GateStart;

	public PRTransform TrackEnd;

	public PRTransform[] ObjectNodes;

	public PRTransform[] AnimalNodes;

	public PRTransform[] SignNodes;

	public PRTransform[] CardLandingNodes;

	public PRTransform[] BoosterSignNodes;

	public PRTransform[] PropCameraNodes;

	public PRTransform CameraNode;

	public PRTransform ChestNode;

	public DialogScene[] DialogScenes;
}
