/*
 * Start launches one LeanTween rotation toward RotateTo on each enabled axis over RotateTime
 * seconds. The if chain builds the target vector from the flag combination, and with no axis
 * enabled nothing is started. OnDestroy cancels the tween.
 */
using UnityEngine;

public class EffectRotator : MonoBehaviour
{
	public bool Axis_X;

	public bool Axis_Y;

	public bool Axis_Z = true;

	public float RotateTo = 180f;

	public float RotateTime = 10f;

	public int RepeatNum = -1;

	/// <summary>
	/// With the defaults only Z is on, so the target is (0, 0, 180) reached over 10 s.
	/// </summary>
	private void Start()
	{
		if (Axis_X && Axis_Y && Axis_Z)
		{
			LeanTween.rotate(base.gameObject, new Vector3(RotateTo, RotateTo, RotateTo), RotateTime);
		}
		else if (Axis_X && Axis_Y)
		{
			LeanTween.rotate(base.gameObject, new Vector3(RotateTo, RotateTo, 0f), RotateTime);
		}
		else if (Axis_X && Axis_Z)
		{
			LeanTween.rotate(base.gameObject, new Vector3(RotateTo, 0f, RotateTo), RotateTime);
		}
		else if (Axis_Y && Axis_Z)
		{
			LeanTween.rotate(base.gameObject, new Vector3(0f, RotateTo, RotateTo), RotateTime);
		}
		else if (Axis_X)
		{
			LeanTween.rotate(base.gameObject, new Vector3(RotateTo, 0f, 0f), RotateTime);
		}
		else if (Axis_Y)
		{
			LeanTween.rotate(base.gameObject, new Vector3(0f, RotateTo, 0f), RotateTime);
		}
		else if (Axis_Z)
		{
			LeanTween.rotate(base.gameObject, new Vector3(0f, 0f, RotateTo), RotateTime);
		}
	}

	private void OnDestroy()
	{
		LeanTween.cancel(base.gameObject);
	}
}
