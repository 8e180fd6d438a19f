/*
 * VineModel is a hidden-lock container, breakable from adjacent cells. A successful break removes
 * it from the board's vine list and stops vine spreading.
 */
using UnityEngine;

[System.Serializable]
public class VineModel : ContainerModel
{
	public VineModel() {
		Type = BlockTypes.VINE;
	}
	public override bool AdjacentlyBreakable
	{
		get {
			return true;
		}
	}
	public override LockType MyLockType {
		get {
			return LockType.HIDDEN;
		}
	}
	public override string ShortName ()
	{
		return "vine";
	}
    public override bool Break(float delay = 0f, bool ignoreEffect = false)
    {
        bool broke = base.Break(delay, ignoreEffect);
        // The board's vine list and spread flag change only when the base break succeeds and the
        // list exists.
        if (broke && MyBoardModel != null && MyBoardModel.VinesOnBoard != null)
        {
            MyBoardModel.WillSpreadVines = false;
            MyBoardModel.VinesOnBoard.Remove(this);
        }

        return broke;
    }
	public override BlockModel Copy ()
	{
		return JsonUtility.FromJson<VineModel>(this.ToJson());
	}
}
