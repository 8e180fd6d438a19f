/*
 * RowBreakerModel is a power-up block that, when broken, clears a row of the board through
 * BoardModel.BreakRow and keeps the returned effect distances. It handles breaking itself instead
 * of calling the base Break. It also supports being triggered as part of a butterfly combo.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class RowBreakerModel : BlockModel
{
	/// <summary>
	/// Holds whatever the last BreakRow call returned; it stays null if the effect never ran.
	/// </summary>
	[HideInInspector] public float[] EffectDistances;

	public RowBreakerModel(){
		_pointValue = 300;
		Type = BlockTypes.ROW_BREAKER;
	}
	public override bool IsPowerUp
	{
		get
		{
			return true;
		}
	}
	/// <summary>
	/// Only a breakable block that is not yet broken is processed. It reports the break, leaves its
	/// tile layer and only then runs the row effect, unless ignoreEffect is set. The row uses delay
	/// plus the activate and break delays: for example 0.1 + 0.2 + 0.3 gives a breakDelay of 0.6.
	/// Repeat calls just return true.
	/// </summary>
	public override bool Break (float delay = 0, bool ignoreEffect = false)
	{
		float actDelay = delay + GameConfig.instance.Board.LineBreakerActivateDelay;
		float cascadeDelay = GameConfig.instance.Board.LineBreakerCascadeDelay;
		float breakDelay = actDelay + GameConfig.instance.Board.LineBreakerBreakDelay;
		if(Breakable && !Broken){
			Broken = true;
			IgnoreBreakEffect = ignoreEffect;
			if(MyBoardModel != null){
                MyBoardModel.BreakBlockEvent(this, ignoreEffect, delay);
			}
            if (MyTileModel != null)
            {
                MyTileModel.RemoveBlockFromLayer(TileLayer);
            }
			if(MyBoardModel != null && MyTileModel != null &&  !ignoreEffect){
                EffectDistances = MyBoardModel.BreakRow(MyTileModel,
                    new List<BlockColors>() { Color }, 0, false, breakDelay, cascadeDelay, true, this);
            }
            
			BreakEvent.Invoke(delay);
		}
		return Broken;
	}

    public override void BreakAsButterflyCombo(TileModel tile, BoardModel board, float delay)
    {
        base.BreakAsButterflyCombo(tile, board, delay);
        float actDelay = delay + GameConfig.instance.Board.LineBreakerActivateDelay;
        float cascadeDelay = GameConfig.instance.Board.LineBreakerCascadeDelay;
        float breakDelay = actDelay + GameConfig.instance.Board.LineBreakerBreakDelay;
        if (board != null && tile != null)
        {
            EffectDistances = board.BreakRow(tile,
                new List<BlockColors>() { Color }, 0, false, breakDelay, cascadeDelay, true, this);
            base.BreakAsButterflyCombo(tile, board, delay);
        }
    }

	/// <summary>
	/// Copies by a JSON round trip, so only fields JsonUtility restores carry over into the new
	/// instance.
	/// </summary>
	public override BlockModel Copy ()
	{
		return JsonUtility.FromJson<RowBreakerModel>(this.ToJson());
	}
}
