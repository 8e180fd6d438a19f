/*
 * View for a column breaker block. It adds a line-breaker particle effect, sized by the model's
 * EffectDistances, to both the normal break and the butterfly break, and leaves the rest of the
 * break handling to BlockView.
 */
using UnityEngine;

public class ColumnBreakerView : BlockView
{
    public ColumnBreakerModel MyColumnBreaker;

    public override BlockModel Model
    {
        get
        {
            return MyColumnBreaker;
        }
        set
        {
            MyColumnBreaker = value as ColumnBreakerModel;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        MyColumnBreaker = bm as ColumnBreakerModel;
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
                    // Identity rotation leaves the effect unrotated; RowBreakerView uses the same
                    // call turned 90 degrees about Z.
                    ParticleManager.instance.CreateLineBreakerEffect(MyTileView.transform.position, Quaternion.identity, MyColumnBreaker.EffectDistances);
                });
        }

        base.Break(delay);
    }

    public override void BreakFromButterfly(float delay, int x, int y)
    {
        // Runs the base butterfly break first. The delayed effect is attached to the board view's
        // game object, not this block's, and IgnoreBreakEffect is not checked on this path.
        base.BreakFromButterfly(delay, x, y);
        if (ParticleManager.instance != null && MyTileView != null && BoardUtil.BoardView != null)
        {
            LeanTween.delayedCall(BoardUtil.BoardView.gameObject, delay,
                () =>
                {
                    ParticleManager.instance.CreateLineBreakerEffect(MyTileView.transform.position, Quaternion.identity, MyColumnBreaker.EffectDistances);
                });
        }
    }
}
