/*
 * A 500-point breaker block that triggers a cross-shaped break from its own tile once its own
 * break succeeds. The break is limited to its own color. The board effect is skipped when
 * ignoreEffect is set or when the block is not placed on a board and tile.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[System.Serializable]
public class CrossBreakerModel : BlockModel {

    public CrossBreakerModel() : base() {
        _pointValue = 500;
    }

    public override bool Break(float delay = 0, bool ignoreEffect = false) {
        if (base.Break(delay, ignoreEffect)) {
            if (MyBoardModel != null && MyTileModel != null) {
                if (!ignoreEffect) {
                    MyBoardModel.BreakCross(MyTileModel, new List<BlockColors> { Color }, delay);
                }
            }
        }

        // Returns the Broken state rather than base.Break's result, so the caller learns the
        // block's state even when the cross effect did not run.
        return Broken;
    }

    public override BlockModel Copy() {
        return JsonUtility.FromJson<CrossBreakerModel>(ToJson());
    }
}
