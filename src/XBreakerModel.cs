/*
 * XBreakerModel is a power-up block that, when broken, clears in an X pattern through
 * BoardModel.BreakX and keeps the returned effect distances. Like the row breaker, it handles
 * breaking itself and also acts as part of a butterfly combo.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class XBreakerModel : BlockModel
{
	[HideInInspector]
	public float[] EffectDistances;

    public XBreakerModel(){
		_pointValue = 500;
		Type = BlockTypes.X_BREAKER;
	}
	public override bool IsPowerUp
	{
		get {
			return true;
		}
	}
	/// <summary>
	/// Only a breakable block that is not yet broken is processed. It reports the break, leaves its
	/// tile layer and only then runs the X effect, unless ignoreEffect is set. The X uses delay
	/// plus the activate and break delays: for example 0.1 + 0.2 + 0.3 gives 0.6. Repeat calls
	/// return true without effect.
	/// </summary>
	public override bool Break (float delay = 0f, bool ignoreEffect = false)
	{
		float actDelay = delay + GameConfig.instance.Board.XBreakerActivateDelay;
		float cascadeDelay = GameConfig.instance.Board.XBreakerCascadeDelay;
		float breakDelay = actDelay + GameConfig.instance.Board.XBreakerBreakDelay;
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
                EffectDistances = MyBoardModel.BreakX(MyTileModel,
                    new List<BlockColors>() { Color }, false, breakDelay, cascadeDelay, true, this);
            }
			BreakEvent.Invoke(delay);
		}
		return Broken;
	}

    /// <summary>
    /// The X clear runs first and the base combo handling after it, both only when board and tile
    /// are given; otherwise nothing happens.
    /// </summary>
    public override void BreakAsButterflyCombo(TileModel tile, BoardModel board, float delay)
    {
        float actDelay = delay + GameConfig.instance.Board.XBreakerActivateDelay;
        float cascadeDelay = GameConfig.instance.Board.XBreakerCascadeDelay;
        float breakDelay = actDelay + GameConfig.instance.Board.XBreakerBreakDelay;
        if (board != null && tile != null)
        {
            EffectDistances = board.BreakX(tile,
                new System.Collections.Generic.List<BlockColors>() { Color }, false, breakDelay, cascadeDelay, true, this);
            base.BreakAsButterflyCombo(tile, board, delay);
        }
    }
	/// <summary>
	/// Copies by a JSON round trip, so only fields JsonUtility restores carry over into the new
	/// instance.
	/// </summary>
	public override BlockModel Copy ()
	{
		return JsonUtility.FromJson<XBreakerModel>(this.ToJson());
	}
}
