/*
 * Bomb-breaker block view that keeps a typed BombBreakerModel and, after the break delay, spawns a
 * bomb particle effect at its tile for both normal and butterfly breaks.
 */
using UnityEngine;

public class BombBreakerView : BlockView
{
    // Provide access to the specific model type, as C# doesn't allow us to return a subtype in an overridden method
    public BombBreakerModel MyBombBreaker;

    public override BlockModel Model
    {
        get { return MyBombBreaker; }
        // A model of any other type is stored as null.
        set { MyBombBreaker = value as BombBreakerModel; }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        // Assigned before base, because base reads the model through the overridden Model.
        MyBombBreaker = bm as BombBreakerModel;
        base.InitFromBlockModel(bm);
    }

    public override void Break(float delay)
    {
        if ((ParticleManager.instance != null) && (MyTileView != null) && !Model.IgnoreBreakEffect)
        {
            LeanTween.delayedCall(gameObject, delay, () =>
            {
                ParticleManager.instance.CreateBombEffect(MyTileView.transform.position);
            });
        }

        base.Break(delay);
    }

    public override void BreakFromButterfly(float delay, int x, int y)
    {
        // Base runs first so MyTileView already points at the tile at (x, y); the delayed effect
        // hangs on the board view rather than this block.
        base.BreakFromButterfly(delay, x, y);

        if ((ParticleManager.instance != null) && (MyTileView != null) && (BoardUtil.BoardView != null))
        {
            LeanTween.delayedCall(BoardUtil.BoardView.gameObject, delay, () =>
                {
                    ParticleManager.instance.CreateBombEffect(MyTileView.transform.position);
                });
        }
    }
}
