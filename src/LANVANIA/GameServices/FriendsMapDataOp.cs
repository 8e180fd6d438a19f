/*
 * Requests map data for the given friends with "friends" as the data key, then parses each raw
 * entry with PlayerData.FromObject, skipping nulls. A null raw list yields an empty array rather
 * than null.
 */
#region

using System.Collections.Generic;

#endregion

namespace LANVANIA.GameServices
{
    public class FriendsMapDataOp : Op<IList<object>, PlayerData[]>
    {
        public FriendsMapDataOp(string[] friends)
            : base("GetFriendsMapDataOp", "friends")
        {
            Params.Add("friends", friends);
        }

        public override PlayerData[] ProcessSuccessfulResponse(IList<object> rawPlayerData)
        {
            var parsedData = new List<PlayerData>();

            if (rawPlayerData != null)
            {
                for (var i = 0; i < rawPlayerData.Count; i++)
                {
                    var rawDataObject = rawPlayerData[i];
                    var pData = PlayerData.FromObject(rawDataObject);
                    if (pData != null)
                        parsedData.Add(pData);
                }
            }

            return parsedData.ToArray();
        }
    }
}
