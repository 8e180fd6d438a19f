/*
 * View for a layered ice block that plays the same cover-break sound whether one layer breaks or
 * the whole block is destroyed.
 */
using UnityEngine;

public class IceView : LayeredBlockView
{
    public IceModel MyIceModel;

    public override BlockModel Model
    {
        get
        {
            return MyIceModel;
        }
        set
        {
            MyIceModel = value as IceModel;
        }
    }

    protected override LayeredBlockModel LayeredBlock
    {
        get
        {
            return MyIceModel;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        MyIceModel = bm as IceModel;
        base.InitFromBlockModel(bm);
    }

    protected override void breakLayer()
    {
        SoundManager.PlaySFX("break_cover");
    }

    protected override void destroySFX()
    {
        SoundManager.PlaySFX("break_cover");
    }
}
