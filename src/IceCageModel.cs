/*
 * A 400-point container that is always breakable by adjacent matches and is named "ice_cage" in
 * serialized and string form.
 */
using UnityEngine;
using LitJson;

[System.Serializable]
public class IceCageModel : ContainerModel {

    public IceCageModel() : base() { 
        _pointValue = 400;
    }

    public override bool AdjacentlyBreakable
    {
        get
        {
            return true;
        }
    }

    public override string ShortName() {
        return "ice_cage";
    }
    
    public override BlockModel Copy() {
        return JsonUtility.FromJson<IceCageModel>(ToJson());
    }
}
