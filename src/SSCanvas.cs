/*
 * Fades a whole object hierarchy by writing one alpha value into every child SpriteRenderer color,
 * every TextMesh color and each shared material that has an _Alpha property. Awake gathers these
 * once, including inactive children. SetAlpha applies a value only when it differs from CurAlpha
 * by more than 0.01. FadeToAlpha animates toward a target through a half-second LeanTween value
 * tween keyed to this gameObject, and despawn and destroy cancel that tween.
 */
using UnityEngine;
using System.Collections.Generic;

public class SSCanvas : MonoBehaviour {
    SpriteRenderer[] SpriteRenderers;
    TextMesh[] TextMeshes;
    Material[] AlphaMats;
    float CurAlpha = 1.0f;

    private void Awake() {
        SpriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
        TextMeshes = gameObject.GetComponentsInChildren<TextMesh>(true);
        
        // mesh renderer shaders
        List<Material> mats = new List<Material>();
        MeshRenderer[] meshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>(true);
        foreach(MeshRenderer mesh in meshRenderers) {
            // These are shared materials, so setting _Alpha on one changes every renderer using
            // it. Contains keeps each material once, so each gets one SetFloat per change.
            if(mesh.sharedMaterial != null && mesh.sharedMaterial.HasProperty("_Alpha")) {
                if(!mats.Contains(mesh.sharedMaterial)) {
                    mats.Add(mesh.sharedMaterial);
                }
            }
        }
        AlphaMats = mats.ToArray();

        // this is required to force the alpha values set in editor
        CurAlpha = 0.0f;
        SetAlpha(1.0f);
    }

    private void OnSpawned() {
        // The same reset runs on spawn, so a reused object starts fully opaque even if it was
        // faded out before.
        CurAlpha = 0.0f;
        SetAlpha(1.0f);
    }

    private void OnDespawned() {
        LeanTween.cancel(gameObject);
    }

    public void SetAlpha(float value) {
        // value should be 0.0 - 1.0
        if(Mathf.Abs(value - CurAlpha) > 0.01f) {
            CurAlpha = value;
            if(SpriteRenderers != null) {
                for(int i = 0; i < SpriteRenderers.Length; i++) {
                    Color color = SpriteRenderers[i].color;
                    color.a = value;
                    SpriteRenderers[i].color = color;
                }
            }

            if(TextMeshes != null) {
                for(int j = 0; j < TextMeshes.Length; j++) {
                    Color color = TextMeshes[j].color;
                    color.a = value;
                    TextMeshes[j].color = color;
                }
            }

            if(AlphaMats != null) {
                for(int k = 0; k < AlphaMats.Length; k++) {
                    AlphaMats[k].SetFloat("_Alpha", value);
                }
            }
        }
    }

    public void FadeToAlpha(float destAlpha) {
        if(CurAlpha != destAlpha) {
            // Any running fade is cancelled first, so two tweens never drive SetAlpha at once; the
            // new fade starts from the last applied alpha.
            LeanTween.cancel(gameObject);
            LeanTween.value(gameObject, CurAlpha, destAlpha, 0.5f).setOnUpdate((float value) => {
                SetAlpha(value);
            });
        }
    }

    void OnDestroy() {
        LeanTween.cancel(gameObject);
    }
}
