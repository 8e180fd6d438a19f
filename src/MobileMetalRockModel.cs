/*
 * Block model for a mobile metal rock: it cannot be penetrated, breaks at least once, and is
 * cloned by a round trip through its uncompressed JSON.
 */
using System;
using LitJson;
using UnityEngine;

[Serializable]
public class MobileMetalRockModel : FlanModel
{
    public MobileMetalRockModel()
    {
        Type = BlockTypes.MOBILE_METAL_ROCK;

        // A break count of zero after base construction is raised to 1.
        if (Breaks == 0)
        {
            Breaks = 1;
        }
    }

	public override bool IsPenetrable { get { return false; } }

    public override string ShortName()
    {
        return "mobile_metal_rock";
    }

    public override BlockModel Copy()
    {
        string json = this.ToJson(false, null);
        MobileMetalRockModel clone = JsonUtility.FromJson<MobileMetalRockModel>(json);
        return clone;
    }
}
