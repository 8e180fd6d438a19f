using UnityEngine;

/// <summary>
/// A spot of a park's scenery around which the ground turns green as the scenery grows. Growth runs
/// from 0 to 1 and is animated by the scenery; the terrain reads it while it updates.
/// </summary>
public class TerrainPointController : MonoBehaviour
{
    public float Radius = 6f;
    public float Growth = 1f;
}
