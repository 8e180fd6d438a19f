/*
 * Instantiates prefabs fetched through ServiceManager.AssetManager as children of this object and
 * tracks each spawn so it can later be destroyed and unloaded. Spawn asks the manager to load by
 * name and records a LoadedAsset with the returned UID. The load callback places the instance at
 * the local origin, hides TempObject and calls the OnLoaded hook. Despawn, DespawnAll and UnRef
 * find records by instance or UID in the shared _loadedAssets list, and the static overloads first
 * look up the AssetLoader on a given GameObject. Destroying the component releases what it still
 * tracks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AssetLoader : MonoBehaviour
{
	/// <summary>
	/// One spawn request: the UID returned by the asset manager, the prefab name, and the instance,
	/// which stays null until the load callback succeeds.
	/// </summary>
	private class LoadedAsset
	{
		public uint UID;

		public string assetName;

		public GameObject assetObj;

		public LoadedAsset(string assetName, uint uid, GameObject assetObj)
		{
			this.UID = uid;
			this.assetName = assetName;
			this.assetObj = assetObj;
		}
	}

	public delegate void SpawnCB(GameObject obj);

	public bool LoadOnAwake;

	public List<string> LoadList;

	public GameObject TempObject;

	public bool NormalizeScale;

	/// <summary>
	/// Records of every spawn not yet despawned or released through UnRef; an entry is added in
	/// Spawn even before its instance exists.
	/// </summary>
	private List<LoadedAsset> _loadedAssets = new List<LoadedAsset>();

	public virtual void Awake()
	{
		OnSpawned();
	}

	/// <summary>
	/// With LoadOnAwake set, spawns each LoadList name in list order, after passing it through
	/// GetAwakePrefabName.
	/// </summary>
	private void OnSpawned()
	{
		if (LoadOnAwake && LoadList != null)
		{
			for (int i = 0; i < LoadList.Count; i++)
			{
				Spawn(GetAwakePrefabName(LoadList[i]));
			}
		}
	}

	/// <summary>
	/// Subclass hook that turns a LoadList entry into the prefab name to load; the base returns it
	/// unchanged.
	/// </summary>
	protected virtual string GetAwakePrefabName(string name)
	{
		return name;
	}

	/// <summary>
	/// Reuses an AssetLoader already on obj or adds a component of type T, then spawns on it;
	/// returns 0 for a null obj.
	/// </summary>
	public static uint Spawn<T>(GameObject obj, string prefabName, SpawnCB _cb = null) where T : Component
	{
		uint result = 0u;
		if (obj != null)
		{
			AssetLoader assetLoader = obj.GetComponent<AssetLoader>();
			if (assetLoader == null)
			{
				assetLoader = (obj.AddComponent(typeof(T)) as AssetLoader);
			}
			result = assetLoader.Spawn(prefabName, _cb);
		}
		return result;
	}

	/// <summary>
	/// Returns the manager's UID for the load, or 0 without a name. On success _cb receives the new
	/// instance; otherwise it receives the loaded object as given, which may be null.
	/// </summary>
	public uint Spawn(string prefabName, SpawnCB _cb = null)
	{
		uint num = 0u;
		if (!string.IsNullOrEmpty(prefabName))
		{
			LoadedAsset newAsset = new LoadedAsset(prefabName, 0u, null);
			num = ServiceManager.AssetManager.Load(prefabName, delegate(GameObject pfObj)
			{
				GameObject gameObject = pfObj;
				// The this check catches a loader destroyed while loading, since a destroyed Unity
				// object compares equal to null.
				if (pfObj != null && this != null)
				{
					GameObject gameObject2 = UnityEngine.Object.Instantiate(pfObj);
					if (gameObject2 != null)
					{
						gameObject = gameObject2;
						// Passing false keeps local rather than world values, and the next lines
						// reset the instance to local origin and zero rotation.
						gameObject2.transform.SetParent(base.transform, false);
						gameObject2.transform.localPosition = Vector3.zero;
						gameObject2.transform.localEulerAngles = Vector3.zero;
						if (NormalizeScale)
						{
							gameObject2.transform.localScale = Vector3.one;
						}
						if (TempObject != null)
						{
							TempObject.SetActive(false);
						}
						if (newAsset != null)
						{
							newAsset.assetObj = gameObject2;
						}
						OnLoaded(gameObject2);
					}
					else
					{
						Log.Warning(this, "Failed to instantiate asset: " + prefabName);
					}
				}
				else
				{
					Log.Warning(this, "Failed to load asset: " + prefabName);
				}
				if (_cb != null)
				{
					_cb(gameObject);
				}
			});
			// The record is stored after Load returns so it carries the UID that Despawn(uint) and
			// the unload calls match on.
			newAsset.UID = num;
			_loadedAssets.Add(newAsset);
		}
		return num;
	}

	/// <summary>
	/// Empty hook called with each successfully parented instance; subclasses override it.
	/// </summary>
	public virtual void OnLoaded(GameObject assetObj)
	{
	}

	public static void Despawn(GameObject loaderObj, GameObject assetObj)
	{
		if (loaderObj != null)
		{
			AssetLoader component = loaderObj.GetComponent<AssetLoader>();
			if (component != null)
			{
				component.Despawn(assetObj);
			}
			else
			{
				Log.Warning(typeof(AssetLoader), "AssetLoader component not found in " + loaderObj.name);
			}
		}
	}

	/// <summary>
	/// Matches by instance ID and handles only the first match; an object not spawned here is
	/// ignored.
	/// </summary>
	public void Despawn(GameObject assetObj)
	{
		if (assetObj != null)
		{
			int instanceID = assetObj.GetInstanceID();
			for (int i = 0; i < _loadedAssets.Count; i++)
			{
				if (_loadedAssets[i].assetObj != null && _loadedAssets[i].assetObj.GetInstanceID() == instanceID)
				{
					UnityEngine.Object.Destroy(_loadedAssets[i].assetObj);
					// During app shutdown the instance is still destroyed, but the manager is not
					// asked to unload.
					if (!CommonStartup.AppIsShuttingDown)
					{
						ServiceManager.AssetManager.Unload(_loadedAssets[i].UID);
					}
					_loadedAssets.RemoveAt(i);
					break;
				}
			}
		}
		else
		{
			Log.Error(typeof(AssetLoader), "AssetLoader: attempt to despawn null object.");
		}
	}

	public static void Despawn(GameObject loaderObj, uint UID)
	{
		if (loaderObj != null)
		{
			AssetLoader component = loaderObj.GetComponent<AssetLoader>();
			if (component != null)
			{
				component.Despawn(UID);
			}
			else
			{
				Log.Warning(typeof(AssetLoader), "AssetLoader component not found in " + loaderObj.name);
			}
		}
	}

	/// <summary>
	/// Unlike the instance overload, this also frees a record whose load has not produced an
	/// instance yet.
	/// </summary>
	public void Despawn(uint UID)
	{
		for (int i = 0; i < _loadedAssets.Count; i++)
		{
			if (_loadedAssets[i].UID == UID)
			{
				if (_loadedAssets[i].assetObj != null)
				{
					UnityEngine.Object.Destroy(_loadedAssets[i].assetObj);
				}
				if (!CommonStartup.AppIsShuttingDown)
				{
					ServiceManager.AssetManager.Unload(_loadedAssets[i].UID);
				}
				_loadedAssets.RemoveAt(i);
				break;
			}
		}
	}

	public static void DespawnAll(GameObject loaderObj)
	{
		if (loaderObj != null)
		{
			AssetLoader component = loaderObj.GetComponent<AssetLoader>();
			if (component != null)
			{
				component.DespawnAll();
			}
		}
	}

	/// <summary>
	/// Destroys and unloads every record, then empties the list in one step instead of removing
	/// entries inside the loop.
	/// </summary>
	public void DespawnAll()
	{
		for (int i = 0; i < _loadedAssets.Count; i++)
		{
			if (_loadedAssets[i].assetObj != null)
			{
				UnityEngine.Object.Destroy(_loadedAssets[i].assetObj);
			}
			if (!CommonStartup.AppIsShuttingDown)
			{
				ServiceManager.AssetManager.Unload(_loadedAssets[i].UID);
			}
		}
		_loadedAssets.Clear();
	}

	public static uint UnRef(GameObject loaderObj, GameObject assetObj)
	{
		uint result = 0u;
		if (loaderObj != null)
		{
			AssetLoader component = loaderObj.GetComponent<AssetLoader>();
			if (component != null)
			{
				result = component.UnRef(assetObj);
			}
		}
		return result;
	}

	/// <summary>
	/// Stops tracking the instance without destroying or unloading it and returns its UID, or 0 if
	/// not found. The caller then takes over the release.
	/// </summary>
	public uint UnRef(GameObject assetObj)
	{
		uint result = 0u;
		if (assetObj != null)
		{
			int instanceID = assetObj.GetInstanceID();
			for (int i = 0; i < _loadedAssets.Count; i++)
			{
				if (_loadedAssets[i].assetObj != null && _loadedAssets[i].assetObj.GetInstanceID() == instanceID)
				{
					result = _loadedAssets[i].UID;
					_loadedAssets.RemoveAt(i);
					break;
				}
			}
		}
		return result;
	}

	private void OnDespawned()
	{
		OnDestroy();
	}

	/// <summary>
	/// Skipped during shutdown, so nothing is destroyed or unloaded from here at that point.
	/// </summary>
	private void OnDestroy()
	{
		if (!CommonStartup.AppIsShuttingDown)
		{
			DespawnAll();
		}
	}
}
