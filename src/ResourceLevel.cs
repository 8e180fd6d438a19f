using UnityEngine;

/// <summary>
/// A level shipped in Resources, under Json/ (or JsonCompressed/ for the minified copies).
/// </summary>
public class ResourceLevel : ILevelSelection
{
    private string _name;
    private bool _compressed;

    public ResourceLevel(string name, bool compressed)
    {
        _name = name;
        _compressed = compressed;
    }

    public string Name
    {
        get { return _name; }
    }

    /// <summary>
    /// Null when no such level ships.
    /// </summary>
    public string GetJson()
    {
        TextAsset asset = Resources.Load<TextAsset>((_compressed ? "JsonCompressed/" : "Json/") + _name);
        return asset != null ? asset.text : null;
    }
}
