using System.Collections.Generic;
using UnityEngine;

/* This code is for resources that will never need to be released because they will be requested often
 * Now we can load it once and just keep a reference to it
 */
public static class PersistentResources
{
    /// <summary>
    /// Entries are only removed by UnRefAll, so every loaded asset stays referenced until then.
    /// </summary>
    static Dictionary<string, Object> _resources = new Dictionary<string, Object>();
	public static T Load<T>(string resName) where T : Object
	{
		T toReturn = null;

		if(_resources.ContainsKey(resName))
		{
			// A different T for a cached name casts to null.
			toReturn = _resources[resName] as T;
		}
		else
		{
			toReturn = Resources.Load<T>(resName);
			// A failed load is cached as null too, so later requests for that name return null
			// without retrying.
			_resources.Add(resName, toReturn);
		}

		return toReturn;
	}

	public static GameObject Load( string resName)
	{
		return Load<GameObject>(resName);
	}

	public static void UnRefAll()
	{
		_resources.Clear();
	}

}
