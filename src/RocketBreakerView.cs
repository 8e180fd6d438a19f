/*
 * View for a rocket breaker block that only binds the typed model and relies on BlockView for
 * every behaviour.
 */
using UnityEngine;

public class RocketBreakerView : BlockView
{
    public RocketBreakerModel MyRocketModel;

    public override BlockModel Model
    {
        get
        {
            return MyRocketModel;
        }
        set
        {
            MyRocketModel = value as RocketBreakerModel;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        MyRocketModel = bm as RocketBreakerModel;
        base.InitFromBlockModel(bm);
    }
}
