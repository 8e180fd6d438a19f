/*
 * Block view for the shoe breaker model that, once initialised, sways its child transform in a
 * looping tween and plays its own break sound when destroyed. The tween is started at most once
 * and is cancelled when the object is disabled or despawned, so initialising again afterwards
 * starts a fresh one.
 */
using UnityEngine;

public class ShoeBreakerView : BlockView
{
    public ShoeBreakerModel MyShoeBreaker;
    private LTDescr _idleAnimTween;

    public override BlockModel Model
    {
        get
        {
            return this.MyShoeBreaker;
        }
        set
        {
            this.MyShoeBreaker = value as ShoeBreakerModel;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        // The sorting layer is set before base initialisation runs.
        this.SetSpriteSortingLayer("GamePiece");
        this.MyShoeBreaker = bm as ShoeBreakerModel;
        base.InitFromBlockModel(bm);
        this.PlayShoeIdleAnimation();
    }

    public void PlayShoeIdleAnimation()
    {
        if (this._childTransform != null)
        {
            float rotateY = 10f;
            float rotateZ = 7.5f;

            // This check keeps repeated calls from stacking a second looping tween.
            if (this._idleAnimTween == null)
            {
                // Tweens 0 to 1 over 4 s, repeating forever (-1) and shaped by the config curve;
                // each value scales a rotation of up to 10 degrees about Y and 7.5 about Z.
                this._idleAnimTween = LeanTween.value(gameObject, 0.0f, 1f, 4f).setRepeat(-1).setEase(GameConfig.instance.Board.TokenIdleCurve).setOnUpdate((System.Action <float>) (value =>
                    {
                        if (this._childTransform != null)
                        {
                            Vector3 vector3 = new Vector3(0.0f, rotateY * value, rotateZ * value);
                            this._childTransform.localRotation = Quaternion.Euler(vector3);
                        }
                    }));
            }

        }
    }

    public void StopIdleAnimation()
    {
        if (this._idleAnimTween != null)
        {
            this._idleAnimTween.cancel();
            // Cleared so a later PlayShoeIdleAnimation can start a new tween.
            this._idleAnimTween = (LTDescr)null;
        }
    }

    protected override void OnDisable()
    {
        this.StopIdleAnimation();
        base.OnDisable();
    }

    protected override void OnDespawned()
    {
        this.StopIdleAnimation();
        base.OnDespawned();
    }

    protected override void destroySFX()
    {
        SoundManager.PlaySFX("break_turtle_token");
    }
}
