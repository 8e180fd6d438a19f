using System.Text;
using LitJson;

/// <summary>
/// The egg buried in a tile (kept beside the tile's blocks, not in them). It is collected once.
/// </summary>
public class GoldModel
{
    public delegate void CollectHandler(float delay);

    public bool Collected;

    private event CollectHandler _collectEvent = delegate { };

    public void RegisterForCollectGoldEvent(CollectHandler handler)
    {
        _collectEvent += handler;
    }

    public void UnregisterForCollectGoldEvent(CollectHandler handler)
    {
        _collectEvent -= handler;
    }

    public void Collect(float delay)
    {
        if (!Collected)
        {
            Collected = true;
            _collectEvent(delay);
        }
    }

    /// <summary>
    /// Only the egg's presence is saved, as true.
    /// </summary>
    public string ToJson(bool compressed = false, JsonWriter wr = null)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter writer = wr != null ? wr : new JsonWriter(sb);
        writer.Write(true);
        return sb.ToString();
    }

    public static GoldModel FromJsonData(JsonData jsonData)
    {
        return new GoldModel();
    }
}
