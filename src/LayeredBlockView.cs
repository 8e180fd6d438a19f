/*
 * Base view for blocks that take several hits. The model's Breaks count picks a sprite from
 * SpritesFromAtlas. Break either destroys the block once Breaks reaches zero, or, after the delay,
 * swaps the sprite, plays a layer-break effect and calls the breakLayer hook. Subclasses override
 * LayeredBlock to expose their own typed model.
 */
using UnityEngine;

public class LayeredBlockView : BlockView
{
    // Each subclass needs its own MyLayeredBlock, but LayeredBlockView should not be making assumptions about
    // which subclass gets instantiated, so hide the member.
    [HideInSubClass]
    public LayeredBlockModel MyLayeredBlock;

    public override BlockModel Model
    {
        get
        {
            return MyLayeredBlock;
        }
        set
        {
            MyLayeredBlock = value as LayeredBlockModel;
        }
    }

    protected virtual LayeredBlockModel LayeredBlock
    {
        get
        {
            return MyLayeredBlock;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        MyLayeredBlock = bm as LayeredBlockModel;
        // The collider is turned off for every layered block; RockView turns it back on after this
        // runs.
        GetComponent<Collider2D>().enabled = false;
        base.InitFromBlockModel(bm);
        SetSpriteForBreaks();
    }

    public virtual void SetSpriteForBreaks()
    {
        // Breaks is counted from 1: Breaks 1 uses sprite 0 and Breaks 3 uses sprite 2. At zero, or
        // above the array length, the sprite is left unchanged.
        if (SpritesFromAtlas != null &&
            LayeredBlock.Breaks <= SpritesFromAtlas.Length && LayeredBlock.Breaks > 0)
        {
            SetSprite(SpritesFromAtlas[LayeredBlock.Breaks - 1] as Sprite);
        }
    }

    /// <summary>
    /// Unlike SetSpriteForBreaks, the layer count is used directly as a zero-based index.
    /// </summary>
    public void SetSpriteForLayers(int layers)
    {
        if (SpritesFromAtlas != null && layers < SpritesFromAtlas.Length && layers >= 0)
        {
            SetSprite(SpritesFromAtlas[layers] as Sprite);
        }
    }

    public override void Break(float delay)
    {
        BreakAtLocation(delay, _childTransform.position);
    }

    protected void BreakAtLocation(float delay, Vector3 effectLocation)
    {
        // No breaks left means the whole block is destroyed after the delay instead of losing one
        // layer.
        if (LayeredBlock.Breaks == 0)
        {
            LeanTween.delayedCall(this.gameObject, delay, DestroyBlock);
        }
        else
        {
            // The layer count for the effect is taken now, before the delay, rather than when the
            // callback runs.
            int numLayers = LayeredBlock.Breaks - 1;
            LeanTween.delayedCall(this.gameObject, delay, () =>
            {
                SetSpriteForBreaks();
                ParticleManager.instance.CreateLayerBreakEffect(effectLocation, numLayers, LayeredBlock.Type);
                breakLayer();
            });
        }
    }

    protected virtual void breakLayer()
    {
    }

    public override void DestroyBlock()
    {
        if (MyTileView != null)
        {
            // Clears this block's slot in its tile layer so the tile no longer references it.
            MyTileView.Blocks[LayeredBlock.TileLayer] = null;
        }

        base.DestroyBlock();
    }

    /// <summary>
    /// Lets subclasses reach BlockView's DestroyBlock directly, skipping the tile slot clearing
    /// above.
    /// </summary>
    protected void baseDestroyBlock()
    {
        base.DestroyBlock();
    }
}
