using UnityEngine;

/// <summary>
/// A round shadow that stays on the ground under ShadowCaster.
/// </summary>
public class BlobShadowController : MonoBehaviour
{
    public Transform ShadowCaster;

    void LateUpdate()
    {
        if (ShadowCaster != null)
        {
            Vector3 pos = ShadowCaster.position;
            transform.position = new Vector3(pos.x, transform.position.y, pos.z);
        }
    }
}
