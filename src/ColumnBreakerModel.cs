/*
 * Models the column breaker power-up. Break repeats the base class's break steps inline instead of
 * calling the base method: it marks the block broken, notifies the board with the caller's delay,
 * frees the tile layer, and has the board clear the column. The column clear uses the block's
 * color and breakDelay, and BreakColumn's result is stored in EffectDistances. The butterfly path
 * clears the column at a given tile without breaking the block.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ColumnBreakerModel : BlockModel
{
    /// <summary>
    /// Holds what the last BreakColumn call returned; it is empty until a break runs with its
    /// effect.
    /// </summary>
    [HideInInspector]
    public float[] EffectDistances;

    public ColumnBreakerModel()
    {
        _pointValue = 300;
        Type = BlockTypes.COLUMN_BREAKER;
    }

    public override bool IsPowerUp
    {
        get { return true; }
    }

    public override bool Break(float delay = 0f, bool ignoreEffect = false)
    {
        float activateDelay = delay + GameConfig.instance.Board.LineBreakerActivateDelay;
        float cascadeDelay = GameConfig.instance.Board.LineBreakerCascadeDelay;
        float breakDelay = activateDelay + GameConfig.instance.Board.LineBreakerBreakDelay;
        // Unlike BombBreakerModel, the board is told of the break at the caller's delay, while the
        // column clear starts after activation plus break delay.
        if (Breakable && !Broken)
        {
            Broken = true;
            IgnoreBreakEffect = ignoreEffect;
            if (MyBoardModel != null)
            {
                MyBoardModel.BreakBlockEvent(this, ignoreEffect, delay);
            }

            if (MyTileModel != null)
            {
                MyTileModel.RemoveBlockFromLayer(TileLayer);
            }

            // ignoreEffect or a missing board or tile skips the column clear, but the block is
            // still broken and BreakEvent still fires.
            if (MyBoardModel != null && MyTileModel != null && !ignoreEffect)
            {
                EffectDistances = MyBoardModel.BreakColumn(MyTileModel, new List<BlockColors>() { Color }, 0, false, breakDelay, cascadeDelay, true, this);
            }
            BreakEvent.Invoke(delay);
        }
        return Broken;
    }

    public override void BreakAsButterflyCombo(TileModel tile, BoardModel board, float delay)
    {
        float activateDelay = delay + GameConfig.instance.Board.LineBreakerActivateDelay;
        float cascadeDelay = GameConfig.instance.Board.LineBreakerCascadeDelay;
        float breakDelay = activateDelay + GameConfig.instance.Board.LineBreakerBreakDelay;
        if (board != null && tile != null)
        {
            // The clear runs from the given tile, and EffectDistances is replaced even though the
            // block itself is not broken.
            EffectDistances = board.BreakColumn(tile, new List<BlockColors>() { Color }, 0, false, breakDelay, cascadeDelay, true, this);
            base.BreakAsButterflyCombo(tile, board, delay);
        }
    }

    public override BlockModel Copy()
    {
        string json = ToJson();
        return JsonUtility.FromJson<ColumnBreakerModel>(json);
    }
}
