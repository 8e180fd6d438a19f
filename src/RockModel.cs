/*
 * A 400-point layered rock that stays in place. When its last layer breaks on a tile holding
 * uncollected gold, it collects an egg on the board and collects the gold with the same delay. It
 * then reports the collection to analytics and clears the gold from the tile.
 */
using LitJson;
using UnityEngine;

[System.Serializable]
public class RockModel : LayeredBlockModel {

    public RockModel() : base() {
        _pointValue = 400;
    }

    public override bool IsStationary {
        get {
            return true;
        }
    }

    public override bool Break(float delay = 0.0f, bool ignoreEffect = false) {
        if (base.Break(delay, ignoreEffect)) {
            if (MyBoardModel != null && MyTileModel != null && MyTileModel.HasGold()) {
                if (!MyTileModel.MyGold.Collected) {
                    MyBoardModel.CollectEgg(delay);
                    MyTileModel.MyGold.Collect(delay);

                    ServiceManager.Analytics.GoldCollected(new Vector2Int(X, Y));

                    // Clearing the gold makes HasGold false, so no later break on this tile
                    // collects it again.
                    MyTileModel.SetGold(null);
                }
            }
        }

        return Broken;
    }

    public override string ShortName() {
        return "rocks";
    }
    

    public override BlockModel Copy() {
        return JsonUtility.FromJson<RockModel>(ToJson());
    }
}
