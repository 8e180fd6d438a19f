/*
 * Plays the optional child effects of a chest, skipping any that are not assigned. It also spawns
 * a landing effect through ParticleManager and plays a tap sound on close.
 */
using UnityEngine;

public class ChestEffectController : MonoBehaviour
{
    public EffectController PeekEffect;
    public EffectController FlashEffect;
    public EffectController OpenEffect;
    public EffectController CloseEffect;

    public void PlayPeekEffect()
    {
        if (PeekEffect != null)
        {
            PeekEffect.PlayEffect();
        }
    }

    public void StopPeekEffect()
    {
        if (PeekEffect != null)
        {
            PeekEffect.StopEffect();
            // The peek object is hidden after stopping, and PlayPeekEffect does not reactivate it.
            PeekEffect.gameObject.SetActive(false);
        }
    }

    public void PlayFlashEffect()
    {
        if (FlashEffect != null)
        {
            FlashEffect.PlayEffect();
        }
    }

    public void PlayOpenEffect()
    {
        if (OpenEffect != null)
        {
            OpenEffect.PlayEffect();
        }
    }

    public void PlayLandEffect()
    {
        if(ParticleManager.instance != null)
        {
            // The landing effect is a new effect at the chest's current position and rotation,
            // independent of the four fields.
            ParticleManager.instance.CreateEffect(ParticleManager.instance.CardChestDropEffect, transform.position, transform.rotation, -1f);
        }        
    }

    public void PlayCloseEffect()
    {
        // The sound plays even when CloseEffect is not assigned.
        SoundManager.PlaySFX("tap_chest");

        if (CloseEffect != null)
        {
            CloseEffect.PlayEffect();
        }
    }
}
