/*
 * Describes one spawn point: its origin cell, animal type and facing direction. Static helpers
 * build and parse sprite names shaped like hippospawner_type_direction, with an optional _num
 * suffix. It saves as a compact LitJson object of integers or as Unity JSON, and Copy uses the
 * Unity form.
 */
using UnityEngine;
using System.Text;

using LitJson;

[System.Serializable]
public class HippoModeSpawner
{
    /// <summary>
    /// SerializeField lets JsonUtility read and write these private fields, which Copy relies on.
    /// </summary>
    [SerializeField] private Vector2Int _origin;
    [SerializeField] private BlockTypes _type;
    [SerializeField] private BoardModel.Direction _direction;

    public HippoModeSpawner()
    {
    }

    public HippoModeSpawner(Vector2Int origin, BlockTypes type, BoardModel.Direction dir)
    {
        _origin = origin;
        _type = type;
        _direction = dir;
    }

    #region getters/setters

    public Vector2Int Origin
    {
        get { return _origin; }
        set { _origin = value; }
    }

    public BlockTypes Type
    {
        get { return _type; }
        set { _type = value; }
    }

    public BoardModel.Direction Direction
    {
        get { return _direction; }
        set { _direction = value; }
    }

    #endregion

    /// <summary>
    /// E.g. HIPPO facing DOWN gives "hippospawner_hippo_down", the layout the parsers below read
    /// back.
    /// </summary>
    public static string GetSpriteName(HippoModeSpawner spawner)
    {
        return "hippospawner_" + spawner.Type.ToString().ToLower() + "_" + spawner.Direction.ToString().ToLower();
    }


    /// <summary>
    /// Needs at least one underscore for splits[1]; an unrecognized part falls back to HIPPO.
    /// </summary>
    public static BlockTypes GetTypeFromSpawnerStr(string str)
    {
        string[] splits = str.Split('_');
        return Util.ParseEnum<BlockTypes>(splits[1].ToUpper(), BlockTypes.HIPPO, false);
    }

    /// <summary>
    /// Needs at least two underscores for splits[2]; an unrecognized part falls back to DOWN.
    /// </summary>
    public static BoardModel.Direction GetDirFromSpawnerStr(string str)
    {
        string[] splits = str.Split('_');
        return Util.ParseEnum<BoardModel.Direction>(splits[2].ToUpper(), BoardModel.Direction.DOWN, false);
    }

    /// <summary>
    /// True only for exactly four parts ending in "num", e.g. "hippospawner_croc_left_num".
    /// </summary>
    public static bool IsNumberedSpawner(string str)
    {
        string[] splits = str.Split('_');
        return splits.Length == 4 && splits[3] == "num";
    }

    #region json convert stuff

    /// <summary>
    /// Compact form is {"Type":int,"Dir":int,"X":x,"Y":y}; with a caller's writer the returned
    /// string is empty.
    /// </summary>
    public virtual string ToJson(bool compressed = false, JsonWriter wr = null)
    {
        string ret = string.Empty;
        if (compressed)
        {
            StringBuilder sbJson = new StringBuilder();
            JsonWriter writer;
            if (wr == null)
            {
                writer = new JsonWriter(sbJson);
            }
            else
            {
                writer = wr;
            }

            writer.WriteObjectStart();
            // Type
            writer.WritePropertyName("Type");
            writer.Write((int)_type);

            // Direction
            writer.WritePropertyName("Dir");
            writer.Write((int)_direction);

            // Position x
            writer.WritePropertyName("X");
            writer.Write(_origin.x);

            // Position y
            writer.WritePropertyName("Y");
            writer.Write(_origin.y);

            writer.WriteObjectEnd();

            ret = sbJson.ToString();
        }
        else
        {
            ret = JsonUtility.ToJson(this);
        }

        return ret;
    }

    public static HippoModeSpawner FromJsonData(JsonData jsonData)
    {
        HippoModeSpawner ret = new HippoModeSpawner();

        // Type
        if (jsonData.Keys.Contains("Type"))
        {
            // The number is used as a position in Enum.GetValues order, not as the value, so it
            // matches ToJson's cast only for enum values running 0,1,2… without gaps; a position
            // past the count throws.
            ret.Type = (BlockTypes)System.Enum.GetValues(typeof(BlockTypes)).GetValue((int)jsonData["Type"]);
        }

        // Direction
        if (jsonData.Keys.Contains("Dir"))
        {
            ret.Direction = (BoardModel.Direction)System.Enum.GetValues(typeof(BoardModel.Direction)).GetValue((int)jsonData["Dir"]);
        }

        // Position
        if (jsonData.Keys.Contains("X") && jsonData.Keys.Contains("Y"))
        {
            // Both X and Y are needed; otherwise the origin stays (0,0).
            ret.Origin = new Vector2Int((int)jsonData["X"], (int)jsonData["Y"]);
        }

        return ret;
    }

    #endregion

    /// <summary>
    /// Goes through the Unity JSON branch of ToJson.
    /// </summary>
    public HippoModeSpawner Copy()
    {
        return JsonUtility.FromJson<HippoModeSpawner>(ToJson());
    }
}
