/*
 * A special block worth 300 points. When it breaks on a board and a tile, it asks the board to
 * break a rotater of its type.
 */
using System;

[Serializable]
public class RotaterBreakerModel : BlockModel
{
    public RotaterBreakerModel()
    {
        _pointValue = 300;
    }

    public override bool IsSpecialType
    {
        get { return true; }
    }

    public override bool Break(float delay = 0.0f, bool ignoreEffect = false)
    {
        // Skipped when ignoreEffect is set or when the block is not attached to both a board and a
        // tile.
        if (base.Break(delay, ignoreEffect) && MyBoardModel != null && MyTileModel != null && !ignoreEffect)
        {
            MyBoardModel.BreakBoardRotater(Type, delay);
        }

        return Broken;
    }

    public override BlockModel Copy()
    {
        return UnityEngine.JsonUtility.FromJson<RotaterBreakerModel>(ToJson());
    }
}
