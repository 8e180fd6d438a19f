/*
 * JSON-serializable skip settings: an enabled flag, a minimum level and a delay.
 */
using UnityEngine;
using System;
using LitJson;

[Serializable]
public class SkipConfig
{
	[JsonInclude]
	public bool Enabled = false;

	[JsonInclude]
	public int MinLevel = 0;

	[JsonInclude]
	public float Delay = 0.0f;
}
