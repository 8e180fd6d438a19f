/// <summary>
/// A level whose text was fetched and kept, named like the shipped ones ("1_12").
/// </summary>
public class CachedLevel : ILevelSelection
{
    private string _name;
    private string _json;

    public CachedLevel(string name, string json)
    {
        _name = name;
        _json = json;
    }

    public string Name
    {
        get { return _name; }
    }

    public string GetJson()
    {
        return _json;
    }
}
