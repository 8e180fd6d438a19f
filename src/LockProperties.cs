/*
 * Captures a transform's position, rotation and scale in Start, then each LateUpdate writes back
 * whichever of them is flagged. IsLocal picks local or world space for position and rotation.
 */
using UnityEngine;

public class LockProperties : MonoBehaviour {
	public bool IsLocal;
	public bool Position;
	public bool Rotation;
	public bool Scale;

	Vector3 _lockPosition;
	Quaternion _lockRotation;
	Vector3 _lockScale;

	// Use this for initialization
	void Start () {
		if( IsLocal )
		{
			_lockPosition = transform.localPosition;
			_lockRotation = transform.localRotation;
		}
		else
		{
			_lockPosition = transform.position;
			_lockRotation = transform.rotation;
		}
		// Scale is always captured and restored as local scale, whatever IsLocal says.
		_lockScale = transform.localScale;
	}
	
	/// <summary>
	/// LateUpdate runs after every Update, so changes made in Update during that frame are
	/// overwritten.
	/// </summary>
	void LateUpdate () {
		if( Position )
		{
			if( IsLocal )
			{
				transform.localPosition = _lockPosition;
			}
			else
			{
				transform.position = _lockPosition;
			}
		}
		if( Rotation )
		{
			if( IsLocal )
			{
				transform.localRotation = _lockRotation;
			}
			else
			{
				transform.rotation = _lockRotation;
			}
		}
		if( Scale )
		{
			transform.localScale = _lockScale;
		}
	}
}
