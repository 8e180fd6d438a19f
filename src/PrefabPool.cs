/*
 * Pools instances of one prefab. Each allocation instantiates the prefab and records the instance
 * by instance ID, so counts, culling and clearing can reach every object the pool created. Cull
 * and Clear destroy recorded instances, while clearNullEntries only drops destroyed entries from
 * the idle stack.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabPool<T> : JamPool<T> where T : class, new()
{
	/// <summary>
	/// Holds every instance made by Allocate, keyed by instance ID, whether idle or spawned. Only
	/// Cull and Clear remove entries.
	/// </summary>
	private Dictionary<int, GameObject> _allocated = new Dictionary<int, GameObject>();

	private GameObject _prefabObj;
	/// <summary>
	/// Highest _allocated.Count seen so far. Culling or clearing never lowers it.
	/// </summary>
	private int _peakAllocatedCount = 0;

	public PrefabPool(int initialSize, bool allowGrow, GameObject prefab) : base(initialSize, allowGrow)
	{
		this._prefabObj = prefab;
	}

	public int GetAllocatedCount()
	{
		return _allocated.Count;
	}

	public int GetPeakAllocatedCount()
	{
		return _peakAllocatedCount;
	}

	protected override T Allocate()
	{
		GameObject go = null;

		if(_prefabObj != null)
		{
			go = GameObject.Instantiate(_prefabObj);
			if(go != null)
			{
				_allocated[go.GetInstanceID()] = go;

				if (_allocated.Count > _peakAllocatedCount)
				{
					_peakAllocatedCount = _allocated.Count;
				}
			}
		}

		return go as T;
	}

	public void clearNullEntries()
	{
		// Popping and then pushing reverses the idle order. Only entries whose objects still exist
		// are kept.
		Stack<T> newList = new Stack<T>(_initialSize);

		// Get all available pool game objects.
		while(_available.Count > 0)
		{
			T o = _available.Pop();
			GameObject go = o as GameObject;
			if(!Util.IsNullOrDestroyed(go))
			{
				newList.Push(o);
			}
		}

		this._available = newList;
	}

	public void Cull(GameObject obj = null)
	{
		if (obj == null)
		{
			if (this._available != null)
			{
				while (this._available.Count > 0)
				{
					GameObject go = (this._available.Pop()) as GameObject;
					
					if (!Util.IsNullOrDestroyed(go))
					{
						this.Cull(go);
					}
				}
			}
		}
		else
		{
			// The record is dropped before Destroy, so GetAllocatedCount falls right away.
			_allocated.Remove(obj.GetInstanceID());
			GameObject.Destroy(obj);
		}
	}

	public override void Clear()
	{
		if (_allocated != null)
		{
			// Destroys instances that are currently spawned as well as idle ones.
			foreach (KeyValuePair<int, GameObject> entry in _allocated)
			{
				GameObject obj = entry.Value;
				if(obj != null)
				{
					GameObject.Destroy(obj);
				}
			}

			_allocated.Clear();
		}

		base.Clear();
	}
}
