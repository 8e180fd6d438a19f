/*
 * Passes its Kochava prefab holder to the attribution service's early setup on Awake.
 */
using UnityEngine;

public class AttributionStartUp : MonoBehaviour
{
    [SerializeField]
    public Kochava KochavaAnalyticsPrefab;

    private void Awake()
    {
        ServiceManager.AttributionService.EarlyInit(this);
    }
}
