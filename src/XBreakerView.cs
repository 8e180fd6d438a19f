/// <summary>
/// Block view for the X breaker model that adds a particle effect to breaking, using the model's
/// effect distances at the tile's position. A normal break schedules the effect after the given
/// delay on this object, unless the model ignores break effects, and then runs the base break. A
/// break from a butterfly runs the base break first and schedules the effect on the board view's
/// object, so cancelling this object's tweens does not drop it.
/// </summary>
public class XBreakerView : BlockView
{
    public XBreakerModel MyXBreakerModel;

    public override BlockModel Model
    {
        get
        {
            return (BlockModel) this.MyXBreakerModel;
        }
        set
        {
            this.MyXBreakerModel = value as XBreakerModel;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        this.MyXBreakerModel = bm as XBreakerModel;
        base.InitFromBlockModel(bm);
    }

    public override void Break(float delay)
    {
        if (ParticleManager.instance != null && MyTileView != null && !Model.IgnoreBreakEffect)
        {
            LeanTween.delayedCall(gameObject, delay, new System.Action(() => {
                ParticleManager.instance.CreateXBreakerEffect(this.MyTileView.transform.position, this.MyXBreakerModel.EffectDistances);
            } ));
        }

        base.Break(delay);
    }

    public override void BreakFromButterfly(float delay, int x, int y)
    {
        base.BreakFromButterfly(delay, x, y);
        if (ParticleManager.instance != null && MyTileView != null && BoardUtil.BoardView != null)
        {
            LeanTween.delayedCall(BoardUtil.BoardView.gameObject, delay, new System.Action(() => {
                ParticleManager.instance.CreateXBreakerEffect(this.MyTileView.transform.position, this.MyXBreakerModel.EffectDistances);
            } ));
        }
    }
}
