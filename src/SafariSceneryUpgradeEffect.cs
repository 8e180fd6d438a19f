/*
 * Spawns the park upgrade effects at a set of locators, each after its own delay and sized by its
 * type. CreateEffects aims each effect at the current camera before handing it to SpawnMainEffect.
 * SpawnMainEffect waits via LeanTween, creates the effect from ParticleManager's matching template
 * and parents it to the locator.
 */
#region Using Statements
using System.Collections.Generic;
using UnityEngine;
#endregion
public class SafariSceneryUpgradeEffect : MonoBehaviour
{
    public enum UpgradeEffectType
    {
        UpgradeEffectLarge, UpgradeEffectMedium, UpgradeEffectSmall
    };

    [System.Serializable]
    public struct UpgradeEffectData
    {
        public Transform Locator;
        public UpgradeEffectType Type;
        public float Delay;
    }

    public List<UpgradeEffectData> UpgradeEffectList = new List<UpgradeEffectData>();



    public void CreateEffects()
    {
        // Without a camera, no upgrade effect is spawned at all.
        Camera cam = CameraManager.GetCamera();
        if (cam != null)
        {
            foreach (UpgradeEffectData data in UpgradeEffectList)
            {
                if (data.Locator != null)
                {
                    // The direction runs from the locator to the camera, so LookRotation points
                    // each effect's forward axis at the camera with world up kept upright.
                    Vector3 dir = Vector3.Normalize(cam.transform.position - data.Locator.transform.position);
                    Quaternion rot = Quaternion.LookRotation(dir, Vector3.up);
                    SpawnMainEffect(data.Locator, data.Type, rot, data.Delay);
                }
            }
        }
    }

    private void SpawnMainEffect(Transform parent, UpgradeEffectType type, Quaternion rotation, float delay)
    {
        LeanTween.delayedCall(this.gameObject, delay, () =>
        {
            EffectData effectData = GetEffectData(type);
            // The rotation is fixed when CreateEffects runs and is not updated if the camera moves
            // during the delay.
            EffectController effect = ParticleManager.instance.CreateEffect(effectData, parent.position, rotation);
            if (effect != null)
            {
                effect.transform.SetParent(parent);
                // Resetting the local scale after parenting undoes any scale picked up from the
                // locator.
                effect.transform.localScale = Vector3.one;
            }
        });
    }

    private EffectData GetEffectData(UpgradeEffectType upgradeEffectData)
    {
        EffectData effectData = new EffectData();

        switch (upgradeEffectData)
        {
            case UpgradeEffectType.UpgradeEffectLarge:
                effectData = ParticleManager.instance.SafariParkUpgradeEffectLarge;
                break;
            case UpgradeEffectType.UpgradeEffectMedium:
                effectData = ParticleManager.instance.SafariParkUpgradeEffectMedium;
                break;
            case UpgradeEffectType.UpgradeEffectSmall:
                effectData = ParticleManager.instance.SafariParkUpgradeEffectSmall;
                break;
            // Unknown types log a warning and return the empty EffectData created above.
            default:
                Log.Warning(this, "Unknown safari park upgrade effect type");
                break;
        }
        return effectData;
    }
}
