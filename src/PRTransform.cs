using System;
using UnityEngine;

/// <summary>
/// A position and rotation, as stored in the park and track data.
/// </summary>
[Serializable]
public struct PRTransform
{
	public static readonly PRTransform identity = new PRTransform(Vector3.zero, Quaternion.identity);

	public Vector3 pos;
	public Quaternion rot;

	public PRTransform(Vector3 position, Quaternion rotation)
	{
		pos = position;
		rot = rotation;
	}

	/// <summary>
	/// local placed in the frame of parent: a track's level node times the track's start gives the
	/// node in the world.
	/// </summary>
	public static PRTransform operator *(PRTransform local, PRTransform parent)
	{
		return new PRTransform(parent.pos + parent.rot * local.pos, parent.rot * local.rot);
	}
}
