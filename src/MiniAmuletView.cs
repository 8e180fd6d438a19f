/*
 * View for a mini amulet. Its pedals are shown one by one as breaks are used up, and light-up
 * effects are parented to the pedals at init. It does not destroy itself when breaks reach zero:
 * Break creates an activation effect and frees the tile slot, and the actual teardown waits until
 * the model raises DestroyMiniAmuletEvent, which calls destroy. OnDisable removes the activation
 * effect and unregisters events.
 */
using System.Collections.Generic;
using UnityEngine;

public class MiniAmuletView : LayeredBlockView
{
    public MiniAmuletModel MyMiniAmuletModel;
    public List<GameObject> Pedals;

    /// <summary>
    /// One slot per pedal, filled at init and destroyed in destroy before the block despawns.
    /// </summary>
    private EffectController[] LightUpEffects;

    // This controller is used to attach the clear powerup effects to the block before the powerup sequence begins
    public GamePieceEffectController _activationEffect;

    // The offset of the lightup effect from each pedal
    private Vector3[] _lightUpEffectOffsets = new Vector3[] { new Vector3(0.0f, 0.25f, 0.0f), new Vector3(0.23f, -0.13f, 0.0f) };

    public override BlockModel Model
    {
        get
        {
            return MyMiniAmuletModel;
        }
        set
        {
            MyMiniAmuletModel = value as MiniAmuletModel;
        }
    }

    protected override LayeredBlockModel LayeredBlock
    {
        get
        {
            return MyMiniAmuletModel;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        MyMiniAmuletModel = bm as MiniAmuletModel;
        base.InitFromBlockModel(bm);
        SetSpriteForBreaks();
        // The model decides when the amulet is torn down by raising this event.
        MyMiniAmuletModel.DestroyMiniAmuletEvent.Register(destroy);

        if (Pedals != null)
        {
            LightUpEffects = new EffectController[Pedals.Count];
            // The loop stops before the last pedal, and an effect is kept only when a matching
            // entry exists in _lightUpEffectOffsets, which has two.
            for (int i = 0; i < (Pedals.Count - 1); ++i)
            {
                if (ParticleManager.instance != null)
                {
                    EffectController lightup = ParticleManager.instance.CreateEffect(ParticleManager.instance.MiniAmuletLightUpEffect, Pedals[i].transform.position);
                    if (lightup != null && i < _lightUpEffectOffsets.Length && Pedals[i] != null)
                    {
                        lightup.transform.SetParent(Pedals[i].transform);
                        lightup.transform.localPosition = _lightUpEffectOffsets[i];
                        LightUpEffects[i] = lightup;
                    }
                }
            }
        }
    }

    public override void SetSpriteForBreaks()
    {
        if (Pedals != null)
        {
            // Enable or disable pedals depending on the number of breaks
            for (int i = 0; i < Pedals.Count; ++i)
            {
                const int MAX_PEDALS = 3;
                // Breaks counts the hits still needed, so pedals appear as it drops: Breaks 3
                // shows none, Breaks 1 shows pedals 0 and 1, Breaks 0 shows all three.
                int numPedalsEnabled = MAX_PEDALS - MyMiniAmuletModel.Breaks;
                if (i < numPedalsEnabled)
                {
                    if (!Pedals[i].activeSelf)
                    {
                        Pedals[i].SetActive(true);
                    }
                }
                else
                {
                    Pedals[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Does not call the base Break, so no layer-break particle effect plays and the block is not
    /// destroyed here even when Breaks reaches zero.
    /// </summary>
    public override void Break(float delay)
    {
        // Animate model pedals and play sfx
        LeanTween.delayedCall(this.gameObject, delay, () =>
        {
            SetSpriteForBreaks();
            breakLayer();
        });

        if (LayeredBlock != null && LayeredBlock.Breaks == 0)
        {
            LeanTween.delayedCall(this.gameObject, delay, () =>
            {
                SpriteRenderer spriteRenderer = GetSpriteRenderer();
                if (spriteRenderer != null)
                {
                    // The cast yields null if the created effect is not a
                    // GamePieceEffectController, and then no sprite is set.
                    _activationEffect = ParticleManager.instance.CreateEffect(
                        ParticleManager.instance.MiniAmuletActivateEffect,
                        transform.position) as GamePieceEffectController;
                    if (_activationEffect != null)
                    {
                        _activationEffect.SetGamePieceSprite(spriteRenderer.sprite);
                    }
                }
            });

            // Prevent targetting once activated
            if (MyTileView != null)
            {
                // Cleared at once, not after the delay, so the tile stops referencing the block as
                // soon as the last break lands.
                MyTileView.Blocks[LayeredBlock.TileLayer] = null;
            }
        }
    }

    /// <summary>
    /// Returns the gamepiece effect controller used by the powerup clearing
    /// effects to behind all other effects in their hierarchy when multiple
    /// powerups are used at once.
    /// </summary>
    /// <returns>GamePieceEffectController</returns>
    public GamePieceEffectController getActivateEffect()
    {
        // Null until the final break's delayed callback runs, and null again after OnDisable.
        return _activationEffect;
    }

    private void destroy()
    {
        // Quickly destroy lightup effects, the should only bet present during activation
        foreach (EffectController effect in LightUpEffects)
        {
            if (effect != null)
            {
                // Only the effect objects are destroyed; the pedals themselves stay until the
                // block despawns.
                Destroy(effect.gameObject);
            }
        }
        DestroyBlock();
    }

    protected override void breakLayer()
    {
        SoundManager.PlaySFX("mini_amulet_matched_against");
    }

    /// <summary>
    /// Skips both LayeredBlockView's and BlockView's DestroyBlock: it only unregisters and
    /// despawns, because Break already cleared the tile slot.
    /// </summary>
    public override void DestroyBlock()
    {
        UnregisterForEvents();
        DespawnBlock();
    }

    protected override void OnDisable()
    {
        if (_activationEffect != null)
        {
            Destroy(_activationEffect.gameObject);
            // Nulled so that getActivateEffect no longer returns a destroyed object.
            _activationEffect = null;
        }

        base.OnDisable();
        UnregisterForEvents();
    }
}
