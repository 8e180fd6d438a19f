/*
 * Shows a sprite on this object's MeshRenderer through Util.AssignSpriteToMeshRenderer, applying
 * DefaultSprite on Awake and doing nothing if the renderer is missing.
 */
using UnityEngine;

public class SpriteMeshTexture : MonoBehaviour
{
    public Sprite DefaultSprite;

    private MeshRenderer _meshRenderer;

    public void Awake()
    {
        _meshRenderer = GetComponent<MeshRenderer>();

        if(DefaultSprite != null)
        {
            SetSprite(DefaultSprite);
        }
    }

    public void SetSprite(Sprite sprite)
    {
        if(_meshRenderer != null)
        {
            Util.AssignSpriteToMeshRenderer(_meshRenderer, sprite);
        }
    }
}
