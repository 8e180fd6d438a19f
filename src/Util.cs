using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Shared helpers: delayed calls by method, null-safe callbacks, object tree walks, time and
/// number conversions.
/// </summary>
public static class Util
{
	public delegate void ObjCB(GameObject obj);

	private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	#region Callbacks

	/// <summary>
	/// MonoBehaviour.Invoke by the method's name, so the method must belong to behaviour. Also an
	/// extension: this.Invoke(Method, delay).
	/// </summary>
	public static void Invoke(this MonoBehaviour behaviour, Action method, float delay)
	{
		behaviour.Invoke(method.Method.Name, delay);
	}

	public static void CancelInvoke(this MonoBehaviour behaviour, Action method)
	{
		behaviour.CancelInvoke(method.Method.Name);
	}

	public static void SafeInvoke(this Action action)
	{
		if (action != null)
		{
			action();
		}
	}

	public static void SafeInvoke<T>(this Action<T> action, T arg)
	{
		if (action != null)
		{
			action(arg);
		}
	}

	public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
	{
		if (action != null)
		{
			action(arg1, arg2);
		}
	}

	/// <summary>
	/// A callback that may be called whether or not action is null.
	/// </summary>
	public static Action<T> SafeAction<T>(Action<T> action)
	{
		return (arg) => SafeInvoke(action, arg);
	}

	#endregion

	#region Objects

	/// <summary>
	/// Calls callback on obj and then on every object below it, depth first.
	/// </summary>
	public static void ForObjectAndChildren(GameObject obj, ObjCB callback)
	{
		callback(obj);
		Transform t = obj.transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			ForObjectAndChildren(t.GetChild(i).gameObject, callback);
		}
	}

	public static void SetLayerAll(GameObject obj, int layer)
	{
		ForObjectAndChildren(obj, (GameObject o) => { o.layer = layer; });
	}

	/// <summary>
	/// Puts every renderer under obj, obj's own included, on the named sorting layer.
	/// </summary>
	public static void SetRenderOrderAll(GameObject obj, string sortingLayerName)
	{
		Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; ++i)
		{
			renderers[i].sortingLayerName = sortingLayerName;
		}
	}

	public static void ResetTransformLocal(GameObject obj)
	{
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// The first object below obj, depth first, with that name; null when there is none.
	/// </summary>
	public static GameObject FindChildRecursive(GameObject obj, string name)
	{
		Transform t = obj.transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			GameObject child = t.GetChild(i).gameObject;
			if (child.name == name)
			{
				return child;
			}
			GameObject found = FindChildRecursive(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// The first object below obj, depth first, with that tag; null when there is none.
	/// </summary>
	public static GameObject FindChildByTag(GameObject obj, string tag)
	{
		Transform t = obj.transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			GameObject child = t.GetChild(i).gameObject;
			if (child.tag == tag)
			{
				return child;
			}
			GameObject found = FindChildByTag(child, tag);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Whether obj already has a child spawned from the named prefab (its name, or its name plus
	/// the clone suffix).
	/// </summary>
	public static bool HasPropertyAttached(GameObject obj, string propertyName)
	{
		Transform t = obj.transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			if (t.GetChild(i).name.StartsWith(propertyName, StringComparison.Ordinal))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The T on obj or the nearest parent that has one.
	/// </summary>
	public static T FindComponentInParents<T>(GameObject obj) where T : Component
	{
		return obj.GetComponentInParent<T>();
	}

	/// <summary>
	/// Every component on obj and below it that implements the interface T.
	/// </summary>
	public static T[] GetInterfacesInChildren<T>(GameObject obj) where T : class
	{
		List<T> found = new List<T>();
		Component[] components = obj.GetComponentsInChildren<Component>();
		for (int i = 0; i < components.Length; ++i)
		{
			T item = components[i] as T;
			if (item != null)
			{
				found.Add(item);
			}
		}
		return found.ToArray();
	}

	/// <summary>
	/// True for a null reference and for an object the engine has destroyed.
	/// </summary>
	public static bool IsNullOrDestroyed(UnityEngine.Object obj)
	{
		return obj == null;
	}

	/// <summary>
	/// Instantiates the prefab at Resources/path; null, with an error logged, when there is none.
	/// </summary>
	public static GameObject SpawnFromPrefab(string path, Vector3 position)
	{
		return SpawnFromPrefab(path, position, Quaternion.identity);
	}

	public static GameObject SpawnFromPrefab(string path, Vector3 position, Quaternion rotation)
	{
		GameObject prefab = Resources.Load<GameObject>(path);
		if (prefab == null)
		{
			Log.Error(typeof(Util), "No prefab at " + path);
			return null;
		}
		return UnityEngine.Object.Instantiate(prefab, position, rotation);
	}

	/// <summary>
	/// Instantiates the prefab at Resources/path and returns its T; null when either is missing.
	/// </summary>
	public static T Spawn<T>(string path) where T : Component
	{
		GameObject obj = SpawnFromPrefab(path, Vector3.zero);
		return obj != null ? obj.GetComponent<T>() : null;
	}

	public static T Spawn<T>(GameObject prefab) where T : Component
	{
		return UnityEngine.Object.Instantiate(prefab).GetComponent<T>();
	}

	public static AnimationClip GetAnimationClipFromAnimator(Animator animator, string clipName)
	{
		if (animator != null && animator.runtimeAnimatorController != null)
		{
			AnimationClip[] clips = animator.runtimeAnimatorController.animationClips;
			for (int i = 0; i < clips.Length; ++i)
			{
				if (clips[i] != null && clips[i].name == clipName)
				{
					return clips[i];
				}
			}
		}
		return null;
	}

	public static RenderTexture NewRenderTexture(int width, int height, bool depth)
	{
		return new RenderTexture(width, height, depth ? 24 : 0);
	}

	/// <summary>
	/// Destroys the texture, which frees it, and clears the caller's reference.
	/// </summary>
	public static void FreeRenderTexture(ref RenderTexture texture)
	{
		if (texture != null)
		{
			UnityEngine.Object.Destroy(texture);
		}
		texture = null;
	}

	public static void AssignSpriteToMeshRenderer(MeshRenderer meshRenderer, Sprite sprite)
	{
		meshRenderer.material.mainTexture = sprite != null ? sprite.texture : null;
	}

	/// <summary>
	/// Turns a rotation authored in Maya, whose models face the other way, into Unity's.
	/// </summary>
	public static Quaternion MayaToUnity180(Quaternion rotation)
	{
		return rotation * Quaternion.Euler(0f, 180f, 0f);
	}

	public static void OpenUrl(string url)
	{
		Application.OpenURL(url);
	}

	#endregion

	#region Time

	/// <summary>
	/// Seconds since the Unix epoch, UTC.
	/// </summary>
	public static long GetUTCSeconds()
	{
		return (long)(DateTime.UtcNow - Epoch).TotalSeconds;
	}

	public static long GetEpochMilliseconds()
	{
		return DateTime.UtcNow.EpochMilliseconds();
	}

	public static long EpochMilliseconds(this DateTime time)
	{
		return (long)(time.ToUniversalTime() - Epoch).TotalMilliseconds;
	}

	/// <summary>
	/// UTC time of a count of seconds since the Unix epoch.
	/// </summary>
	public static DateTime GetDateTimeFromSeconds(long seconds)
	{
		return Epoch.AddSeconds(seconds);
	}

	/// <summary>
	/// Local time of a count of milliseconds since the Unix epoch.
	/// </summary>
	public static DateTime LocalFromTimeStamp(long milliseconds)
	{
		return Epoch.AddMilliseconds(milliseconds).ToLocalTime();
	}

	/// <summary>
	/// A countdown label: "2d 3h" from a day up, "1:05:09" from an hour, "45:09" below that.
	/// Negative spans read as zero.
	/// </summary>
	public static string GetTimerString(TimeSpan time)
	{
		if (time < TimeSpan.Zero)
		{
			time = TimeSpan.Zero;
		}
		if (time.Days > 0)
		{
			return string.Format("{0}d {1}h", time.Days, time.Hours);
		}
		if (time.Hours > 0)
		{
			return string.Format("{0}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
		}
		return string.Format("{0:00}:{1:00}", time.Minutes, time.Seconds);
	}

	#endregion

	#region Values

	/// <summary>
	/// The enum value of that name, or defaultValue when the text is empty or names none.
	/// </summary>
	public static T ParseEnum<T>(string value, T defaultValue = default(T), bool ignoreCase = false) where T : struct
	{
		T result;
		if (!string.IsNullOrEmpty(value) && Enum.TryParse<T>(value, ignoreCase, out result) && Enum.IsDefined(typeof(T), result))
		{
			return result;
		}
		return defaultValue;
	}

	public static bool Contains(string source, string value, StringComparison comparison)
	{
		return source.IndexOf(value, comparison) >= 0;
	}

	/// <summary>
	/// 0 when the text is not a whole number.
	/// </summary>
	public static int StringToInt(string value)
	{
		int result;
		int.TryParse(value, out result);
		return result;
	}

	/// <summary>
	/// The value written in the base of digits.Length, one character of digits per place.
	/// </summary>
	public static string ConvertIntToString(int value, string digits)
	{
		int radix = digits.Length;
		string result = string.Empty;
		do
		{
			result = digits[value % radix] + result;
			value /= radix;
		}
		while (value > 0);
		return result;
	}

	public static string BuildString(params string[] parts)
	{
		return string.Concat(parts);
	}

	/// <summary>
	/// The MD5 of the UTF-8 text, as lowercase hex.
	/// </summary>
	public static string MD5(string text)
	{
		byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text));
		return Convert.ToHexString(hash).ToLowerInvariant();
	}

	/// <summary>
	/// A random index, each index as likely as its share of the total weight.
	/// </summary>
	public static int ChooseFromWeight(float[] weights)
	{
		float total = 0f;
		for (int i = 0; i < weights.Length; ++i)
		{
			total += weights[i];
		}

		float pick = UnityEngine.Random.Range(0f, total);
		for (int i = 0; i < weights.Length; ++i)
		{
			pick -= weights[i];
			if (pick < 0f)
			{
				return i;
			}
		}
		return weights.Length - 1;
	}

	public static void ShuffleArray<T>(ref T[] array)
	{
		for (int i = array.Length - 1; i > 0; --i)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T swap = array[i];
			array[i] = array[j];
			array[j] = swap;
		}
	}

	/// <summary>
	/// True, with the value, when the key is there and holds a T.
	/// </summary>
	public static bool TryGetValue<T>(IDictionary<string, object> dict, string key, out T value)
	{
		object found;
		if (dict != null && dict.TryGetValue(key, out found) && found is T)
		{
			value = (T)found;
			return true;
		}
		value = default(T);
		return false;
	}

	/// <summary>
	/// A flat JSON object of strings.
	/// </summary>
	public static Dictionary<string, string> JsonToDict(string json)
	{
		return LitJson.JsonMapper.ToObject<Dictionary<string, string>>(json);
	}

	#endregion
}
