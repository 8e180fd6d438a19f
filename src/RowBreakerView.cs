/*
 * View for a row breaker block. It adds a line-breaker particle effect, rotated 90 degrees about Z
 * and sized by the model's EffectDistances, to both the normal break and the butterfly break.
 */
using UnityEngine;

public class RowBreakerView : BlockView
{
    public RowBreakerModel MyRowBreaker;

    public override BlockModel Model
    {
        get
        {
            return MyRowBreaker;
        }
        set
        {
            MyRowBreaker = value as RowBreakerModel;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        MyRowBreaker = bm as RowBreakerModel;
        base.InitFromBlockModel(bm);
    }

    public override void Break(float delay)
    {
        // The effect is skipped when the model sets IgnoreBreakEffect, but base.Break still runs
        // in every case.
        if (ParticleManager.instance != null && MyTileView != null && !Model.IgnoreBreakEffect)
        {
            LeanTween.delayedCall(this.gameObject, delay,
                () =>
                {
                    // The 90 degree Z rotation turns the line effect a quarter turn relative to
                    // the column breaker's unrotated effect.
                    ParticleManager.instance.CreateLineBreakerEffect(MyTileView.transform.position, Quaternion.Euler(0.0f, 0.0f, 90.0f), MyRowBreaker.EffectDistances);
                });
        }

        base.Break(delay);
    }

    public override void BreakFromButterfly(float delay, int x, int y)
    {
        // Runs the base butterfly break first. The delayed effect is attached to the board view's
        // game object, and IgnoreBreakEffect is not checked on this path.
        base.BreakFromButterfly(delay, x, y);
        if (ParticleManager.instance != null && MyTileView != null && BoardUtil.BoardView != null)
        {
            LeanTween.delayedCall(BoardUtil.BoardView.gameObject, delay,
                () =>
                {
                    ParticleManager.instance.CreateLineBreakerEffect(MyTileView.transform.position, Quaternion.Euler(0.0f, 0.0f, 90.0f), MyRowBreaker.EffectDistances);
                });
        }
    }
}
