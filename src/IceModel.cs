/*
 * A 200-point ice layer that adjacent matches never break. When its last layer goes, the board is
 * asked to check whether popsicles are revealed at the ice's cell.
 */
using LitJson;
using UnityEngine;

[System.Serializable]
public class IceModel : LayeredBlockModel {

    public IceModel() : base() {
        _pointValue = 200;
    }

    public override bool AdjacentlyBreakable
    {
        get
        {
            return false;
        }
    }

    public override bool Break(float delay = 0.0f, bool ignoreEffect = false) {
        if (base.Break(delay, ignoreEffect)) {
            // With a zero delay the popsicle check runs at once. Otherwise LeanTween schedules it
            // on the board root after the same delay given to the break.
            if (Mathf.Approximately(delay, 0)) {
                checkPopsiclesRevealed();
            } else {
                LeanTween.delayedCall(BoardUtil.BoardRoot, delay, checkPopsiclesRevealed);
            }
        }

        return Broken;
    }

    /// <summary>
    /// The board reference is checked when the call runs, since a delayed call can fire after the
    /// block has left the board.
    /// </summary>
    void checkPopsiclesRevealed() {
        if (MyBoardModel != null) {
            MyBoardModel.CheckPopsiclesRevealed(X, Y);
        }
    }

    public override string ShortName() {
        return "ice";
    }

    public override BlockModel Copy() {
        return JsonUtility.FromJson<IceModel>(ToJson());
    }
}
