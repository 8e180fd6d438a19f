/*
 * Gives every mesh and skinned mesh under this object a copy of WorldMaterial. Renderers whose
 * GameObject name matches a configured prop get a copy of that prop's material instead. Awake
 * builds the name-to-copy table, SetMaterialForMapScenes applies it, and OnDestroy destroys every
 * copy made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoardMeshMaterials : MonoBehaviour
{
	[Serializable]
	public struct PropData
	{
		public string propName;

		public Material propMaterial;

		[HideInInspector]
		public Material instPropMaterial;
	}

	public Material WorldMaterial;

	private Material _worldMaterial;

	public PropData[] _propDataList;

	private Dictionary<string, Material> _propMaterialDict = new Dictionary<string, Material>();

	/// <summary>
	/// Dictionary.Add throws on a repeated prop name; a prop without a material is stored as null.
	/// </summary>
	public void Awake()
	{
		for (int i = 0; i < _propDataList.Length; i++)
		{
			if (!(_propDataList[i].propName == string.Empty))
			{
				Material material = null;
				if (_propDataList[i].propMaterial != null)
				{
					material = UnityEngine.Object.Instantiate(_propDataList[i].propMaterial);
				}
				_propMaterialDict.Add(_propDataList[i].propName, material);
			}
		}
	}

	public void SetMaterialForMapScenes()
	{
		if (_worldMaterial == null && WorldMaterial != null)
		{
			_worldMaterial = UnityEngine.Object.Instantiate(WorldMaterial);
		}
		// Without a world material nothing is changed, prop renderers included.
		if (!(_worldMaterial != null))
		{
			return;
		}
		MeshRenderer[] componentsInChildren = GetComponentsInChildren<MeshRenderer>();
		if (componentsInChildren != null && componentsInChildren.Length > 0)
		{
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				// Lookup uses the renderer's GameObject name, so a renderer named after a
				// null-material prop keeps its current material.
				if (_propMaterialDict.ContainsKey(componentsInChildren[i].name))
				{
					Material material = _propMaterialDict[componentsInChildren[i].name];
					if (material != null)
					{
						// sharedMaterial makes all matching renderers use this one copy without
						// Unity creating further per-renderer instances.
						componentsInChildren[i].sharedMaterial = material;
					}
				}
				else
				{
					componentsInChildren[i].sharedMaterial = _worldMaterial;
				}
			}
		}
		SkinnedMeshRenderer[] componentsInChildren2 = GetComponentsInChildren<SkinnedMeshRenderer>();
		if (componentsInChildren2 == null || componentsInChildren2.Length <= 0)
		{
			return;
		}
		for (int j = 0; j < componentsInChildren2.Length; j++)
		{
			if (_propMaterialDict.ContainsKey(componentsInChildren2[j].name))
			{
				Material material2 = _propMaterialDict[componentsInChildren2[j].name];
				if (material2 != null)
				{
					componentsInChildren2[j].sharedMaterial = material2;
				}
			}
			else
			{
				componentsInChildren2[j].sharedMaterial = _worldMaterial;
			}
		}
	}

	/// <summary>
	/// Only the instantiated copies are destroyed; the inspector-assigned source materials are left
	/// alone.
	/// </summary>
	private void OnDestroy()
	{
		if (_worldMaterial != null)
		{
			UnityEngine.Object.Destroy(_worldMaterial);
			_worldMaterial = null;
		}
		foreach (Material value in _propMaterialDict.Values)
		{
			if (value != null)
			{
				UnityEngine.Object.Destroy(value);
			}
		}
		_propMaterialDict.Clear();
	}
}
