/*
 * On Awake, loads the trophy prefab from Resources, puts an instance under this object with unit
 * scale on the FTUECharacter layer, and deactivates every object that holds a particle system; if
 * the prefab is missing, nothing happens.
 */
using System;
using UnityEngine;

public class FTUETrophy : MonoBehaviour {

	// Use this for initialization
	void Awake ()
	{
		GameObject trophyResource = Resources.Load<GameObject>("Prefabs/trophy");
		if (trophyResource != null)
		{
			GameObject trophy = (GameObject) UnityEngine.Object.Instantiate(trophyResource);
			if (trophy != null) {
				// worldPositionStays is false, so the trophy keeps its prefab local position and
				// rotation under this object.
				trophy.transform.SetParent (gameObject.transform, false);
				trophy.transform.localScale = Vector3.one;

				Util.SetLayerAll (trophy, LayerMask.NameToLayer ("FTUECharacter"));

				// Turn off VFX
				ParticleSystem[] pSystems = trophy.GetComponentsInChildren<ParticleSystem>();
				// Deactivating the particle system's whole object also hides any children under
				// it.
				foreach (ParticleSystem pSystem in pSystems) {
					pSystem.gameObject.SetActive (false);
				}
			}
		}
	}
}
