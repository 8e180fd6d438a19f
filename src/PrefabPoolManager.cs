/*
 * Keeps one PrefabPool per prefab name and maps each spawned instance's ID back to that name, so
 * Despawn can find the right pool. Spawn makes a growable pool on a name's first use, then places
 * and activates the object and broadcasts OnSpawned. Despawn broadcasts OnDespawned and
 * deactivates the object, then either returns it to its pool or destroys it, depending on the cull
 * size.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabPoolManager
{
	private int _initialSize;
	/// <summary>
	/// -1 turns off culling on despawn. Otherwise an object is destroyed on despawn when its pool's
	/// Count is above this value: with 4, a pool Count of 5 culls it.
	/// </summary>
	private int _cullSize = -1;

	private Dictionary<string, PrefabPool<GameObject>> _prefabToPool = new Dictionary<string, PrefabPool<GameObject>>();
	/// <summary>
	/// An entry exists only while its instance is spawned, from Spawn until Despawn or Clear.
	/// </summary>
	private Dictionary<int, string> _IDToPrefab = new Dictionary<int, string>();

	public PrefabPoolManager(int initialSize = 0, int cullSize = -1)
	{
		_initialSize = initialSize;
		_cullSize = cullSize;
	}

	public bool IsSpawned(GameObject instObj)
	{
		return _IDToPrefab.ContainsKey(instObj.GetInstanceID());
	}

	public GameObject Spawn(GameObject prefab)
	{
		return Spawn(prefab, Vector3.zero, Quaternion.identity);
	}

	public GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		GameObject go = null;

		if (prefab != null)
		{
			PrefabPool<GameObject> pool = null;
			// Pools are keyed by name, so two prefabs with the same name share the pool built from
			// the first one.
			if (_prefabToPool.ContainsKey(prefab.name))
			{
				pool = _prefabToPool[prefab.name];
			}
			else
			{
				pool = new PrefabPool<GameObject>(_initialSize, true, prefab);
				_prefabToPool.Add(prefab.name, pool);
			}

			if (pool != null)
			{
				go = pool.Get();
				// A null from Get is treated as a destroyed idle entry: the pool is purged and Get
				// is retried once. A second null makes Spawn return null with nothing recorded.
				if (go == null)
				{
					// Null entry found.
					Log.Error(typeof(PrefabPoolManager), "PrefabPoolManager: Found null entry in " + prefab.name + " pool.");
					pool.clearNullEntries();
					go = pool.Get();
				}
			}

			if (go != null)
			{
                // Placement and activation come before the broadcast, so OnSpawned handlers see
                // the object active at its spawn pose.
                go.transform.SetPositionAndRotation(position, rotation);

				go.SetActive(true);
				go.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);

				// Recording the ID is what lets IsSpawned and Despawn recognise the object.
				_IDToPrefab[go.GetInstanceID()] = prefab.name;
			}
		}

		return go;
	}

	/// <summary>
	/// The parent is applied only when the object is freed, not culled. World position is kept when
	/// reparenting.
	/// </summary>
	public void Despawn(GameObject instObj, Transform parent = null)
	{
		if (instObj != null)
		{
			int ID = instObj.GetInstanceID();
			if (_IDToPrefab.ContainsKey(ID))
			{
				// Get prefab name.
				string prefab = _IDToPrefab[ID];
				if (_prefabToPool.ContainsKey(prefab))
				{
					// Get prefab pool.
					PrefabPool<GameObject> pool = _prefabToPool[prefab];
					if (pool != null)
					{
						// Remove object from scene, and free it.
						instObj.BroadcastMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);

						instObj.SetActive(false);

						if (_cullSize > -1 && pool.Count > _cullSize)
						{
							pool.Cull(instObj);
						}
						else
						{
							pool.Free(instObj);

							if (parent != null)
							{
								instObj.transform.SetParent(parent, true);
							}
						}

						// The ID is removed in both branches, so a second Despawn of the same
						// object logs an error.
						_IDToPrefab.Remove(ID);
					}
				}
				else
				{
					Log.Error(typeof(PrefabPoolManager), "PrefabPoolManager: prefab pool not found for object " + instObj.name);
				}
			}
			else
			{
				Log.Error(typeof(PrefabPoolManager), "PrefabPoolManager: prefab not found for object " + instObj.name);
			}
		}
	}

	public void Cull()
	{
		foreach (KeyValuePair<string, PrefabPool<GameObject>> entry in _prefabToPool)
		{
			entry.Value.Cull();
		}
	}

	/// <summary>
	/// Pools stay in the map and can be reused by later spawns. Only their instances are destroyed
	/// and the spawned IDs forgotten.
	/// </summary>
	public void Clear()
	{
		// Clear all pools.
		foreach (KeyValuePair<string, PrefabPool<GameObject>> entry in _prefabToPool)
		{
			entry.Value.Clear();
		}

		_IDToPrefab.Clear();
	}

	public int GetTotalCount()
	{
		int totalCount = 0;
		foreach (KeyValuePair<string, PrefabPool<GameObject>> entry in _prefabToPool)
		{
			// Counts both idle and spawned instances, minus those culled or cleared.
			totalCount += entry.Value.GetAllocatedCount();
		}

		return totalCount;
	}
	
	/// <summary>
	/// Per-pool peaks can happen at different times, so this sum can exceed any total that existed
	/// at once.
	/// </summary>
	public int GetTotalPeakCount()
	{
		int totalCount = 0;
		foreach (KeyValuePair<string, PrefabPool<GameObject>> entry in _prefabToPool)
		{
			totalCount += entry.Value.GetPeakAllocatedCount();
		}
		
		return totalCount;
	}
}
