/*
 * Fast-upgrade settings read by LitJson. The fast-upgrade menu actions check Enabled, MinLevel and
 * ExcessLeaves before offering the menu.
 */
using System;
using LitJson;

[Serializable]
public class FastUpgradeConfig
{
    [JsonInclude] public bool Enabled;
    [JsonInclude] public int ExcessLeaves;
    [JsonInclude] public float Timescale;
    [JsonInclude] public int MinLevel;
    [JsonInclude] public bool FastUnlockButtonEnabled;
}
