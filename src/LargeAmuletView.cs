/*
 * Drives the on-board view of a large amulet obstacle that lights one petal per break and explodes
 * when its model says so. Each delayed Break raises a local break counter and redraws the petals
 * through SetSpriteForBreaks, and the eighth break starts a looping pre-activation effect. When
 * the model raises its explode event, Explode hides the view, frees the tile slot, plays the
 * activation and delayed warp and explode effects, and finally destroys the block. OnDisable and
 * OnDespawned tear down the lingering effect and the event link so a pooled view starts clean.
 */
using System.Collections.Generic;
using UnityEngine;

public class LargeAmuletView : LargeObstacleView {
    public LargeAmuletModel MyLargeAmuletModel;
    public List<GameObject> Petals;
    public List<GameObject> PetalLocators;

    private EffectController _preActivationEffect;
    /// <summary>
    /// Counts breaks seen by this view, reset in InitFromBlockModel; it decides how many petals are
    /// lit and when the pre-activation effect starts.
    /// </summary>
    private int breaks = 0;

    public override BlockModel Model
    {
        get { return MyLargeAmuletModel; }
        set { MyLargeAmuletModel = value as LargeAmuletModel; }
    }

    protected override LayeredBlockModel LayeredBlock
    {
        get { return MyLargeAmuletModel as LayeredBlockModel; }
    }

    protected override LargeObstacleModel LargeObstacle
    {
        get
        {
            return MyLargeAmuletModel as LargeObstacleModel;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        MyLargeAmuletModel = bm as LargeAmuletModel;
        breaks = 0;
        base.InitFromBlockModel(bm);
    }

    public override void RegisterForEvents()
    {
        base.RegisterForEvents();
        MyLargeAmuletModel.RegisterForExplodeEvent(new LargeAmuletModel.ExplodeHandler(Explode));
    }

    public override void UnregisterForEvents()
    {
        base.UnregisterForEvents();
        if (MyLargeAmuletModel != null)
        {
            MyLargeAmuletModel.UnregisterForExplodeEvent(new LargeAmuletModel.ExplodeHandler(Explode));
        }
    }

    /// <summary>
    /// Shows every petal whose index is below breaks and hides the rest, so with breaks = 3 petals
    /// 0, 1 and 2 are on. The light-up effect plays only for a petal that is switching from
    /// inactive to active and has a matching locator, so redrawing does not replay it for petals
    /// already lit.
    /// </summary>
    public override void SetSpriteForBreaks()
    {
        if (Petals != null)
        {
            for (int i = 0; i < Petals.Count; i++)
            {
                if (i < breaks)
                {
                    if (!Petals[i].activeSelf && i < PetalLocators.Count && PetalLocators[i] != null && ParticleManager.instance != null)
                    {
                        ParticleManager.instance.CreateEffect(ParticleManager.instance.LargeAmuletLightUpEffect, PetalLocators[i].transform.position, new Quaternion(), -1f);
                    }
                    Petals[i].SetActive(true);
                    
                    
                }
                else
                {
                    Petals[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// The counter and redraw run inside the delayed call, so a break is not visible until delay
    /// seconds have passed. The pre-activation effect is created only on the call where breaks
    /// becomes exactly 8, and its handle is kept so the explosion and OnDisable can stop or remove
    /// it.
    /// </summary>
    public override void Break(float delay)
    {
        LeanTween.delayedCall(gameObject, delay, delegate ()
        {
            breaks++;
            SetSpriteForBreaks();
            if (MyLargeAmuletModel != null && breaks == 8)
            {
                Vector3 effectPos = transform.position + Vector3.forward * BoardUtil.GetSpriteLayerOffset("GamePiece");
                _preActivationEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.LargeAmuletPreActivateEffect, effectPos, new Quaternion(), -1f);
            }
            
        });
    }

    /// <summary>
    /// Runs from the model's explode event. The block is hidden at once and its slot in the tile
    /// view at this block's layer is cleared. The explode effects fire after
    /// LargeAmuletExplodeEffectDelay, and the block is destroyed only after that delay plus
    /// LargeAmuletExplodeBreakDelay plus one more second, so the effects finish first.
    /// </summary>
    public void Explode()
    {
        Hide();
        if (MyTileView != null)
        {
            MyTileView.Blocks[LayeredBlock.TileLayer] = null;
        }
        ParticleManager.instance.CreateEffect(ParticleManager.instance.LargeAmuletActivateEffect, _childTransform.position, new Quaternion(), -1f);
        CreateExplodeEffects();
        LeanTween.delayedCall(gameObject, GameConfig.instance.Board.LargeAmuletExplodeEffectDelay + GameConfig.instance.Board.LargeAmuletExplodeBreakDelay + 1f, delegate ()
        {
            // Hide set alpha to 0; it is put back to 1 just before the block is destroyed.
            SetAlpha(1f);
            DestroyBlock();
        });
    }

    private void Hide()
    {
        SetAlpha(0);
        if (Petals != null)
        {
            for (int i = 0; i < Petals.Count; i++)
            {
                if (Petals[i] != null)
                {
                    Petals[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Position and config values are read now, while the delayed call runs later. The effect
    /// centre sits in the foreground sprite layer on z, and the warp range is taken from
    /// DoubleRainbowWarpRange.
    /// </summary>
    private void CreateExplodeEffects()
    {
        if (_childTransform != null)
        {
            
            Vector3 centerPos = _childTransform.position;
            centerPos.z = BoardUtil.GetSpriteLayerOffset("Foreground");
            float warpIntensity = GameConfig.instance.Board.LargeAmuletWarpIntensity;
            float warpRange = GameConfig.instance.Board.DoubleRainbowWarpRange;
            float explodeDuration = GameConfig.instance.Board.LargeAmuletWarpExplodeDuration;
            LeanTween.delayedCall(gameObject, GameConfig.instance.Board.LargeAmuletExplodeEffectDelay, delegate ()
            {    
                // The pre-activation loop started on the eighth break is stopped only at this
                // moment, so it plays until the explosion proper.
                if (_preActivationEffect != null)
                {
                    _preActivationEffect.StopEffect();
                }
                ParticleManager.instance.SetUpBounceWarpFX(centerPos, warpIntensity, warpRange, explodeDuration, GameConfig.instance.Board.LargeAmuletExplodeBreakDelay);
                ParticleManager.instance.CreateEffect(ParticleManager.instance.LargeAmuletExplodeEffect, centerPos, new Quaternion(), -1f);
            });
        }
    }

    /// <summary>
    /// The pre-activation effect is a separate object, so it is destroyed here to keep it from
    /// outliving a disabled view.
    /// </summary>
    protected override void OnDisable()
    {
        if (_preActivationEffect != null)
        {
            GameObject.Destroy(_preActivationEffect.gameObject);
            _preActivationEffect = null;
        }
        base.OnDisable();
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
        // This must run before the model is cleared, because UnregisterForEvents skips the explode
        // handler when MyLargeAmuletModel is null.
        UnregisterForEvents();
        MyLargeAmuletModel = null;
    }
}
