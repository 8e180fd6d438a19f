/*
 * Wraps a caller's dictionary in a read-only view offering count, key lookup and enumeration of
 * values; only the reference is stored, so later changes to that dictionary show through.
 */
using System.Collections;
using System.Collections.Generic;

public class ImmutableDictionary<T, V> : IEnumerable<V>
{
	private IDictionary<T, V> _dict;
	public ImmutableDictionary(IDictionary<T, V> inDict) 
	{
		_dict = inDict;
	}

	public int Count
	{
		get { return _dict.Count; }
	}

	public bool TryGetValue(T id, out V value)
	{
		return _dict.TryGetValue(id, out value);
	}
	public override string ToString()
	{
		return string.Format("[ImmutableDictionary count="+this.Count+"]");
	}

	#region IEnumerable implementation
	public IEnumerator<V> GetEnumerator ()
	{
		foreach (V v in _dict.Values) 
		{
			yield return v;
		}
	}
	IEnumerator IEnumerable.GetEnumerator ()
	{
		return GetEnumerator();
	}
	#endregion

	public static ImmutableDictionary<T, V> Empty
	{
		// Each read allocates a new wrapper over a new empty dictionary.
		get { return new ImmutableDictionary<T, V>(new Dictionary<T, V>()); }
	}
}
