using System.Text;
using LitJson;

/// <summary>
/// One piece of a conveyor belt, on a tile's conveyor layer. It points in Direction; NextX/NextY
/// name the piece it hands blocks to (-1 until connected).
/// </summary>
[System.Serializable]
public class ConveyorModel : BlockModel
{
    /// <summary>
    /// Shape of the piece; the view uses its number as the sprite index.
    /// </summary>
    public enum ConveyorType
    {
        STRAIGHT,
        CORNER_LEFT,
        CORNER_RIGHT
    }

    public const string JSON_DIRECTION = "dir";
    public const string JSON_TYPE = "ct";

    public BoardModel.Direction Direction;
    public ConveyorType MyConveyorType;
    public int NextX = -1;
    public int NextY = -1;
    [System.NonSerialized]
    public ConveyorModel NextConveyor;

    public ConveyorModel()
    {
        Type = BlockTypes.CONVEYOR_BELT;
        TileLayer = TileModel.CONVEYOR_LAYER;
        Swappable = false;
        Matchable = false;
        Breakable = false;
    }

    public string PrintMe()
    {
        return "Conveyor (" + X + ", " + Y + ") " + Direction + " -> (" + NextX + ", " + NextY + ")";
    }

    /// <summary>
    /// The compressed form is {"dir":n,"ct":n}; position and links come from the tile and the board.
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
        writer.WritePropertyName(JSON_DIRECTION);
        writer.Write((int)Direction);
        writer.WritePropertyName(JSON_TYPE);
        writer.Write((int)MyConveyorType);
        writer.WriteObjectEnd();
        return sb.ToString();
    }

    public static ConveyorModel ConveyorModelFromJson(JsonData jsonData)
    {
        ConveyorModel conveyor = new ConveyorModel();
        if (jsonData.Keys.Contains(JSON_DIRECTION))
        {
            conveyor.Direction = (BoardModel.Direction)(int)jsonData[JSON_DIRECTION];
        }
        if (jsonData.Keys.Contains(JSON_TYPE))
        {
            conveyor.MyConveyorType = (ConveyorType)(int)jsonData[JSON_TYPE];
        }
        return conveyor;
    }
}
