/*
 * StationaryColorBlockModel is a layered block that does not move and names itself by colour.
 */
using UnityEngine;

[System.Serializable]
public class StationaryColorBlockModel : LayeredBlockModel
{
    public StationaryColorBlockModel()
    {
        _pointValue = 400;
        Type = BlockTypes.STATIONARY_COLOR_BLOCK;
        TileLayer = 6;
    }
    public override bool IsStationary
    {
        get
        {
            return true;
        }
    }
    /// <summary>
    /// A colour of none is named "any", giving "any_stationary_color_block"; any other colour uses
    /// its lower-cased name in front of the same suffix.
    /// </summary>
    public override string ShortName()
    {
        string colorString = Color.ToString().ToLower();
        if (colorString == "none")
        {
            colorString = "any";
        }
        return colorString + "_" + "stationary_color_block";
    }
    public override BlockModel Copy()
    {
        return JsonUtility.FromJson<StationaryColorBlockModel>(this.ToJson());
    }
}
