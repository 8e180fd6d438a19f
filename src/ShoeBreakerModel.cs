/*
 * ShoeBreakerModel is a special block whose successful break also tells the board, through
 * BreakShoe, that a shoe was broken.
 */
using UnityEngine;

[System.Serializable]
public class ShoeBreakerModel : BlockModel
{
	public ShoeBreakerModel(){
		_pointValue = 2500;
		Type = BlockTypes.SHOE;
	}
	public override bool IsSpecialType
	{
		get {
			return true;
		}
	}
	public override bool Break (float delay = 0f, bool ignoreEffect = false)
	{
		// BreakShoe runs only when the base break succeeds on this call and the block is attached
		// to both a board and a tile.
		if(base.Break(delay, ignoreEffect)){
			if(MyBoardModel != null && MyTileModel != null){
				MyBoardModel.BreakShoe();
			}
		}
		return Broken;
	}
	public override BlockModel Copy () 
	{
		return JsonUtility.FromJson<ShoeBreakerModel>(this.ToJson());
	}
}
