using UnityEngine;

/// <summary>
/// A board animal's model. Shown in a map scene it swaps to the material lit for the world.
/// </summary>
public class BoardAnimal : MonoBehaviour
{
    public Renderer[] Renderers;
    public Material MapSceneMaterial;

    public void SetMaterialForMapScenes()
    {
        if (MapSceneMaterial != null && Renderers != null)
        {
            foreach (Renderer r in Renderers)
            {
                if (r != null)
                {
                    r.sharedMaterial = MapSceneMaterial;
                }
            }
        }
    }
}
