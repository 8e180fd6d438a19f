/*
 * WaffleModel is a layered block that is not broken from adjacent cells and copies itself by a
 * JSON round trip.
 */
using UnityEngine;

[System.Serializable]
public class WaffleModel : LayeredBlockModel
{
	public WaffleModel() {
		_pointValue = 1000;
	}
	public override bool AdjacentlyBreakable
	{
		get {
			return false;
		}
	}
	public override string ShortName ()
	{
		return "waffle";
	}
	public override BlockModel Copy () 
	{
		return JsonUtility.FromJson<WaffleModel>(this.ToJson());
	}
}
