using UnityEngine;

/// <summary>
/// The gift box of the rewards menu: its look per GiftBoxType and its opening animation.
/// </summary>
public class Giftbox : MonoBehaviour
{
    public Animator BoxAnimator;
    public Renderer BoxRenderer;
    /// <summary>
    /// One material per GiftBoxType, in the enum's order.
    /// </summary>
    public Material[] TypeMaterials;
    public string OpenState = "Open";

    public void SetType(GiftBoxType type)
    {
        int index = (int)type;
        if (BoxRenderer != null && TypeMaterials != null && index < TypeMaterials.Length && TypeMaterials[index] != null)
        {
            BoxRenderer.sharedMaterial = TypeMaterials[index];
        }
    }

    public void Open()
    {
        if (BoxAnimator != null)
        {
            BoxAnimator.Play(OpenState, 0, 0f);
        }
    }

    /// <summary>
    /// Jumps the opening to its last frame.
    /// </summary>
    public void Skip()
    {
        if (BoxAnimator != null)
        {
            BoxAnimator.Play(OpenState, 0, 1f);
        }
    }
}
