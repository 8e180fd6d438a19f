using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;

/// <summary>
/// A warp on a tile's container layer: whenever its tile is empty after a move, a piece from its
/// loot pool appears in it. The piece stays put but matches and breaks as usual.
/// </summary>
[System.Serializable]
public class GatewayModel : ContainerModel
{
    public const string JSON_POOL_ID = "l_t";

    public int PowerupPoolId;
    [System.NonSerialized]
    public List<BlockValuePair> PowerupSpawns;

    public GatewayModel()
    {
        Type = BlockTypes.GATEWAY;
        Breakable = false;
    }

    public override LockType MyLockType
    {
        get { return LockType.EXPOSED; }
    }

    /// <summary>
    /// True when a piece warped in.
    /// </summary>
    public bool WarpIn()
    {
        bool warped = false;
        if (MyTileModel != null && MyBoardModel != null && MyTileModel.IsOpenForWarpIn())
        {
            BlockModel loot = BoardModel.SelectRandomLoot(PowerupSpawns, MyBoardModel.ColorRatios);
            if (loot != null)
            {
                MyTileModel.WarpInBlockFromGateway(loot);
                warped = true;
            }
        }
        return warped;
    }

    /// <summary>
    /// The compressed form adds the pool id: {"name":"gateway","l_t":0}.
    /// </summary>
    public override string ToJson(bool compressed = false, JsonWriter wr = null)
    {
        if (!compressed)
        {
            return base.ToJson(false, wr);
        }
        StringBuilder sb = new StringBuilder();
        JsonWriter writer = wr != null ? wr : new JsonWriter(sb);
        writer.WriteObjectStart();
        writer.WritePropertyName("name");
        writer.Write(ShortName());
        writer.WritePropertyName(JSON_POOL_ID);
        writer.Write(PowerupPoolId);
        writer.WriteObjectEnd();
        return sb.ToString();
    }

    public override BlockModel Copy()
    {
        return JsonUtility.FromJson<GatewayModel>(ToJson());
    }
}
