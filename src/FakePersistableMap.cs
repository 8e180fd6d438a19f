/*
 * In-memory IPersistableMap backed by this dictionary. Each member passes the dictionary to the
 * matching Data helper, and Get returns default(T) whenever Has<T> reports the key absent.
 */
using System.Collections.Generic;
using gs.data;

public class FakePersistableMap : Dictionary<string, object>, IPersistableMap
{
	#region IPersistableMap implementation

	public bool Has<T>(string key)
	{
		return Data.Has<T>(this, key);
	}

	public T Get<T>(string key)
	{
		T val = default(T);
		if (Data.Has<T>(this, key))
		{
			val =  Data.Get<T>(this, key);
		}
		return val;
	}


	public void Set (string key, object value)
	{
		Data.Set<object>(this, key, value);
	}


    public void Del(string key)
    {
		Data.Del(this, key);
    }

	#endregion
}
