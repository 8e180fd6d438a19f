/*
 * View for a layered rock block that keeps its 2D collider active and plays the rock sound for
 * both a layer break and destruction.
 */
using UnityEngine;

public class RockView : LayeredBlockView
{
    public RockModel MyRockModel;

    public override BlockModel Model
    {
        get
        {
            return MyRockModel;
        }
        set
        {
            MyRockModel = value as RockModel;
        }
    }

    protected override LayeredBlockModel LayeredBlock
    {
        get
        {
            return MyRockModel;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        MyRockModel = bm as RockModel;
        base.InitFromBlockModel(bm);

        // LayeredBlockView disables the collider during base init, so it is re-enabled here
        // afterwards.
        Collider2D collider = GetComponent<Collider2D>();
        if (collider != null)
        {
            collider.enabled = true;
        }
    }

    protected override void breakLayer()
    {
        SoundManager.PlaySFX("break_rocks");
    }

    protected override void destroySFX()
    {
        SoundManager.PlaySFX("break_rocks");
    }
}
