/*
 * Serializable settings whose one JSON-included field defaults to 300.
 */
using UnityEngine;
using LitJson;
using System;

[Serializable]
public class EpisodeConfig 
{

	[JsonInclude]
	public int MaxAvailableEpisode = 300;

}
