/*
 * Requests level data for a list of friends at one level, sending both as parameters with
 * "friends" as the data key. Each raw entry is parsed by PlayerLevelInfo.FromObject, and entries
 * that parse to null are dropped, so the array can be shorter than the input.
 */
#region

using System.Collections.Generic;

#endregion

namespace LANVANIA.GameServices
{
    public class FriendsLevelDataOp : Op<IList<object>, PlayerLevelInfo[]>
    {
        public FriendsLevelDataOp(string[] friends, int level)
            : base("GetFriendsLevelDataOp", "friends")
        {
            Params.Add("friends", friends);
            Params.Add("level", level);
        }

        public override PlayerLevelInfo[] ProcessSuccessfulResponse(IList<object> rawPlayerData)
        {
            var parsedData = new List<PlayerLevelInfo>();

            for (var i = 0; i < rawPlayerData.Count; i++)
            {
                var rawDataObject = rawPlayerData[i];

                var pData = PlayerLevelInfo.FromObject(rawDataObject);
                if (pData != null)
                    parsedData.Add(pData);
            }

            return parsedData.ToArray();
        }
    }
}
