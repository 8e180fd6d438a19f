/*
 * View for a cross breaker block that only binds the typed model and relies on BlockView for every
 * behaviour.
 */
using UnityEngine;

public class CrossBreakerView : BlockView
{
    public CrossBreakerModel MyCrossBreaker;

    public override BlockModel Model
    {
        get
        {
            return MyCrossBreaker;
        }
        set
        {
            MyCrossBreaker = value as CrossBreakerModel;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        MyCrossBreaker = bm as CrossBreakerModel;
        base.InitFromBlockModel(bm);
    }
}
