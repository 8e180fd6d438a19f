using UnityEngine;

/// <summary>
/// Sits on a loaded track of the world map, whose object Init names after the track.
/// </summary>
public class TrackController : MonoBehaviour
{
    public void Init(TrackData data)
    {
        if (data != null)
        {
            gameObject.name = data.TrackName;
        }
    }
}
