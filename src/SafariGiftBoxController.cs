/*
 * Plays the box's idle or open animator state by name; opening also adds the reveal effect and a
 * sound.
 */
using UnityEngine;

/// <summary>
/// The gift box a park animal brings: idles until opened.
/// </summary>
public class SafariGiftBoxController : MonoBehaviour
{
    public Animator BoxAnimator;
    public string IdleState = "Idle";
    public string OpenState = "Open";

    public void Idle()
    {
        if (BoxAnimator != null)
        {
            BoxAnimator.Play(IdleState);
        }
    }

    public void OpenBox()
    {
        if (BoxAnimator != null)
        {
            BoxAnimator.Play(OpenState);
        }
        // The effect and sound play even when no animator is assigned.
        ParticleManager.instance.CreateEffect(ParticleManager.instance.SafariGiftBoxRevealEffect, transform.position);
        SoundManager.PlaySFX("chest_open_common");
    }
}
