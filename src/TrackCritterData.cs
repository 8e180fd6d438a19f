/*
 * Serializable name and prefab name pair for a track critter.
 */
using System;

[Serializable]
public struct TrackCritterData
{
    public string Name;
    public string PrefabName;
}
