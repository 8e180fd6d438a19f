/*
 * Serializable description of a visual effect prefab. LoadEffect resolves it from the Resources
 * folder, picking the low-particle prefab name when the current quality config asks for low
 * particles and that name is set.
 */
using System;
using UnityEngine;
[Serializable]
public struct EffectData
{
	public string EffectPrefabName;
	public string EffectPrefabNameLow;
	public bool SpawnFromPool;
	public GameObject LoadEffect()
	{
		GameObject result = null;
		string text = this.EffectPrefabName;
		if (QualityConfig.Current.UseLowParticles && !string.IsNullOrEmpty(this.EffectPrefabNameLow))
		{
			text = this.EffectPrefabNameLow;
		}
		// If the chosen name is empty, or no prefab of that name is found, a warning is logged and
		// null is returned.
		if (!string.IsNullOrEmpty(text))
		{
			result = Resources.Load<GameObject>(text);
			if (result == null)
			{
				Log.Warning(null, "No effect prefab of name " + text + " found in the Resources folder");
			}
		}
		else
		{
			Log.Warning(null, "Effect prefab name not defined.");
		}
		return result;
	}
}
