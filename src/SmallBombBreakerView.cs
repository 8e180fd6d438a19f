/// <summary>
/// Block view whose Model property and initialisation store the given model as a
/// SmallBombBreakerModel, null for any other type, then defer to the base view.
/// </summary>
public class SmallBombBreakerView : BlockView
{
    public SmallBombBreakerModel MySmallBombBreaker;

    public override BlockModel Model
    {
        get
        {
            return this.MySmallBombBreaker;
        }
        set
        {
            this.MySmallBombBreaker = value as SmallBombBreakerModel;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        this.MySmallBombBreaker = bm as SmallBombBreakerModel;
        base.InitFromBlockModel(bm);
    }
}
