/*
 * Waits the configured number of seconds after start, then advances the FTUE step on the same
 * object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(FTUEObject))]
public class FTUETimer : MonoBehaviour
{
	[SerializeField]
	private float _duration;

	public IEnumerator Start()
	{
		yield return new WaitForSeconds(_duration);
		FTUEObject ftue = GetComponent<FTUEObject>();
		if(ftue != null)
		{
			ftue.OnNext();
		}
	}
}
