/*
 * Loads the prefabs listed in a JSON asset manifest from asset bundles under streaming assets,
 * then spawns each one at the locator and plays every animation clip it finds. Start fills the
 * _prefabs stack, then hands off to the PlayAll coroutine. PlayAll runs PlayAnims or PlayAnims2
 * for each spawned prefab and waits for them before destroying it and moving on.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;
using System.IO;
public class AnimTest : MonoBehaviour
{
	public GameObject locator;
	/// <summary>
	/// Filled by Start and drained by PlayAll. Because it is a stack, the last prefab in the
	/// manifest plays first.
	/// </summary>
	public Stack<GameObject> _prefabs = new Stack<GameObject>();
	// Use this for initialization
	void Start () {

		Log.Info(null, "hi");
		Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();
		TextAsset asset_txt = Resources.Load("AssetManifest", typeof(TextAsset)) as TextAsset;
		TextAsset bundle_txt = Resources.Load("BundleManifest", typeof(TextAsset)) as TextAsset;
		if (asset_txt != null && !string.IsNullOrEmpty(asset_txt.text))
		{
			InternalAssetManifest assetManifest = JsonUtility.FromJson<InternalAssetManifest>(asset_txt.text);
			InternalBundleManifest bundleManifest = null;
			if (bundle_txt != null && !string.IsNullOrEmpty(bundle_txt.text))
			{
				bundleManifest = JsonUtility.FromJson<InternalBundleManifest>(bundle_txt.text);
			}
			foreach (InternalAsset asset in assetManifest.assetList)
			{
				if (asset.AssetName.EndsWith(".prefab"))
				{
					// Each bundle is loaded once and then cached. A bundle that fails to load is
					// not cached, so every later asset from it retries the load.
					if (!bundles.ContainsKey(asset.BundleName))
					{
						string bundlePath = System.IO.Path.Combine(Application.streamingAssetsPath, "iOS" + "/" + asset.BundleName);
						AssetBundle loadedBundle = AssetBundle.LoadFromFile(bundlePath);
						if (loadedBundle == null)
						{
							Log.Info(null, $"no bundle {bundlePath}");
							continue;
						}
						else
						{
							bundles[asset.BundleName] = loadedBundle;
						}
					}
					if (bundles.ContainsKey(asset.BundleName))
					{
						// The asset name is lowercased before the lookup in the bundle.
						UnityEngine.Object obj = bundles[asset.BundleName].LoadAsset(asset.AssetName.ToLower());
						if (obj == null)
						{
							Log.Info(null, $"no asset {asset.AssetName}");
							continue;
						}
						_prefabs.Push(obj as GameObject);
					}
				}
			}
		}
		// WaitForSeconds uses scaled time, so at 8x a 2-second clip holds for only 0.25 real
		// seconds.
		Time.timeScale = 8f;
		StartCoroutine(PlayAll());
	}
	IEnumerator PlayAll()
	{
		while (_prefabs.Count > 0) {
			GameObject prefab = _prefabs.Pop();
			GameObject prefabObj = GameObject.Instantiate(prefab, locator.transform.position, locator.transform.rotation);
			Animator anim = null;
			Animation anim2 = null;
			// Keeps only the first Animator and the first Animation that the traversal reaches on
			// the instance or its children.
			Util.ForObjectAndChildren(prefabObj, delegate(GameObject obj)
			{
				if (anim == null)
				{
					anim = obj.GetComponent<Animator>();
				}
				if (anim2 == null)
				{
					anim2 = obj.GetComponent<Animation>();
				}
			});
			// A prefab with neither component is destroyed at once. A prefab with both plays its
			// Animator clips before its legacy clips.
			if (anim != null || anim2 != null) {
				if (anim != null)
				{
					yield return StartCoroutine(PlayAnims(anim));
				}
				if (anim2 != null)
				{
					yield return StartCoroutine(PlayAnims2(anim2));
				}
			}
			GameObject.Destroy(prefabObj);
		}
		Log.Info(null, "DONE");
		yield break;
	}

	IEnumerator PlayAnims(Animator animator)
	{
		if (animator.runtimeAnimatorController != null)
		{
			// Each clip name is passed to Play as a state name, and the coroutine waits for the
			// clip's length before starting the next one.
			foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
			{
				float clipLength = clip.length;
				Log.Info(null, "PLAYING CLIP: "+clip.name);
				
				animator.Play(clip.name);

				yield return new WaitForSeconds(clipLength);
			}
		}
	}

	IEnumerator PlayAnims2(Animation animator)
	{
		foreach (AnimationState state in animator)
		{
			float clipLength = state.clip.length;
			Log.Info(null, "PLAYING CLIP: " + state.clip.name);

			animator.Play(state.clip.name);

			yield return new WaitForSeconds(clipLength);
		}
	}
}
