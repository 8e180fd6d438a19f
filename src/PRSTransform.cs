using System;
using UnityEngine;

/// <summary>
/// A position, rotation and scale, as stored in the dialog scene data.
/// </summary>
[Serializable]
public class PRSTransform
{
	public Vector3 pos;
	public Quaternion rot;
	public Vector3 scale;

	public PRSTransform(Vector3 position, Quaternion rotation, Vector3 scale)
	{
		pos = position;
		rot = rotation;
		this.scale = scale;
	}
}
