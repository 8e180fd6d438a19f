/*
 * View for a layered flan block that plays a sound and a shake when a layer breaks and a separate
 * sound on destruction.
 */
using UnityEngine;

public class FlanView : LayeredBlockView
{
    public FlanModel MyFlanModel;

    public override BlockModel Model
    {
        get
        {
            return MyFlanModel;
        }
        set
        {
            MyFlanModel = value as FlanModel;
        }
    }

    protected override LayeredBlockModel LayeredBlock
    {
        get
        {
            return MyFlanModel;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        MyFlanModel = bm as FlanModel;
        base.InitFromBlockModel(bm);
    }

    /// <summary>
    /// Called from LayeredBlockView's delayed layer break, after the sprite has already been
    /// swapped for the remaining breaks.
    /// </summary>
    protected override void breakLayer()
    {
        SoundManager.PlaySFX("break_coconut_layer");

        float duration = 0.4f;
        float strength = 20.0f;
        // Shakes for 0.4 seconds at strength 20, shaped by the board's block highlight curve.
        Shake(duration, strength, GameConfig.instance.Board.BlockHighlightAnimationCurve, 0.0f);
    }

    protected override void destroySFX()
    {
        SoundManager.PlaySFX("break_coconut");
    }
}
