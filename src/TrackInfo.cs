using System;

/// <summary>
/// The map layout read from Resources "TrackInfo": every track's nodes, and for each level number
/// the index of the track holding it.
/// </summary>
[Serializable]
public class TrackInfo
{
    public TrackNodeData[] Tracks;
    public int[] LevelToTrack;
    public int MaxLevel;
}
