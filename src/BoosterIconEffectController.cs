using UnityEngine;

/// <summary>
/// An effect that flies booster icons: its particles draw the booster's sprite and come out in
/// bursts.
/// </summary>
public class BoosterIconEffectController : EffectController
{
    /// <summary>
    /// The particle material that shows the icon.
    /// </summary>
    public Material IconMaterial;

    private int _burstCount = 1;
    private float _burstInterval;

    public void SetIconMaterialSprite(Sprite sprite)
    {
        if (IconMaterial != null && sprite != null)
        {
            IconMaterial.mainTexture = sprite.texture;
        }
    }

    /// <summary>
    /// PlayEffect then sends count icons, interval seconds apart.
    /// </summary>
    public void SetBursts(int count, float interval)
    {
        _burstCount = count;
        _burstInterval = interval;
    }

    public override void PlayEffect()
    {
        base.PlayEffect();
        ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < _burstCount; i++)
        {
            LeanTween.delayedCall(gameObject, i * _burstInterval, () =>
            {
                for (int j = 0; j < systems.Length; j++)
                {
                    systems[j].Emit(1);
                }
            });
        }
    }
}
