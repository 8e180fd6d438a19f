/// <summary>
/// Layered block view that keeps its model as a WaffleModel, hands it to the layered base as its
/// layer source, and plays the same bamboo break sound both when a layer breaks and when the block
/// is destroyed.
/// </summary>
public class WaffleView : LayeredBlockView
{
    public WaffleModel MyWaffleModel;

    public override BlockModel Model
    {
        get
        {
            return (BlockModel) this.MyWaffleModel;
        }
        set
        {
            this.MyWaffleModel = value as WaffleModel;
        }
    }

    protected override LayeredBlockModel LayeredBlock
    {
        get
        {
            return (LayeredBlockModel) this.MyWaffleModel;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        this.MyWaffleModel = bm as WaffleModel;
        base.InitFromBlockModel(bm);
    }

    protected override void breakLayer()
    {
        SoundManager.PlaySFX("break_bamboo");
    }

    protected override void destroySFX()
    {
        SoundManager.PlaySFX("break_bamboo");
    }
}
