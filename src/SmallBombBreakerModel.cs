/*
 * SmallBombBreakerModel is a power-up block that, after a successful base break, triggers the
 * board's small bomb effect with its own colour.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SmallBombBreakerModel : BlockModel
{
	public SmallBombBreakerModel(){
		_pointValue = 500;
	}
	public override bool IsPowerUp
	{
		get {
			return true;
		}
	}
	public override bool Break (float delay = 0f, bool ignoreEffect = false)
	{
		if(base.Break(delay, ignoreEffect)){
			// With ignoreEffect set, the block still breaks but no bomb effect is triggered.
			if(MyBoardModel != null && MyTileModel != null && !ignoreEffect){
				MyBoardModel.BreakSmallBomb(MyTileModel,
					new List<BlockColors>(){Color}, delay);
			}
		}
		return Broken;
	}
	public override BlockModel Copy () 
	{
		return JsonUtility.FromJson<SmallBombBreakerModel>(this.ToJson());
	}
}
