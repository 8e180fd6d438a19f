using System.Text;
using LitJson;

/// <summary>
/// An explicit link from one conveyor piece to the next, for pieces that do not point at it.
/// </summary>
public class ConveyorLink
{
    public int FromX;
    public int FromY;
    public int ToX;
    public int ToY;

    /// <summary>
    /// The form is {"fx":n,"fy":n,"tx":n,"ty":n}.
    /// </summary>
    public string ToJson(bool compressed = false, JsonWriter wr = null)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter writer = wr != null ? wr : new JsonWriter(sb);
        writer.WriteObjectStart();
        writer.WritePropertyName("fx");
        writer.Write(FromX);
        writer.WritePropertyName("fy");
        writer.Write(FromY);
        writer.WritePropertyName("tx");
        writer.Write(ToX);
        writer.WritePropertyName("ty");
        writer.Write(ToY);
        writer.WriteObjectEnd();
        return sb.ToString();
    }

    /// <summary>
    /// Null unless all four coordinates are present.
    /// </summary>
    public static ConveyorLink ConveyorLinkFromJson(JsonData jsonData)
    {
        ConveyorLink link = null;
        if (jsonData.Keys.Contains("fx") && jsonData.Keys.Contains("fy") && jsonData.Keys.Contains("tx") && jsonData.Keys.Contains("ty"))
        {
            link = new ConveyorLink();
            link.FromX = (int)jsonData["fx"];
            link.FromY = (int)jsonData["fy"];
            link.ToX = (int)jsonData["tx"];
            link.ToY = (int)jsonData["ty"];
        }
        return link;
    }
}
