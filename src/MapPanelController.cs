using UnityEngine;

/// <summary>
/// The social panel's map tab: one row per track of the world map, each listing the friends on it.
/// </summary>
public class MapPanelController : MonoBehaviour
{
    public GameObject WorldPrefab;
    public Transform WorldParent;
    public GameObject FriendPrefab;

    void Start()
    {
        if (WorldPrefab != null && WorldParent != null && TrackConfig.instance != null)
        {
            for (int i = 0; i < TrackConfig.instance.TrackList.Count; i++)
            {
                GameObject world = Instantiate(WorldPrefab);
                world.transform.SetParent(WorldParent, false);
                SocialMapWorldController controller = world.GetComponent<SocialMapWorldController>();
                if (controller != null)
                {
                    controller.Init(TrackConfig.instance.TrackList[i], this, i + 1);
                }
            }
        }
    }
}
