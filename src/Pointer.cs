/*
 * Animates a UI Image pointer in two looping modes. The hover mode bobs it up and down at a point,
 * optionally following a transform and rotated. The between mode slides it from a source to a
 * destination, fades it out, waits and starts again. Tile coordinates are turned into screen
 * positions through BoardUtil, with y moved down half a tile. Both loops are LeanTween chains that
 * restart themselves, so they run until CancelAnimations or OnDestroy cancels the tweens on this
 * object.
 */
using UnityEngine.UI;

using UnityEngine;

public class Pointer: MonoBehaviour
{
	public float HoverDistance;
	public float HoverDuration;
	public float FadeDuration;
	public float DelayDuration;
	
	Image _image;
	Vector3 _moveBetweenStartPosition;
	Vector3 _moveBetweenEndPosition;

	// This is only for moving to a given transform and has no other use.
	Transform _transformToFollow;
	float _rotation;

	/// <summary>
	/// Id of the pending delay in the between loop; -1 means no delay has been scheduled.
	/// </summary>
	int delayedCall = -1;

	/// <summary>
	/// Changes only the alpha of the image color and keeps its RGB.
	/// </summary>
	float Alpha
	{
		get
		{
			return _image.color.a;
		}
		set
		{
			_image.color = new Color(_image.color.r, _image.color.g, _image.color.b, value);
		}
	}

	void Awake()
	{
		_image = GetComponent<Image>();
	}
	
	public void AnimateTo(Vector2Int source)
	{
		// Moves the point down half a tile on y before converting it to screen coordinates.
		var screenSource = BoardUtil.TileCoordToScreenCoord(source.x, source.y-0.5f);

		AnimateTo(screenSource);
	}

	public void AnimateTo(Vector3 worldPosition)
	{
		animateToInternal(worldPosition);
	}

	public void Follow(Transform followTransform, float rotation)
	{
		_transformToFollow = followTransform;
		_rotation = rotation;

		startAnimate();
	}

	void animateToInternal(Vector3 screenPosition)
	{
		transform.position = screenPosition;

		startAnimate();
	}

	void startAnimate()
	{
		// The follow target's position is read again only at the start of each bob, so the pointer
		// jumps to it once every two HoverDuration periods.
		if(_transformToFollow != null)
		{
			transform.position = _transformToFollow.position;
		}

		Vector3 startLocalPosition = transform.localPosition;

		// _rotation stays from the last Follow call, so a later AnimateTo keeps that angle until
		// CancelAnimations sets it back to 0.
		transform.localRotation = Quaternion.AngleAxis(_rotation, Vector3.forward);

		// Example: start local y 100 and HoverDistance 10 go to 90, back to 100, then startAnimate
		// runs again.
		LeanTween.moveLocalY(gameObject, startLocalPosition.y - HoverDistance, HoverDuration).setEase(LeanTweenType.easeInOutSine)
			.setOnComplete(delegate()
		               {
						   LeanTween.moveLocalY(gameObject, startLocalPosition.y, HoverDuration).setEase(LeanTweenType.easeInOutSine)
			               .setOnComplete(startAnimate);
		               });
	}

	public void AnimateBetween(Vector2Int source, Vector2Int destination)
	{
		var screenSource = BoardUtil.TileCoordToScreenCoord(source.x, source.y-0.5f);
		var screenDestination = BoardUtil.TileCoordToScreenCoord(destination.x, destination.y - 0.5f);

		AnimateBetween(screenSource, screenDestination);
	}

	public void AnimateBetween(Vector3 startScreenPosition, Vector3 endScreenPosition)
	{
		transform.position = startScreenPosition;
		_moveBetweenStartPosition = startScreenPosition;
		// Stores the offset rather than the end point; the target is rebuilt each cycle as start
		// plus offset.
		_moveBetweenEndPosition = endScreenPosition - startScreenPosition;

		startMovingBetweenObjects();
	}

	void startMovingBetweenObjects()
	{
		transform.position = _moveBetweenStartPosition;
		// Resets the color to opaque white on each cycle, which undoes the fade from the previous
		// pass.
		_image.color = Color.white;

		// One cycle is: move over HoverDuration, fade alpha from 1 to 0 over FadeDuration, wait
		// DelayDuration, then repeat.
		LeanTween.move(gameObject, _moveBetweenStartPosition + _moveBetweenEndPosition, HoverDuration).setEase(LeanTweenType.easeInOutSine)
			.setOnComplete(delegate { LeanTween.value(gameObject, val => Alpha = val, 1.0f, 0.0f, FadeDuration).setEase(LeanTweenType.easeInOutSine).setOnComplete(waitForDelayThenMove); });
	}

	void waitForDelayThenMove()
	{
		delayedCall = LeanTween.delayedCall(gameObject, DelayDuration, startMovingBetweenObjects).id;
	}

	/// <summary>
	/// Clears the follow target and rotation and sets alpha back to 1; the position stays where the
	/// tween left it.
	/// </summary>
	public void CancelAnimations()
	{
		_rotation = 0;
		_transformToFollow = null;
		Alpha = 1.0f;
		LeanTween.cancel(gameObject);
		if (delayedCall != -1)
			LeanTween.cancel(gameObject, delayedCall);
	}

	void OnDestroy()
	{
		CancelAnimations();
	}
}
