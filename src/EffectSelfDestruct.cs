/*
 * Destroys its own gameObject a given number of seconds after StartSelfDestruct, and drops the
 * pending call if the object is destroyed first.
 */
using System;
using UnityEngine;

public class EffectSelfDestruct : MonoBehaviour
{
	public float delay = 5f;

	public void StartSelfDestruct(float duration)
	{
		Util.Invoke(this, DestroyThis, duration);
	}

	private void DestroyThis()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void OnDestroy()
	{
		Util.CancelInvoke(this, DestroyThis);
	}
}
