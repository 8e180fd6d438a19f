using System;

/// <summary>
/// One track of the world map, in the track's own frame: where its level nodes and their cameras
/// stand, the camera spline through it, where the world gate goes and where the next track starts.
/// </summary>
[Serializable]
public class TrackNodeData
{
    public PRTransform[] LevelNodes;
    public PRTransform[] LevelNodeCameras;
    public PRTransform[] SplineNodes;
    public PRTransform WorldEndGate;
    public PRTransform TrackEnd;
}
