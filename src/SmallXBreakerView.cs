/// <summary>
/// Block view that keeps its model as a SmallXBreakerModel, set through Model or initialisation; a
/// model of another type leaves the field null.
/// </summary>
public class SmallXBreakerView : BlockView
{
    public SmallXBreakerModel MySmallXBreaker;

    public override BlockModel Model
    {
        get
        {
            return this.MySmallXBreaker;
        }
        set
        {
            this.MySmallXBreaker = value as SmallXBreakerModel;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        this.MySmallXBreaker = bm as SmallXBreakerModel;
        base.InitFromBlockModel(bm);
    }
}
