/*
 * Spawns shared particle effects described by a list of SafariCommonEffectData. getEffectData maps
 * each type to a template held by ParticleManager. SpawnEffect creates the effect after its delay,
 * parents it to the spawn transform and overrides its first child ParticleSystem's lifetime,
 * speed, size, colour, rate, shape radius, bursts and seed before playing it. Spawns wait as
 * LeanTween calls on this GameObject, so cancelling tweens on it drops any that are still pending,
 * as OnDestroy and SafariSceneryEffects.StopInteractEffect do.
 */
using System.Collections.Generic;
using UnityEngine;

public class SafariSceneryCommonEffectSpawner : MonoBehaviour
{
    [SerializeField]
    public List<SafariCommonEffectData> SpawnEffects = new List<SafariCommonEffectData>();

    /// <summary>
    /// Any type without a case here gets a new, empty EffectData rather than a shared template.
    /// </summary>
    public static EffectData getEffectData(SafariCommonEffectType effectType)
    {
        EffectData effectData;
        switch (effectType)
        {
            case SafariCommonEffectType.CommonDust3D:
                effectData = ParticleManager.instance.CommonDust3DEffect;
                break;
            case SafariCommonEffectType.CommonDust3Dlite:
                effectData = ParticleManager.instance.CommonDust3DLiteEffect;
                break;
            case SafariCommonEffectType.CommonDust2D:
                effectData = ParticleManager.instance.CommonDust2DEffect;
                break;
            case SafariCommonEffectType.CommonLeafBurst:
                effectData = ParticleManager.instance.CommonLeafBurstEffect;
                break;
            case SafariCommonEffectType.CommonLeafFall:
                effectData = ParticleManager.instance.CommonLeafFallEffect;
                break;
            case SafariCommonEffectType.CommonRockBurst:
                effectData = ParticleManager.instance.CommonRockBurstEffect;
                break;
            case SafariCommonEffectType.CommonSplash:
                effectData = ParticleManager.instance.CommonSplashEffect;
                break;
            case SafariCommonEffectType.CommonHayBits:
                effectData = ParticleManager.instance.CommonHayBitsEffect;
                break;
            case SafariCommonEffectType.CommonFlash:
                effectData = ParticleManager.instance.CommonFlashEffect;
                break;
            case SafariCommonEffectType.CommonMist:
                effectData = ParticleManager.instance.CommonMistEffect;
                break;
            case SafariCommonEffectType.CommonRipple:
                effectData = ParticleManager.instance.CommonRippleEffect;
                break;
            case SafariCommonEffectType.CommonGroundRumble:
                effectData = ParticleManager.instance.CommonGroundRumbleEffect;
                break;
            case SafariCommonEffectType.CommonFire:
                effectData = ParticleManager.instance.CommonFireEffect;
                break;
            case SafariCommonEffectType.CommonStarBurst:
                effectData = ParticleManager.instance.CommonStarBurstEffect;
                break;
            case SafariCommonEffectType.CommonSandBurst:
                effectData = ParticleManager.instance.CommonSandBurstEffect;
                break;
            case SafariCommonEffectType.CommonReflection:
                effectData = ParticleManager.instance.CommonReflectionEffect;
                break;
            case SafariCommonEffectType.CommonSwirlCW:
                effectData = ParticleManager.instance.CommonSwirlCWEffect;
                break;
            case SafariCommonEffectType.CommonSwirlCCW:
                effectData = ParticleManager.instance.CommonSwirlCCWEffect;
                break;
            case SafariCommonEffectType.CommonLargeSplash:
                effectData = ParticleManager.instance.CommonLargeSplashEffect;
                break;
            case SafariCommonEffectType.CommonSnowBits:
                effectData = ParticleManager.instance.CommonSnowBitsEffect;
                break;
            case SafariCommonEffectType.CommonSnowBitsLite:
                effectData = ParticleManager.instance.CommonSnowBitsLiteEffect;
                break;
            case SafariCommonEffectType.CommonPineNeedle:
                effectData = ParticleManager.instance.CommonPineNeedleEffect;
                break;
            case SafariCommonEffectType.CommonGlow:
                effectData = ParticleManager.instance.CommonGlowEffect;
                break;
           
            default:
                effectData = new EffectData();
                break;
        }
        return effectData;
    }

    /// <summary>
    /// Null data is ignored; the same entry can be added more than once and would then spawn twice.
    /// </summary>
    public void AppendEffectData(SafariCommonEffectData data)
    {
        if (SpawnEffects != null && data != null)
        {
            SpawnEffects.Add(data);
        }
    }

    public void RemoveEffectData(SafariCommonEffectData data)
    {
        if (SpawnEffects != null && data != null)
        {
            SpawnEffects.Remove(data);
        }
    }

    /// <summary>
    /// With ignoreDelay, every entry spawns on the next tween tick instead of after its own
    /// StartDelay.
    /// </summary>
    public void SpawnSafariEffects(bool ignoreDelay = false)
    {
        if (SpawnEffects != null)
        {
            foreach (SafariCommonEffectData effectData in SpawnEffects)
            {
                if (effectData != null)
                {
                    if (!ignoreDelay)
                    {
                        SpawnEffect(effectData, effectData.StartDelay);
                    }
                    else
                    {
                        SpawnEffect(effectData, 0f);
                    }
                }
            }
        }
    }

    private void SpawnEffect(SafariCommonEffectData data, float delay = 0f)
    {
        if(data != null)
        {
            // The template is looked up now, while its creation waits for the delay.
            EffectData edata = getEffectData(data.EffectType);
            LeanTween.delayedCall(this.gameObject, delay,() =>
            {
                // The last argument is Duration plus the upper start lifetime, for example 1 + 2 =
                // 3 for Duration 1 and StartLifeTime (0.5, 2).
                EffectController effect = ParticleManager.instance.CreateEffect(edata, data.SpawnTransform.position, data.SpawnTransform.rotation, data.Duration + data.StartLifeTime.y);
                if (effect != null)
                {
                    Util.SetLayerAll(effect.gameObject, LayerMask.NameToLayer("World"));
                    // Parenting keeps the effect on the spawn transform, and resetting the local
                    // scale undoes any scale picked up from the parent change.
                    effect.transform.SetParent(data.SpawnTransform);
                    effect.transform.localScale = Vector3.one;

                    ParticleSystem system = effect.GetComponentInChildren<ParticleSystem>();
                    if (system != null)
                    {
                        // These module structs are Unity views that write straight through to the
                        // system, so assigning their properties changes the live particle system.
                        ParticleSystem.MainModule main = system.main;
                        ParticleSystem.EmissionModule EMI = system.emission;
                        ParticleSystem.ShapeModule SM = system.shape;
                        // Unity only accepts a new main duration while the system is stopped; a
                        // value of zero or less becomes zero.
                        if (system.isStopped)
                        {
                            float duration = 0f;
                            if (data.Duration > 0f)
                            {
                                duration = data.Duration;
                            }
                            main.duration = duration;
                        }
                        // Both bounds must be positive for a random lifetime between them;
                        // otherwise the lifetime is a constant zero.
                        if (data.StartLifeTime.x > 0f && data.StartLifeTime.y > 0f)
                        {
                            main.startLifetime = new ParticleSystem.MinMaxCurve(data.StartLifeTime.x, data.StartLifeTime.y);
                        }
                        else
                        {
                            main.startLifetime = new ParticleSystem.MinMaxCurve(0f);
                        }
                        main.startSpeed = new ParticleSystem.MinMaxCurve(data.StartSpeed.x, data.StartSpeed.y);
                        main.startSize = new ParticleSystem.MinMaxCurve(data.StartSize.x, data.StartSize.y);

                        // Negative rates are treated as zero.
                        float rate = 0f;
                        if (data.RateOverTime > 0f)
                        {
                            rate = data.RateOverTime;
                        }
                        EMI.rateOverTime = new ParticleSystem.MinMaxCurve(rate);

                        // The colours act as tints multiplied onto the template's own start
                        // colours. Equal min and max give a single colour, and white skips the
                        // tint because multiplying by white changes nothing.
                        if (data.MinStartColor == data.MaxStartColor)
                        {
                            if (data.MinStartColor != Color.white)
                            {
                                Color color = main.startColor.color;
                                main.startColor = new ParticleSystem.MinMaxGradient(color * data.MinStartColor);
                            }
                        }
                        else
                        {
                            // Different min and max tint the template's two ends separately, each
                            // skipped when its tint is white.
                            Color minColor = main.startColor.colorMin;
                            if (data.MinStartColor != Color.white)
                            {
                                minColor = minColor * data.MinStartColor;
                            }
                            Color maxColor = main.startColor.colorMax;
                            if (data.MaxStartColor != Color.white)
                            {
                                maxColor = maxColor * data.MaxStartColor;
                            }
                            main.startColor = new ParticleSystem.MinMaxGradient(minColor, maxColor);
                        }

                        SM.radius = data.ShapeRadius;

                        // A non-null array replaces all of the template's bursts, so an empty
                        // array removes them; null keeps the template's bursts.
                        if (data.Bursts != null)
                        {
                            ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[data.Bursts.Length];
                            for(int i = 0; i < data.Bursts.Length; i++)
                            {
                                bursts[i].maxCount = data.Bursts[i].maxBurst;
                                bursts[i].minCount = data.Bursts[i].minBurst;
                                bursts[i].time = data.Bursts[i].time;
                            }
                            EMI.SetBursts(bursts);
                        }
                       
                        // The stored seed is applied only when auto seeding is off, to make the
                        // effect repeat the same way.
                        if (!data.AutoRandomSeed)
                        {
                            system.randomSeed = data.RandomSeed;
                        }
                        // The effect is only played once a ParticleSystem was found and
                        // configured.
                        effect.PlayEffect();
                    }
                }
            });
        }
    }

    private void OnDestroy()
    {
        LeanTween.cancel(this.gameObject);
    }
}
