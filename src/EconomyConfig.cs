/*
 * Holds a version string and a float multiplier, read from and written to JSON through LitJson.
 */
using System;
using LitJson;

[Serializable]
public class EconomyConfig
{
    [JsonInclude]
	public string Version;

    [JsonInclude]
	public float Multiplier;
}
