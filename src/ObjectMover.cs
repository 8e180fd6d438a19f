/*
 * Moves the object from a start point to FlyDestination over FlyDuration seconds. LeanTween runs a
 * value from 0 to 1, and a separate curve shapes each axis. The start point comes from FlyStart or
 * the transform in Awake, or from SetStartPosition. DebugMode starts a flight on enable, and
 * destroying the object cancels its tweens.
 */
using UnityEngine;

public class ObjectMover : MonoBehaviour 
{
	public bool DebugMode;

	#region Fly to destination curves
	public Transform FlyDestination;
	public Transform FlyStart;
	public AnimationCurve FlyXCurve;
	public AnimationCurve FlyYCurve;
	public AnimationCurve FlyZCurve;
	public float FlyDuration;
	#endregion

	#region Private Variables
	private Vector3 _startPosition;
	#endregion

	public void SetStartPosition(Vector3 position)
	{
		_startPosition = position;
	}

	void Awake()
	{
		_startPosition = transform.position;
		if (FlyStart != null)
		{
			_startPosition = FlyStart.transform.position;
		}
	}

	void OnEnable()
	{
		if (DebugMode)
		{
			FlyObject();
		}
	}

	#region Movement
	public void FlyObject()
	{
		// Start and destination are read once per call, so moving FlyDestination later does not
		// change a flight already under way.
		Vector3 sourcePosition = _startPosition;
		Vector3 destinationPosition = FlyDestination.position;

		LeanTween.value(gameObject, 0.0f, 1.0f, FlyDuration).setOnUpdate((float value) =>
			{
				Vector3 currentPosition = Vector3.zero;

				float flyXValue = FlyXCurve.Evaluate(value);
				// A curve value of 0 puts this axis at the start and 1 at the destination. A value
				// of 1.2 lands 20% past the destination.
				currentPosition.x = sourcePosition.x + (destinationPosition.x - sourcePosition.x) * flyXValue;

				float flyYValue = FlyYCurve.Evaluate(value);
				currentPosition.y = sourcePosition.y + (destinationPosition.y - sourcePosition.y) * flyYValue;

				float flyZValue = FlyZCurve.Evaluate(value);
				currentPosition.z = sourcePosition.z + (destinationPosition.z - sourcePosition.z) * flyZValue;

				transform.position = currentPosition;
			});
	}
	#endregion

	void OnDestroy()
	{
		// Stops the update callback from writing to the transform of a destroyed object.
		LeanTween.cancel(gameObject);
	}
}
