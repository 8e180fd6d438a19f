/*
 * Temporarily swaps the material of each child skinned mesh renderer for its own copy of an effect
 * material, animates two shader properties over one second, then restores the original material.
 * Init must run first: it collects the renderers and builds the copies, each carrying its original
 * material's main texture. PlayMaterialEffect then starts one LeanTween per renderer, attached to
 * that renderer's GameObject. On destroy, the tweens are cancelled, the originals are put back and
 * the copies are destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class RainbowChargeMaterialController : MonoBehaviour
{
    public Material EffectMaterial;
    public AnimationCurve RampCurve;
    public bool DebugMode;

    const float NOISE_CLIP_MULTIPLIER = 0.90f;
    const float START_RIM_AMOUNT = 0.75f;
    const float END_RIM_AMOUNT = 4.0f;

    const string NOISE_CLIP_MATERIAL_PROPERTY = "_NoiseClip";
    const string RIM_AMOUNT_MATERIAL_PROPERTY = "_RimAmount";

    /// <summary>
    /// Holds one entry per child renderer that had a shared material when Init ran; each call to
    /// Init appends without clearing.
    /// </summary>
    private List<RainbowChargeMaterialData> _dataList = new List<RainbowChargeMaterialData>();

    public void Init()
    {
        SkinnedMeshRenderer[] meshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        if (meshRenderers != null)
        {
            for (int i = 0; i < meshRenderers.Length; ++i)
            {
                SkinnedMeshRenderer renderer = meshRenderers[i];
                if (renderer != null && renderer.sharedMaterial != null)
                {
                    RainbowChargeMaterialData data = new RainbowChargeMaterialData();
                    data.SkinnedMeshRenderer = renderer;
                    data.OriginalMaterial = renderer.sharedMaterial;

                    // Create an instance of the effect material first
                    if (EffectMaterial != null)
                    {
                        // Each renderer gets its own copy, so each tween drives its own properties
                        // without touching the asset or other renderers.
                        Material materialInstance = Material.Instantiate(EffectMaterial);
                        if (materialInstance != null)
                        {
                            Texture texture = data.OriginalMaterial.GetTexture(GameConst.MATERIAL_MAIN_TEX_PROPERTY);
                            if (texture != null)
                            {
                                materialInstance.SetTexture(GameConst.MATERIAL_MAIN_TEX_PROPERTY, texture);
                            }

                            data.InstancedMaterial = materialInstance;
                        }
                    }

                    _dataList.Add(data);
                }
            }
        }
    }

    void OnEnable()
    {
        if (DebugMode)
        {
            // If Init has not yet filled the list, this call animates nothing.
            Log.Warning(this, "Debug mode is on for rainbow charge material controller");
            PlayMaterialEffect();
        }
    }

    public void PlayMaterialEffect()
    {
        AnimateMaterial();
    }

    void AnimateMaterial()
    {
        foreach (RainbowChargeMaterialData data in _dataList)
        {
            // Entries without an instanced material, as when EffectMaterial is unset, are skipped
            // and keep their original material.
            if (data.SkinnedMeshRenderer != null && data.InstancedMaterial != null && data.OriginalMaterial != null)
            {
                data.SkinnedMeshRenderer.sharedMaterial = data.InstancedMaterial;

                SkinnedMeshRenderer currentMeshRenderer = data.SkinnedMeshRenderer;
                Material instancedMaterial = data.InstancedMaterial;
                Material originalMaterial = data.OriginalMaterial;

                // Runs from 0 to 1 over one second on the renderer's GameObject, so cancelling
                // that object stops this tween.
                LeanTween.value(currentMeshRenderer.gameObject, 0.0f, 1.0f, 1.0f)
                    .setOnUpdate(delegate (float value)
                    {
                        if (instancedMaterial != null)
                        {
                            float amount = RampCurve.Evaluate(value);
                            // With ramp value 0, noise clip is 1.0 and rim is 0.75; at 0.5, clip
                            // is 0.55 and rim is 2.375; at 1, clip is 0.1 and rim is 4.0.
                            instancedMaterial.SetFloat(NOISE_CLIP_MATERIAL_PROPERTY, 1.0f - amount * NOISE_CLIP_MULTIPLIER);
                            instancedMaterial.SetFloat(RIM_AMOUNT_MATERIAL_PROPERTY, START_RIM_AMOUNT + (END_RIM_AMOUNT - START_RIM_AMOUNT) * amount);
                        }
                    })
                   .setOnComplete(() =>
                   {
                       // Restores only on completion, so a cancelled tween depends on
                       // DestroyInstancedMaterials to put the original back.
                       if (currentMeshRenderer != null && originalMaterial != null)
                       {
                           currentMeshRenderer.sharedMaterial = originalMaterial;
                       }
                   });
            }
        }
    }

    void DestroyInstancedMaterials()
    {
        foreach (RainbowChargeMaterialData data in _dataList)
        {
            SkinnedMeshRenderer renderer = data.SkinnedMeshRenderer;
            Material originalMaterial = data.OriginalMaterial;
           
            if (renderer != null)
            {
                // Cancelling first stops update callbacks from writing to a material that is about
                // to be destroyed.
                LeanTween.cancel(renderer.gameObject);
                if (originalMaterial != null)
                {
                    renderer.sharedMaterial = originalMaterial;
                }
            }

            if (data.InstancedMaterial != null)
            {
                Destroy(data.InstancedMaterial);
            }
        }
    }

    public void OnDestroy()
    {
        // Tweens from AnimateMaterial target the renderers' GameObjects, and
        // DestroyInstancedMaterials cancels those separately.
        LeanTween.cancel(this.gameObject);

        DestroyInstancedMaterials();
    }

}
