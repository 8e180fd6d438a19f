using UnityEngine;

/// <summary>
/// Sits on a loaded track of the world map and knows which track it is.
/// </summary>
public class TrackController : MonoBehaviour
{
    public TrackData Data { get; private set; }

    public void Init(TrackData data)
    {
        Data = data;
        if (data != null)
        {
            gameObject.name = data.TrackName;
        }
    }
}
