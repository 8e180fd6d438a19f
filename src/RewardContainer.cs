/*
 * Holds a named reward bundle read through LitJson: a name, a duration in seconds and a list of
 * serialized items. GetReward searches the configured named rewards for a matching name. It
 * returns null when none matches or the list is null.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class RewardContainer
{
    [LitJson.JsonInclude()]
    public int DurationSeconds;
    [LitJson.JsonInclude()]
    public string Name = string.Empty;
    [LitJson.JsonInclude()]
    public List<SerializedRedeemableItem> Items = new List<SerializedRedeemableItem>();

    public static RewardContainer GetReward(string name)
    {
        RewardContainer container = null;
        if (GameConfig.instance.NamedRewards != null)
        {
            for (int i = 0; i < GameConfig.instance.NamedRewards.Count; i++)
            {
                // The match is case-sensitive, and the first of any duplicate names wins.
                if (GameConfig.instance.NamedRewards[i].Name == name)
                {
                    container = GameConfig.instance.NamedRewards[i];
                    break;
                }
            }
        }

        return container;
    }
}
