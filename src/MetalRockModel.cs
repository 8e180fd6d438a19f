/*
 * A 200-point layered block of type METAL_ROCK that stays in place and is not penetrable,
 * swappable or matchable. It sits on tile layer 6, as large obstacles do, and is written as
 * "metal_rock".
 */
using LitJson;
using UnityEngine;

[System.Serializable]
public class MetalRockModel : LayeredBlockModel {

    public MetalRockModel() : base() {
        TileLayer = 6;
        Swappable = false;
        Matchable = false;
        _pointValue = 200;
        Type = BlockTypes.METAL_ROCK;
    }
    
    public override bool IsStationary {
        get {
            return true;
        }
    }

    public override bool IsPenetrable
    {
        get
        {
            return false;
        }
    }

    public override string ShortName() {
        return "metal_rock";
    }

    public override BlockModel Copy() {
        return JsonUtility.FromJson<MetalRockModel>(ToJson());
    }
}
