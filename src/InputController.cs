/*
 * Singleton MonoBehaviour that turns mouse or touch input into static per-frame values: drag delta
 * and a smoothed average, double taps, accelerometer facing, and whether the pointer is over UI.
 * Update first decides whether UI blocks movement, using touch counts left over from the previous
 * frame. It then smooths the accelerometer value and calls UpdateDoubleTap and then
 * UpdateInputMove, which refreshes those counts. The _useMouse flag, chosen in Awake, selects the
 * mouse or touch branch in each method. Positions are turned into fractions of the screen before
 * they are stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class InputController : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake. UserTouchingUI also reads it to learn whether the mouse branch is
	/// active.
	/// </summary>
	public static InputController instance = null;

	/// <summary>
	/// Drag for this frame in screen fractions, clamped to 8 × deltaTime on each axis. It is zero
	/// while UIMoveBlocked is set.
	/// </summary>
	public static Vector2 MoveDelta { get; private set; }
	/// <summary>
	/// Smoothed drag. Its smoothing restarts when a touch begins or when the drag reverses
	/// direction.
	/// </summary>
	public static Vector2 MoveAverage { get; private set; }
	public static Vector2 FacingDelta { get; private set; }
	public static bool DoubleTap { get; private set; }
	public static Vector2 DoubleTapPos { get; private set; }
	public static bool TouchingUI { get; private set; }
	public static bool UIMoveBlocked { get; private set; }
	public static float ZoomDelta { get; private set; }
	public static Vector2 ZoomFocus { get; private set; }
	public static int TouchCount { get; private set; }
	public static int PrevTouchCount { get; private set; }
	public float LastZoomTime { get; private set; }

	/// <summary>
	/// True on non-mobile platforms and in the editor, where the mouse stands in for one touch.
	/// </summary>
	bool _useMouse = false;
	Vector3 _lastMousePosition = new Vector3(0,0);
	float _lastPinchDistance = 0;

	Vector2 _prevTouchPosition = Vector2.zero;

	float _prevTapTime = 0;
	int _doubleTapCount = 0;
	float _touchTime = 0;

	void Awake()
	{
		if( instance == null )
		{
			instance = this;
			if( Application.isMobilePlatform == false || Application.isEditor )
			{
				_useMouse = true;
			}
		}
		else
		{
			Log.Warning(this, "Multiple InputController detected.");
			UnityEngine.Object.Destroy(gameObject);
		}

	}

	/// <summary>
	/// The UI check runs before UpdateInputMove, so PrevTouchCount and TouchCount here still hold
	/// the previous frame's counts.
	/// </summary>
	protected virtual void Update()
	{
		if( UserTouchingUI() )
		{
			// The block is decided only when a press starts over UI. It then stays set until the
			// pointer is off UI with no touches left.
			if( PrevTouchCount == 0 )
			{
				TouchingUI = true;
				UIMoveBlocked = true;
				PointerEventData pointer = new PointerEventData(EventSystem.current);
				pointer.position = GetTouchPosition();
				List<RaycastResult> raycastResults = new List<RaycastResult>();
				EventSystem.current.RaycastAll(pointer, raycastResults);
				if( raycastResults.Count > 0 )
				{
					foreach( RaycastResult raycastHit in raycastResults )
					{
                        // Any hit carrying UIDontBlock lets the drag reach the world even though
                        // the press is over UI.
                        if(raycastHit.gameObject != null && raycastHit.gameObject.GetComponent<UIDontBlock>() != null)
						{
							UIMoveBlocked = false;
							break;
						}
					}
				}
			}
		}
		else if( TouchCount == 0 )
		{
			TouchingUI = false;
			UIMoveBlocked = false;
		}

		{
			Vector3 newFacing = Input.acceleration;
			// Drops the z axis. At 60 fps each frame moves about 1/6 of the way toward the new
			// reading.
			FacingDelta = Vector2.Lerp(FacingDelta, newFacing, Time.deltaTime * 10.0f);

			UpdateDoubleTap();
			UpdateInputMove();
		}
	}


	/// <summary>
	/// Returns zero when nothing is pressed. The touch branch reads only the first touch.
	/// </summary>
	Vector2 GetTouchPosition()
	{
		Vector2 touchPosition = Vector2.zero;
		if( _useMouse )
		{
			if( Input.GetMouseButton(0) )
			{
				touchPosition = Input.mousePosition;
			}
		}
		else
		{
			if( Input.touchCount > 0 )
			{
				touchPosition = Input.GetTouch(0).position;
			}
		}
		return touchPosition;
	}

	/// <summary>
	/// A press counts toward a double tap only if it comes within 0.33 s of the previous one. For
	/// example, presses at 1.00 s and 1.20 s set DoubleTap for that one frame. A second press at
	/// 1.40 s instead starts a new count at 1.
	/// </summary>
	protected virtual void UpdateDoubleTap()
	{
		if( _useMouse )
		{
			DoubleTap = false;
			if( Time.realtimeSinceStartup > _prevTapTime + 0.33f )
			{
				_doubleTapCount = 0;
			}
			if( Input.GetMouseButtonDown(0) )
			{
				if( _doubleTapCount == 0 || Time.realtimeSinceStartup < _prevTapTime + 0.33f )
				{
					_prevTapTime = Time.realtimeSinceStartup;
					_doubleTapCount += 1;
					if( _doubleTapCount == 2 )
					{
						_doubleTapCount = 0;
						DoubleTap = true;
						Vector3 mousePosition = Input.mousePosition;
						mousePosition.x /= Screen.width;
						mousePosition.y /= Screen.height;
						// Normalised to 0–1 of the screen, not pixels.
						DoubleTapPos = mousePosition;
					}
				}
			}
		}
		else
		{
			DoubleTap = false;
			if( Time.realtimeSinceStartup > _prevTapTime + 0.33f )
			{
				_doubleTapCount = 0;
			}
			if( Input.touchCount > 0 )
			{
				Touch theTouch = Input.GetTouch(0);
				if( theTouch.phase == TouchPhase.Began )
				{
					if( _doubleTapCount == 0 || Time.realtimeSinceStartup < _prevTapTime + 0.33f )
					{
						_prevTapTime = Time.realtimeSinceStartup;
						_doubleTapCount += 1;
						// Here the count is not zeroed, so a third quick tap makes it 3 and sets
						// nothing. It drops back to 0 once 0.33 s pass without a tap.
						if( _doubleTapCount == 2  )
						{
							DoubleTap = true;
							Vector2 touchPos = Input.GetTouch(0).position;
							touchPos.x /= Screen.width;
							touchPos.y /= Screen.height;
							DoubleTapPos = touchPos;
						}
					}
				}
			}
		}
	}

	protected virtual bool UpdateInputMove()
	{
		// Saved before TouchCount is rebuilt, so both values can be compared to detect the first
		// frame of a touch.
		PrevTouchCount = TouchCount;

		Vector2 touchDelta = Vector2.zero;
		TouchCount = 0;

		if( _useMouse )
		{
			if( Input.GetMouseButtonDown(0) )
			{
				// Re-seeding on the press frame makes the first drag delta zero rather than a jump
				// from the last release point.
				_lastMousePosition = Input.mousePosition;
			}
			if( Input.GetMouseButton(0) )
			{
				var touchDeltaV = Input.mousePosition - _lastMousePosition;
				touchDelta = new Vector2(touchDeltaV.x, touchDeltaV.y);

				_lastMousePosition = Input.mousePosition;
				TouchCount = 1;
			}
		}
		else
		{
			bool resetTouchPos = false;
			for (int t = 0; t < Input.touchCount; t++)
			{
				Touch theTouch = Input.GetTouch(t);
				if( theTouch.phase == TouchPhase.Canceled )
				{
					// A cancelled touch makes the next moving touch re-seed the shared previous
					// position, so no delta spans the gap.
					resetTouchPos = true;
				}
			}
			for (int t = 0; t < Input.touchCount; t++)
			{
				Touch theTouch = Input.GetTouch(t);
				if (theTouch.phase == TouchPhase.Began)
				{
					// Touches in the Began phase only seed the position. They add no delta and are
					// not counted in TouchCount.
					_prevTouchPosition = theTouch.position;
					resetTouchPos = false;
				}
				else if (theTouch.phase == TouchPhase.Moved || theTouch.phase == TouchPhase.Stationary)
				{
					if( resetTouchPos )
					{
						_prevTouchPosition = theTouch.position;
						resetTouchPos = false;
					}
					// A single previous position is shared by every touch, and the summed deltas
					// are averaged below over the counted touches.
					touchDelta += theTouch.position - _prevTouchPosition;
					_prevTouchPosition = theTouch.position;
					TouchCount += 1;
				}
			}
			if( TouchCount > 1 )
			{
				touchDelta /= TouchCount;
			}
		}
		// Converts pixels to screen fractions. For example, 54 px on a 1080-wide screen becomes
		// 0.05.
		touchDelta.x /= (float)Screen.width;
		touchDelta.y /= (float)Screen.height;
		
		float maxMove = 8.0f;
		// At 60 fps the limit is about ±0.133 of the screen per frame.
		touchDelta.x = Mathf.Clamp( touchDelta.x, -maxMove * Time.deltaTime, maxMove * Time.deltaTime );
		touchDelta.y = Mathf.Clamp( touchDelta.y, -maxMove * Time.deltaTime, maxMove * Time.deltaTime );

		if( UIMoveBlocked )
		{
			// Only the delta is cleared. TouchCount still counts the blocked touch.
			touchDelta = Vector3.zero;
		}

		{// smooth away sharp motion changes at the start and end of tapping
		if( TouchCount > 0 )
		{
			_touchTime += Time.deltaTime;
		}
		else
		{
			_touchTime = 0;
		}
		// A drag whose direction opposes the average restarts the smoothing, so reversals respond
		// at once.
		if( touchDelta != Vector2.zero && Vector3.Dot(touchDelta, MoveAverage) < 0 )
		{
			_touchTime = 0;
		}
		if( TouchCount > 0 )
		{
			if( PrevTouchCount == 0 )
			{
				MoveAverage = touchDelta;
			}
		    // Smoothing grows from 0 to 0.9 over 0.225 s of touching. At 0.9 the average moves
		    // only 10% toward each new delta.
		    float smoothing = Mathf.Min(_touchTime * 4.0f, 0.9f);
		    MoveAverage += (1.0f - smoothing) * (touchDelta - MoveAverage);
		}

		MoveDelta = touchDelta;
		return (MoveDelta != Vector2.zero);
		}
	}

	/// <summary>
	/// Sets ZoomDelta from the scroll wheel, or from the change in pinch distance between frames,
	/// and ZoomFocus in pixels.
	/// </summary>
	protected virtual bool UpdateInputZoom()
	{ // zooming
		ZoomDelta = 0;
		if( _useMouse )
		{
			ZoomDelta = -Input.GetAxis("Mouse ScrollWheel");
			ZoomFocus = Input.mousePosition;
		}
		else
		{
			bool hadTwoTouches = false;
			if( Input.touchCount == 2 )
			{
				Touch touch1 = Input.GetTouch(0);
				Touch touch2 = Input.GetTouch(1);
				if( touch1.phase != TouchPhase.Canceled && touch1.phase != TouchPhase.Ended && touch2.phase != TouchPhase.Canceled && touch2.phase != TouchPhase.Ended  )
				{
					hadTwoTouches = true;

					Vector2 touchPos1 = touch1.position;
					Vector2 touchPos2 = touch2.position;
					ZoomFocus = (touchPos1 + touchPos2) * 0.5f;

					touchPos1.x		/= Screen.width;
					touchPos1.y		/= Screen.height;
				    touchPos2.x		/= Screen.width;
				    touchPos2.y 	/= Screen.height;

					float newPinchDistance = (touchPos1 - touchPos2).magnitude;
					// The first frame with two touches only records the distance, since there is
					// nothing yet to compare it with.
					if( _lastPinchDistance > 0 )
					{
						// Measured in screen fractions. For example, fingers moving from 0.30 to
						// 0.28 apart give +0.3, so pinching in is positive.
						ZoomDelta = (_lastPinchDistance - newPinchDistance) * 15.0f;
					}
					_lastPinchDistance = newPinchDistance;
				}
				// Updated whenever exactly two touches exist, even if one of them has ended.
				LastZoomTime = Time.time;
			}
			if( !hadTwoTouches )
			{
				_lastPinchDistance = 0;
				// With no valid pinch, the focus falls back to the screen centre in pixels.
				ZoomFocus = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
			}
		}
		return ZoomDelta != 0;
	}

	public static bool UserTouchingUI()
	{
		bool touching = false;
		var eventSystem = EventSystem.current;
		if (eventSystem != null)
        {
			// With StandaloneInputModule, each active touch is tested by its own fingerId. The
			// mouse is tested only when the instance runs in mouse mode.
			if (eventSystem.currentInputModule is StandaloneInputModule)
			{
				if (Input.touchCount > 0)
				{
					foreach (Touch touch in Input.touches)
					{
						if (touch.phase == TouchPhase.Ended ||
							touch.phase == TouchPhase.Canceled)
						{
							// Ended or cancelled touches are skipped, so a finger lifting off a
							// button does not count.
							continue;
						}

						if (eventSystem.IsPointerOverGameObject(touch.fingerId))
						{
							touching = true;
							break;
						}
					}
				}
				else if (instance != null && instance._useMouse)
				{
					touching = eventSystem.IsPointerOverGameObject();
				}
			}
			else
			{
				touching = eventSystem.IsPointerOverGameObject();
			}
		}
		return touching;
	}

	/// <summary>
	/// Clears only the drag values. Double-tap, zoom and touch-count state are left as they are.
	/// </summary>
	public static void ClearPastInput()
	{
		MoveAverage = Vector2.zero;
		MoveDelta = Vector2.zero;
	}
}
