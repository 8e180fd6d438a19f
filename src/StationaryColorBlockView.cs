/*
 * Layered block view for stationary color blocks that keeps its model as a typed field, exposes it
 * as the layered model the base class uses, and re-enables its 2D collider after each
 * initialisation.
 */
using UnityEngine;

public class StationaryColorBlockView : LayeredBlockView
{
    public StationaryColorBlockModel MyStationaryColorBlock;

    public override BlockModel Model
    {
        get
        {
            return (BlockModel) this.MyStationaryColorBlock;
        }
        set
        {
            this.MyStationaryColorBlock = value as StationaryColorBlockModel;
        }
    }

    protected override LayeredBlockModel LayeredBlock
    {
        get
        {
            return (LayeredBlockModel) this.MyStationaryColorBlock;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        this.MyStationaryColorBlock = bm as StationaryColorBlockModel;
        base.InitFromBlockModel(bm);

        // Objects without a Collider2D are left unchanged.
        Collider2D component = this.GetComponent<Collider2D>();
        if (component != null)
            component.enabled = true;
    }
}
