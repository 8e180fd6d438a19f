/*
 * A 200-point layered block on tile layer 0 that can be swapped but not matched; it is written
 * under the name "flan".
 */
using LitJson;
using UnityEngine;

[System.Serializable]
public class FlanModel : LayeredBlockModel {

    public FlanModel() : base() {
        _pointValue = 200;
        TileLayer = 0;
        Swappable = true;
        Matchable = false;
    }

    public override string ShortName() {
        return "flan";
    }

    public override BlockModel Copy() {
        return JsonUtility.FromJson<FlanModel>(ToJson());
    }
}
