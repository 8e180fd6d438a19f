using UnityEngine;

/// <summary>
/// The particle effects a park animal plays when tapped.
/// </summary>
public class AnimalEffects : MonoBehaviour
{
    public EffectController[] SafariParkInteractEffects;

    public void PlaySafariParkInteractEffects()
    {
        if (SafariParkInteractEffects != null)
        {
            foreach (EffectController effect in SafariParkInteractEffects)
            {
                if (effect != null)
                {
                    effect.PlayEffect();
                }
            }
        }
    }
}
