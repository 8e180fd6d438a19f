using UnityEngine;

/// <summary>
/// Sorting layer and order for a renderer that has no inspector for them (trails, particles).
/// </summary>
public class RendererSortingSettings : MonoBehaviour
{
    public string LayerName = "Default";
    public int SortingOrder;

    private void Awake()
    {
        SetSorting(LayerName, SortingOrder);
    }

    public void SetSorting(string layerName, int sortingOrder)
    {
        LayerName = layerName;
        SortingOrder = sortingOrder;
        Renderer target = GetComponent<Renderer>();
        if (target != null)
        {
            target.sortingLayerName = layerName;
            target.sortingOrder = sortingOrder;
        }
    }
}
