/*
 * Gives a level menu its hard-level look: IsActive asks GameManager whether the level is hard,
 * InitHardMode swaps in the hard background, and InitHardLevelIdleEffect spawns the particle
 * manager's hard-level effect at the locator.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hard-level look of a level menu: a swapped background and an idle effect.
/// </summary>
public class HardModeAssets : MonoBehaviour
{
    public Image Background;
    public Sprite HardBackground;
    public Transform IdleEffectLocator;

    public bool IsActive(int levelNumber)
    {
        return GameManager.IsHardLevel(levelNumber);
    }

    public void InitHardMode()
    {
        if (Background != null && HardBackground != null)
        {
            Background.sprite = HardBackground;
        }
    }

    public void InitHardLevelIdleEffect()
    {
        if (IdleEffectLocator != null && ParticleManager.instance != null)
        {
            EffectController effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.HardLevelEffect, IdleEffectLocator.position);
            if (effect != null)
            {
                // Parenting the effect to the locator makes it move with the menu.
                effect.transform.SetParent(IdleEffectLocator);
            }
        }
    }
}
