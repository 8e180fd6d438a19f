using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One world-map tutorial: its steps and where the camera enters it.
/// </summary>
[Serializable]
public class FTUEData
{
	public string Name;
	// The map node the camera entry offset is measured from; empty for an absolute position.
	public string MapNodeName;
	public Vector3 CameraEntryOffset;
	public List<WFTUEStep> Sequence = new List<WFTUEStep>();
}
