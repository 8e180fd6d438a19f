/// <summary>
/// Typed key-value store: generic Has and Get, Set taking any object, and Del.
/// </summary>
public interface IPersistableMap
{
    bool Has<T>(string key);
    T Get<T>(string key);
    void Set(string key, object value);
    void Del(string key);
}
