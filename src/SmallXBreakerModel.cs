/*
 * SmallXBreakerModel is a power-up block that, after a successful base break, triggers the board's
 * small X effect with its own colour.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SmallXBreakerModel : BlockModel
{
	public SmallXBreakerModel(){
		_pointValue = 500;
	}
	public override bool IsPowerUp
	{
		get {
			return true;
		}
	}
	/// <summary>
	/// There are no default arguments here, so the defaults that apply depend on the static type of
	/// the reference the call is made through.
	/// </summary>
	public override bool Break (float delay, bool ignoreEffect)
	{
		if(base.Break(delay, ignoreEffect)){
			if(MyBoardModel != null && MyTileModel != null && !ignoreEffect){
				MyBoardModel.BreakSmallX(MyTileModel,
					new List<BlockColors>(){Color}, delay);
			}
		}
		return Broken;
	}
	public override BlockModel Copy () 
	{
		return JsonUtility.FromJson<SmallXBreakerModel>(this.ToJson());
	}
}
