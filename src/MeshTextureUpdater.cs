using UnityEngine;

/// <summary>
/// The ImageUpdater for 3D: puts the loaded profile picture on a mesh's material.
/// </summary>
public class MeshTextureUpdater : ImageUpdater
{
    public MeshRenderer TargetMesh;

    protected override void apply(Texture2D texture)
    {
        if (TargetMesh != null && TargetMesh.material != null)
        {
            TargetMesh.material.mainTexture = texture;
        }
    }
}
