/*
 * Models the bomb power-up block. Its Break breaks the block after an activation delay, then asks
 * the board for a bomb blast at a later break delay. The blast uses the block's own color as its
 * only color and a cascade delay, all taken from GameConfig. The butterfly path runs the same
 * blast on a given tile without breaking the block itself.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BombBreakerModel : BlockModel
{
    public BombBreakerModel()
    {
        _pointValue = 500;
        Type = BlockTypes.BOMB_BREAKER;
    }

	public override bool IsPowerUp
	{
		get { return true; }
	}

    /// <summary>
    /// The delays add up from the caller's delay. For example, with delay 0.2, activate 0.1 and
    /// break 0.3, the block breaks at 0.3 and the blast starts at 0.6.
    /// </summary>
    public override bool Break(float delay = 0f, bool ignoreEffect = false)
    {
        float activateDelay = delay + GameConfig.instance.Board.BombBreakerActivateDelay;
        float cascadeDelay = GameConfig.instance.Board.BombBreakerCascadeDelay;
        float breakDelay = activateDelay + GameConfig.instance.Board.BombBreakerBreakDelay;
        if (base.Break(activateDelay, ignoreEffect))
        {
            // With ignoreEffect the block still breaks, but no blast runs, and a block without a
            // board or tile also gets no blast.
            if (MyBoardModel != null && MyTileModel != null && !ignoreEffect)
            {
                MyBoardModel.BreakBomb(MyTileModel, new List<BlockColors>() { Color }, breakDelay, cascadeDelay, 1, true, this);
            }
        }
        return Broken;
    }

    /// <summary>
    /// The blast is centred on the given tile. The event gets the caller's delay, not the
    /// activation delay, and Broken is not set.
    /// </summary>
    public override void BreakAsButterflyCombo(TileModel tile, BoardModel board, float delay)
    {
        float activateDelay = delay + GameConfig.instance.Board.BombBreakerActivateDelay;
        float cascadeDelay = GameConfig.instance.Board.BombBreakerCascadeDelay;
        float breakDelay = activateDelay + GameConfig.instance.Board.BombBreakerBreakDelay;
        if (board != null && tile != null)
        {
            board.BreakBomb(tile, new List<BlockColors>() { Color }, breakDelay, cascadeDelay, 1, true, this);
            base.BreakAsButterflyCombo(tile, board, delay);
        }
    }

    /// <summary>
    /// Deserializes as BombBreakerModel so the copy keeps its type and overrides.
    /// </summary>
    public override BlockModel Copy()
    {
        string json = ToJson();
        return JsonUtility.FromJson<BombBreakerModel>(json);
    }
}
