/*
 * Spawns the world camera rig and moves one camera object along a track spline: it follows drag
 * input each frame, or tweens to a spline position, a level or an off-spline pose. Init must run
 * first, because it spawns the rig, builds the spline from the track nodes and snaps the camera
 * onto the spline. Many methods do nothing while the camera object or the spline is missing.
 * UpdateMovement is the per-frame path: input deltas become spline movement, and scrolling eases
 * out after release. It may then start a snap tween, caps the spline at the highest playable level
 * and smooths the transform toward the spline point. Every tween shares _tweening,
 * _canInterruptTween and _moveCompleteCB, and every tween completion goes through _moveComplete.
 */
using UnityEngine;

public static class CameraManager
{
	/// <summary>
	/// Member Variables
	/// </summary>

	static Camera _camera = null;
	/// <summary>
	/// When this exists, Init adds the Gate layers to the world camera's culling mask, and
	/// GetUICamera returns it instead of the world camera.
	/// </summary>
	static Camera _UICamera = null;
	static GameObject _cameraRoot = null;
	/// <summary>
	/// Every move, tween and teleport acts on this object's transform. _cameraRoot is the spawned
	/// prefab root, which Shutdown destroys separately.
	/// </summary>
	static GameObject _cameraObject = null;

	/// <summary>
	/// Set through Lock; while true, UpdateMovement ignores drag input entirely.
	/// </summary>
	static bool _moveLocked = false;
	/// <summary>
	/// True from the start of a tween until _moveComplete runs. While it is true, UpdateMovement
	/// skips drag handling and the park check.
	/// </summary>
	static bool _tweening = false;
	/// <summary>
	/// Chooses between the on-spline and zoom FOV values in UpdateFOV, and must be true for drag
	/// movement; off-spline moves clear it.
	/// </summary>
	static bool _onSpline = false;
	/// <summary>
	/// True while the user drags, or while the camera is still more than 0.01 from the spline point
	/// in z.
	/// </summary>
	static bool _updatingPosition = false;
	/// <summary>
	/// Progress from 0 to 1 of the ease-out after the finger lifts. It is reset to 0 while
	/// touching, and MoveToSplinePosition sets it to 1 so no coasting follows a scripted move.
	/// </summary>
	static float _deltaT = 0f;

	/// <summary>
	/// Both flags are set together by MoveToSplinePosition. _lockUntilTouchUp is cleared only on a
	/// frame with no touches, so a finger already down when a move starts cannot drive or cancel it
	/// until lifted.
	/// </summary>
	static bool _canInterruptTween = false;
	static bool _lockUntilTouchUp = false;

	/// <summary>
	/// Written only by MoveTween; GetFixedPosition and GetFixedRotation return it while any tween
	/// runs.
	/// </summary>
	static PRTransform _tweenDest = PRTransform.identity;
	static float _tweenDestT = 0f;

	static SplineController _spline;
	/// <summary>
	/// One-shot callback, cleared before it is invoked.
	/// </summary>
	static System.Action _moveCompleteCB = null;

	static bool _isParked = false;
	static float _dockPositionT = 0f;
	static float _dockThreshold = 0f;
	/// <summary>
	/// Added to the input's z delta before scaling in UpdateMovement.
	/// </summary>
	static float _dockVelocity = 0f;

	/// <summary>
	/// Properties
	/// </summary>
	public static bool OnSpline { get { return _onSpline; } }
	public static bool IsUpdatingPosition() { return _updatingPosition; }
	/// <summary>
	/// The CAMERA_PARKED event fires only when the value actually changes.
	/// </summary>
	public static bool IsParked
	{
		get { return _isParked; }
		set
		{
			if(value != _isParked)
			{
				_isParked = value;
				WorldEventManager.TriggerEvent(WorldEventType.CAMERA_PARKED, _isParked);
			}
		}
	}

	public static Vector3 position
	{
		get
		{
			var pos = Vector3.zero;
			if (_cameraObject != null)
				pos = _cameraObject.transform.position;
			return pos;
		}
	}

	public static Quaternion rotation
	{
		get
		{
			var rot = Quaternion.identity;
			if (_cameraObject != null)
				rot = _cameraObject.transform.rotation;
			return rot;
		}
	}


	/// <summary>
	/// The prefab is spawned only when no camera object exists, but the spline, tween state and
	/// lock are reset on every call.
	/// </summary>
	public static void Init()
	{
		if(_cameraObject == null)
		{
			WorldCameraRefs cameraObj = Util.Spawn<WorldCameraRefs>("Prefabs/WorldCamera");
			if(cameraObj != null)
			{
				cameraObj.gameObject.name = "WorldCamera";
				_cameraRoot = cameraObj.gameObject;
				_cameraObject = cameraObj.WorldCameraObject;
				_camera = cameraObj.WorldCamera;
				_UICamera = cameraObj.UICamera;
			}
		}

		if(_camera != null)
		{
			if(_UICamera != null)
			{
				_camera.cullingMask = 1 << LayerMask.NameToLayer("World") |
					                  1 << LayerMask.NameToLayer("Gate") |
					                  1 << LayerMask.NameToLayer("Gate2");
			}
			else
			{
				_camera.cullingMask = 1 << LayerMask.NameToLayer("World");
			}
		}

		// If the track has no nodes, _spline keeps whatever it held before.
		if(TrackManager.GetSplineNodes() != null)
		{
			_spline = new SplineController(TrackManager.GetSplineNodes());
			_spline.SetInterpolation(true);
		}
		else
		{
			Log.Warning(typeof(CameraManager), "No camera spline nodes.");
		}

		if(TrackManager.MotionBlurGradientTexture != null && _camera != null)
		{
			MotionBlurScroll blur = _camera.gameObject.GetComponentInChildren<MotionBlurScroll>();
			if(blur != null)
			{
				blur.SetMotionBlurGradient(TrackManager.MotionBlurGradientTexture);
			}
		}

		// State is cleared before TeleportToSpline so the camera starts on the spline with the
		// on-spline FOV. Lock(false) also discards stale input.
		_deltaT = 0f;
		_tweening = false;
		TeleportToSpline();
		Lock(false);

		CameraEffects.Init();
	}

	/// <summary>
	/// Setting IsParked to false here fires the park event if the camera was parked.
	/// </summary>
	public static void InitDock(float tPosition, float threshold)
	{
		_dockPositionT = tPosition;
		_dockThreshold = threshold;
		IsParked = false;
	}

	/// <summary>
	/// The zoom values apply whenever the camera is off the spline. A missing DeviceManager counts
	/// as landscape.
	/// </summary>
	public static void UpdateFOV()
	{
		if(_camera != null)
		{
			if(_onSpline && _cameraObject != null)
			{
				if ((DeviceManager.instance != null) && DeviceManager.instance.IsOnPortrait())
				{
					_camera.fieldOfView = MayaToUnityFOV(GameConfig.instance.Cam.FOVPortrait);
				}
				else
				{
					_camera.fieldOfView = MayaToUnityFOV(GameConfig.instance.Cam.FOVLandscape);
				}
			}
			else
			{
				if ((DeviceManager.instance != null) && DeviceManager.instance.IsOnPortrait())
				{
					_camera.fieldOfView = MayaToUnityFOV(GameConfig.instance.Cam.FOVZoomPortrait);
				}
				else
				{
					_camera.fieldOfView = MayaToUnityFOV(GameConfig.instance.Cam.FOVZoomLandscape);
				}
			}
		}
	}

	/// <summary>
	/// Exact float comparison against the portrait on-spline value only. In landscape, the
	/// on-spline FOV counts as zoomed whenever it converts to a different number.
	/// </summary>
	public static bool IsZoomed()
	{
		bool retVal = false;
		if(_camera != null)
		{
			var onSplineFOV = MayaToUnityFOV(GameConfig.instance.Cam.FOVPortrait);
			if(_camera.fieldOfView != onSplineFOV)
			{
				retVal = true;
			}
		}

		return retVal;
	}

	//takes a vertical FOV from maya, and returns the horizontal FOV it is equiv to, if rendered with the given camera settings
	public static float MayaToUnityFOV(float mfov)
	{
		if(_camera != null)
		{
			float aspectRatio = _camera.aspect;
			float fov = mfov;
			
			if (System.Math.Abs(aspectRatio - 1) > Mathf.Epsilon)
			{

				float vFovRad = mfov * Mathf.Deg2Rad;
				float temp = Mathf.Tan(vFovRad/2f);
				
				float hFovRad = (Mathf.Atan(temp / aspectRatio) * 2f);
				fov = hFovRad  * Mathf.Rad2Deg;
			}
			return fov;
		}
		else
		{
			Log.Warning(typeof(CameraManager), "World camera not found.");
			return 0.0f;
		}
	}

	/// <summary>
	/// The parabola -200a² + 50a peaks at a = 0.125 with 3.125 and is 0 at a = 0 and a = 0.25. For
	/// example, a = 0.05 gives 2.0. The result is then clamped to DampingTime, so fast flings of
	/// 0.25 or more give 0.
	/// </summary>
	static float calculateDampTime(float delta)
	{
		var abs = System.Math.Abs(delta);
		var quadratic = -200 * (abs * abs) + 50 * (abs);
		return Mathf.Clamp(quadratic, 0f, GameConfig.instance.Cam.DampingTime);
	}

	public static void UpdateMovement()
	{
		if(!GameConfig.instance.Cam.CameraMovementEnabled)
			return;

		// Lifting every finger is the only thing that releases the post-move lock.
		if (InputController.TouchCount == 0)
			_lockUntilTouchUp = false;

		// Parked means the spline position is within the dock threshold of the dock position.
		if(_onSpline && !_tweening)
			IsParked = (Mathf.Abs(_dockPositionT - GetSplinePosition()) < _dockThreshold);

		if(_cameraObject != null && !_lockUntilTouchUp && _onSpline && !_moveLocked && GameManager.IsInteractive() && GameManager.State == GameState.WORLD)
		{
			bool userTouching = InputController.TouchCount > 0;
			// Touching cancels only interruptible tweens. A cancelled tween's callback still runs
			// through CancelMove.
			if(userTouching && _tweening)
			{
				if (_canInterruptTween)
				{
					CancelMove();
				}
			}

			if(!_tweening)
			{
				Vector3 pos = new Vector3(InputController.MoveDelta.x, 0, InputController.MoveDelta.y);
				Vector3 avg = new Vector3(InputController.MoveAverage.x, 0, InputController.MoveAverage.y);

				// When dT is 0, the 1/dT step below becomes infinite, so _deltaT clamps to 1 in
				// one frame and coasting stops at once.
				float dT = calculateDampTime(avg.z);

				if(userTouching || pos.sqrMagnitude > Mathf.Epsilon)
				{
					_deltaT = 0f;
					_updatingPosition = true;
				}	
				else
				{
					// The weight 1-(1-d)² eases out. At d = 0.5 it is 0.75, so the camera coasts
					// at a quarter of the averaged release speed.
					pos = Vector3.Lerp(avg, Vector3.zero, 1-(1-_deltaT)*(1-_deltaT));
					_deltaT += Time.deltaTime * (1/dT);
					_deltaT = Mathf.Clamp01(_deltaT);
				}

				// Snapping applies only late in the coast and only strictly between the dock and
				// the first level. The default target is the first level; the camera goes to the
				// dock only when the first level is beyond the threshold and either the dock is
				// near, momentum is positive, or momentum is zero and the dock is closer. Example
				// with f=10, d=2, threshold 1 and pos3=3: df2=7 and dd2=1, so avg.z=0 gives the
				// dock and avg.z<0 gives f. The rest of this frame still runs after the tween
				// starts.
				if(!userTouching && _deltaT > 0.75f)
				{
					float f = TrackManager.GetLevelT(TrackManager.FirstLevel);
					float d = _dockPositionT;
					float pos3 = GetSplinePosition();
					float destination = f; //ex: 0
					float df2 = Mathf.Abs(f - pos3); //ex: 0
					float dd2 = Mathf.Abs(d - pos3); //ex: ~0.1

					if(pos3 < f)
					{
						if(pos3 > d)
						{
							if(df2 > _dockThreshold) // We do not want to dock at path 0, only the foreground path
							{
								if(dd2 < _dockThreshold || avg.z > 0) // No matter what, move onto the ground if close
									destination = d;
								else if(avg.z == 0 && dd2 < df2) // This is descionally getting sucked to path 0
									destination = d;
							}
							CameraManager.MoveToSplinePosition(destination, MovementType.SNAP_TO_MAP_OR_PARK, true, LeanTweenType.easeOutSine);
						}
					}

					

				}

				// The sign is flipped, so positive input z moves the camera backward along the
				// spline.
				MoveOnSpline(-(pos.z + _dockVelocity) * GameConfig.instance.Cam.ScrollSpeed);
				
				//Cap camera at highest playable level
				var lvlCap = Mathf.Min(GameManager.MaxLoadedLevel, GameManager.MaxPlayableLevel);
				// Only an upper bound is applied, at the lower of the loaded and playable level
				// counts.
				CapSpline(TrackManager.GetLevelT(lvlCap));

				// Only the z distance counts here.
				bool atDestination = Mathf.Abs(_spline.Current.pos.z - _cameraObject.transform.position.z) < 0.01f;

				if (_spline != null && _cameraObject != null && !atDestination)
				{
					_updatingPosition = true;
				}
				else
				{
					_updatingPosition = false;
				}

				// Moving a fraction of the gap each frame makes the transform trail the spline
				// point instead of jumping to it.
				SmoothTo(_spline.Current.pos, _spline.Current.rot);
			}
		}
	}

	/// <summary>
	/// There are four outcomes. In play-from-park-only mode, or when already parked and idle, the
	/// callback runs at once. With a non-zero offset and not parked, the camera tweens off the
	/// spline to the offset pose. Otherwise it slides along the spline to the dock.
	/// </summary>
	public static void MoveToSafariPark(PRTransform offset, System.Action callback = null)
	{	
		if (GameConfig.instance.Board.PlayFromParkOnly)
		{
			if (callback != null)
			{
				callback();
			}
		}
		else if(IsParked && !_tweening)
		{
			if(callback != null)
			{
				callback();
			}
		}
		else if(offset.pos != Vector3.zero && !IsParked)
		{
			CancelMove();
			_onSpline = false;
			// Resetting to 0 means a later MoveOut returns to the start of the spline.
			_spline.SetSplinePosition(0);
			UpdateFOV();
			_moveCompleteCB = callback;

			MoveTween(offset.pos, offset.rot, GameConfig.instance.Cam.MapTravelTime, LeanTweenType.easeOutQuad, true);
		}
		else
		{
			MoveToSplinePosition(CameraManager._dockPositionT, MovementType.OFF_SPLINE, true, LeanTweenType.easeInOutCubic, callback, true);
		}
	}

	/// <summary>
	/// Only the move tween's completion calls _moveComplete; the rotate tween, which has the same
	/// duration, only stops the blur. The blur direction is "front" when the camera's z is greater
	/// than the spline point's z.
	/// </summary>
	public static void MoveTween(Vector3 pos, Quaternion rot, float duration, LeanTweenType tweenType = LeanTweenType.easeInOutCubic, bool useMotionBlur = false)
	{
		if(_tweening)
		{
			CancelMove();
		}

		MotionBlurScroll blurComponent = null;

		if(useMotionBlur)
		{
			var cam = GetCamera();
			if(cam != null)
			{
				blurComponent = cam.GetComponent<MotionBlurScroll>();
				if(blurComponent != null && _cameraObject != null && _spline != null)
				{
					float cameraZ = _cameraObject.transform.position.z;
					float splineZ = _spline.Current.pos.z;

					float diff = cameraZ - splineZ;
					bool front = false;
					if(diff > 0)
						front = true;

					blurComponent.StartMotionBlur(front);
				}
			}
		}

		_tweenDest.pos = pos;
		_tweenDest.rot = rot;

		LeanTween.move(_cameraObject, pos, duration).setEase(tweenType).setOnComplete(_moveComplete);
		LeanTween.rotate(_cameraObject, rot.eulerAngles, duration).setEase(tweenType).setOnComplete(delegate ()
		{
			if(useMotionBlur && blurComponent != null)
			{
				blurComponent.StopMotionBlur();
			}
		});
		
		_tweening = true;
	}

	/// <summary>
	/// Leaves _onSpline, the FOV and any stored callback unchanged.
	/// </summary>
	public static void MoveTo(Vector3 pos, Quaternion rot, float time)
	{
		MoveTween(pos, rot, time);
	}

	public static void MoveIn(Vector3 pos, Quaternion rot, float time, System.Action callback, LeanTweenType ease = LeanTweenType.easeInOutCubic)
	{
		// Cancelled before the callback is stored, so the old tween's completion cannot run the new one.
		CancelMove();
		_onSpline = false;
		UpdateFOV();
		_moveCompleteCB = callback;

		MoveTween(pos, rot, time, ease, true);
	}

	/// <summary>
	/// After arriving, the camera waits for the given duration, then returns to the spline's
	/// current point without a callback.
	/// </summary>
	public static void MoveInOut(Vector3 pos, Quaternion rot, float moveTime, float duration)
	{
		MoveIn(pos, rot, moveTime, delegate() {

			LeanTween.delayedCall_NoObject(duration, delegate() {
				MoveOut(moveTime, null);
			});
		});
	}

	/// <summary>
	/// Without a spline, nothing happens and the callback never runs. The on-spline FOV is applied
	/// before the tween starts.
	/// </summary>
	public static void MoveOut(float time, System.Action callback, LeanTweenType ease = LeanTweenType.easeInOutCubic)
	{
		if(_spline != null)
		{
			CancelMove();
			_onSpline = true;
			UpdateFOV();
			_moveCompleteCB = callback;

			MoveTween(_spline.Current.pos, _spline.Current.rot, time, ease, true);
		}
	}

	/// <summary>
	/// Cancelling removes every tween on the camera object, including an AnimateFOV tween. Because
	/// cancellation does not run the completion, it is called here so the pending callback still
	/// fires.
	/// </summary>
	static void CancelMove()
	{
		if (_tweening)
		{
			LeanTween.cancel(_cameraObject);
			_moveComplete();
		}
	}

	/// <summary>
	/// The _tweening guard makes repeat calls harmless. The callback is cleared before it runs, so
	/// a callback that starts a new move keeps the new move's callback.
	/// </summary>
	static void _moveComplete()
	{
		if (_tweening)
		{
			_tweening = false;
			_canInterruptTween = false;
			if(_moveCompleteCB != null)
			{
				var cb = _moveCompleteCB;
				_moveCompleteCB = null;
				cb();
			}
		}
	}

	/// <summary>
	/// Position is written in world space and rotation in local space.
	/// </summary>
	public static void TeleportTo(Vector3 pos, Quaternion rot)
	{
		if(_cameraObject != null)
		{
			_cameraObject.transform.position = pos;
			_cameraObject.transform.localRotation = rot;
		}
	}

	/// <summary>
	/// t = deltaTime × SmoothPower, clamped to 1. For example, 0.0167 × 6 ≈ 0.1, so about a tenth
	/// of the remaining gap closes per frame.
	/// </summary>
	public static void SmoothTo(Vector3 desPos, Quaternion desRot)
	{
		if (_cameraObject != null)
		{
			Vector3 pos = _cameraObject.transform.position;
			Quaternion rot = _cameraObject.transform.rotation;

			float t = Mathf.Clamp01(Time.deltaTime * GameConfig.instance.Cam.SmoothPower);
			_cameraObject.transform.position = Vector3.Lerp(pos, desPos, t);
			_cameraObject.transform.localRotation = Quaternion.Slerp(rot, desRot, t);
		}
	}

	/// <summary>
	/// Clearing past input keeps stale deltas from scrolling the camera right after unlocking.
	/// </summary>
	public static void Lock(bool locked)
	{
		InputController.ClearPastInput();
		_moveLocked = locked;
	}

	/// <summary>
	/// Always short side over long side, so 1920×1080 gives 0.5625 in either orientation.
	/// </summary>
	public static float GetScreenAspect()
	{
		var screenAspect = 1.0f;
		
		if(Screen.width > Screen.height)
		{
			screenAspect = (float)Screen.height/Screen.width;
		}
		else
		{
			screenAspect = (float)Screen.width/Screen.height;
		}
		
		return screenAspect;
	}

	/// <summary>
	/// Falls back to 160 when Screen.dpi reports 0. Otherwise x is scaled by the aspect, so 320 dpi
	/// gives (180, 320).
	/// </summary>
	public static Vector2 GetDPI()
	{
		var aspect = GetScreenAspect();
		var DPI = new Vector2(160.0f, 160.0f);
		
		if (Screen.dpi > 0)
		{
			DPI.x = Screen.dpi * aspect;
			DPI.y = Screen.dpi;
		}
		
		return DPI;
	}
	
	/// <summary>
	/// Returns zero when there is no camera or the ray does not point downward. The multiplier is
	/// the ray length to the plane y=0; for example, origin y=10 and direction y=-0.5 give 20.
	/// </summary>
	public static Vector3 ScreenToGround(Vector2 inPos)
	{
		var pos = Vector3.zero;
		
		if (_camera != null)
		{
			var ray = _camera.ScreenPointToRay(inPos);
			
			if (ray.direction.y < 0)
			{
				var groundPos = 0.0f;
				var multiplier = (ray.origin.y - groundPos) / -ray.direction.y;
				pos = _camera.ScreenToWorldPoint(new Vector3(inPos.x, inPos.y, multiplier));
			}
		}
		
		return pos;
	}

	/// <summary>
	/// The camera used depends on the game state. A default Ray is returned when that camera is
	/// missing.
	/// </summary>
	public static Ray ScreenToRay(Vector2 inPos)
	{
		Ray ray = new Ray();

		if (GameManager.State == GameState.CONTENT_EVENT)
		{
			if (ContentEventMenuController.instance != null && ContentEventMenuController.instance.EventCam != null)
			{
				ray = ContentEventMenuController.instance.EventCam.ScreenPointToRay(new Vector3(inPos.x, inPos.y, 0));
			}
		}
		else if (GameManager.State == GameState.BOARD)
		{
			if (BoardUtil.BoardCamera != null)
			{
				ray = BoardUtil.BoardCamera.ScreenPointToRay(new Vector3(inPos.x, inPos.y, 0));
			}
		}
		else if (_camera != null)
		{
				ray = _camera.ScreenPointToRay(new Vector3(inPos.x, inPos.y, 0));
		}

		return ray;
	}

	public static bool IsTweening()
	{
		return _tweening;
	}

	public static bool CanInterruptTween()
	{
		return _canInterruptTween;
	}

	public static float GetFOV()
	{
		float fov = 0.0f;
		
		if (_camera != null)
		{
			fov = _camera.fieldOfView;
		}
		
		return fov;
	}

	/// <summary>
	/// Stops or restarts drawing the world while a screen covers it; the requests nest.
	/// </summary>
	public static void EnableWorldRendering(bool enable)
	{
		CameraEffects.ShowWorld(enable);
	}

	/// <summary>
	/// The board's camera effect: the world blurred behind the board.
	/// </summary>
	public static void EnableFX(bool enable)
	{
		CameraEffects.ShowBlur(enable);
	}

	/// <summary>
	/// Camera effects change through CameraEffects' requests; nothing is updated per frame.
	/// </summary>
	public static void UpdateFX()
	{
	}

	public static Camera GetCamera()
	{
		return _camera;
	}

	public static Camera GetUICamera()
	{
		if(_UICamera != null)
			return _UICamera;
		else
			return _camera;
	}
	
	public static GameObject GetCameraObject()
	{
		return _cameraObject;
	}
	
	/// <summary>
	/// Distance divided by the configured divisor, so 50 units at a divisor of 25 takes 2 seconds.
	/// The camera object must exist.
	/// </summary>
	public static float GetConstantCameraSpeedTime(Vector3 end)
	{
		float distance = Vector3.Distance (_cameraObject.transform.position, end);
		float t = distance / GameConfig.instance.Cam.CameraSpeedDivisor;
		return t;
	}
	
	public static Vector3 GetCameraPosition()
	{
		var pos = Vector3.zero;
		
		if (_camera != null)
		{
			pos = _camera.transform.position;
		}
		
		return pos;
	}
	
	public static Quaternion GetCameraRotation()
	{
		var rot = Quaternion.identity;
		
		if (_camera != null)
		{
			rot = _camera.transform.rotation;
		}
		
		return rot;
	}
	
	public static float GetFarClip()
	{
		var clip = 0.0f;
		
		if (_camera != null)
		{
			clip = _camera.farClipPlane;
		}
		
		return clip;
	}
	
	public static void SetFOV(float value)
	{
		if (_camera != null)
		{
			_camera.fieldOfView = value;
		}
	}
	
	/// <summary>
	/// Runs on the camera object, so CancelMove and Shutdown also stop it.
	/// </summary>
	public static void AnimateFOV(float value, float duration)
	{
		LeanTween.value(_cameraObject, _camera.fieldOfView, value, duration).setOnUpdate(AnimateCallback).setEase(LeanTweenType.easeInOutExpo);
	}
	
	static void AnimateCallback(float value)
	{
		SetFOV(value);
	}
	
	/// <summary>
	/// During spline tweens this still returns the last MoveTween target, because only MoveTween
	/// writes _tweenDest.
	/// </summary>
	public static Vector3 GetFixedPosition()
	{
		var pos = Vector3.zero;
		
		if (_tweening)
		{
			pos = _tweenDest.pos;
		}
		else if (_camera != null)
		{
			pos = _camera.transform.position;
		}
		
		return pos;
	}
	
	public static Quaternion GetFixedRotation()
	{
		var rot = Quaternion.identity;
		
		if (_tweening)
		{
			rot = _tweenDest.rot;
		}
		else if (_camera != null)
		{
			rot = _camera.transform.rotation;
		}
		
		return rot;
	}
	
	/// <summary>
	/// Treats the current FOV as horizontal and converts it with height over width. At 60 degrees
	/// on 1920×1080 the result is about 36.
	/// </summary>
	public static float GetVerticalFOV()
	{
		var aspect = (float)Screen.height/Screen.width;
		var newFOV = Mathf.Tan(GetFOV() * 0.5f * Mathf.Deg2Rad) * aspect;
		
		return (2.0f * Mathf.Atan(newFOV)) * Mathf.Rad2Deg;
	}
	
	/// <summary>
	/// Only the root and camera object references are cleared, so the next Init spawns a fresh rig.
	/// The camera references, spline and flags are left untouched.
	/// </summary>
	public static void Shutdown()
	{
		if (_cameraObject != null)
		{
			LeanTween.cancel(_cameraObject);
			GameObject.Destroy(_cameraObject);
			if(_cameraRoot != null)
			{
				GameObject.Destroy(_cameraRoot);
			}
			_cameraRoot = null;
			_cameraObject = null;
		}
	}

	/// <summary>
	/// Does not cancel a running tween.
	/// </summary>
	public static void TeleportToSpline()
	{
		if(_spline != null)
		{
			_onSpline = true;
			UpdateFOV();
			TeleportTo(_spline.Current.pos, _spline.Current.rot);
		}
	}

	public static PRTransform GetAndSetStartPos(float splineT = 0f)
	{
		PRTransform t = PRTransform.identity;

		if (_spline != null)
		{
			// Side effect: the spline position is set to splineT, 0 by default.
			_spline.SetSplinePosition(splineT);
			t = _spline.Current;
		}

		return t;
	}

	public static void TeleportToSpline(float t)
	{
		if(_spline != null)
		{
			_spline.SetSplinePosition(t);
			TeleportToSpline();
		}
	}

	/// <summary>
	/// Marks the camera as on the spline but leaves the FOV unchanged.
	/// </summary>
	public static void MoveOnSpline(float dist)
	{
		if(_spline != null)
		{
			_onSpline = true;
			_spline.Move(dist);
		}
	}

	public static void CapSpline(float maxT)
	{
		if(_spline.GetSplinePosition() > maxT)
		{	
			_spline.SetSplinePosition(maxT);
		}
	}

	public static float GetSplinePosition()
	{
		float t = 0f;
		if(_spline != null)
		{
			t = _spline.GetSplinePosition();
		}
		return t;
	}

	public enum MovementType
	{
		ON_SPLINE,
		OFF_SPLINE,
		TELEPORT,
		SNAP_TO_MAP_OR_PARK,
		SLOW
	}

	/// <summary>
	/// A TELEPORT move, or a jump longer than MaxSlideDistance, snaps at once and runs the callback
	/// immediately without ever setting _tweening. Otherwise ON_SPLINE, SNAP_TO_MAP_OR_PARK and
	/// SLOW tween the spline parameter and teleport on each update, which keeps the camera exactly
	/// on the curve. OFF_SPLINE sets the spline to the target and flies the transform there in a
	/// straight line, with rotation finishing in half the time.
	/// </summary>
	public static void MoveToSplinePosition(float t, MovementType movementType = MovementType.OFF_SPLINE, bool canInterrupt = true, LeanTweenType tweenType = LeanTweenType.easeInOutCubic, System.Action cb = null, bool useMotionBlur = false)
	{
		if(_tweening)
		{
			CancelMove();
		}

		if(_spline != null && _cameraObject != null)
		{
			_deltaT = 1.0f;
			_canInterruptTween = canInterrupt;
			_tweenDestT = t;
			_lockUntilTouchUp = _canInterruptTween;

			float curT = _spline.GetSplinePosition();
			if(movementType == MovementType.TELEPORT || Mathf.Abs(_tweenDestT - curT) > GameConfig.instance.Cam.MaxSlideDistance)
			{
				_spline.SetSplinePosition(_tweenDestT);
				TeleportTo(_spline.Current.pos, _spline.Current.rot);

				if(cb != null)
				{
					cb();
				}
			}
			else
			{
				float distance = Mathf.Abs(_tweenDestT - curT);
				float duration = getCameraDuration(distance, movementType);
			
				_moveCompleteCB = cb;

				_tweening = true;
				_onSpline = true;

				switch (movementType)
				{
					case MovementType.ON_SPLINE:
					case MovementType.SNAP_TO_MAP_OR_PARK:
					case MovementType.SLOW:
						LeanTween.value(_cameraObject, _onMoveValueUpdate, curT, _tweenDestT, duration).setEase(tweenType).setOnComplete(_moveComplete);
						break;
					case MovementType.OFF_SPLINE:
						_spline.SetSplinePosition(_tweenDestT);

						MotionBlurScroll blurComponent = null;
						if(useMotionBlur)
						{
							var cam = GetCamera();
							if(cam != null)
							{
								blurComponent = cam.GetComponent<MotionBlurScroll>();
								if(blurComponent != null && _cameraObject != null && _spline != null)
								{
									float cameraZ = _cameraObject.transform.position.z;
									float splineZ = _spline.Current.pos.z;

									float diff = cameraZ - splineZ;
									bool front = false;
									if(diff > 0)
										front = true;

									blurComponent.StartMotionBlur(front);
								}
							}
						}

						LeanTween.rotateLocal(_cameraObject, _spline.Current.rot.eulerAngles, duration * 0.5f).setEase(LeanTweenType.easeInQuart);
						LeanTween.move(_cameraObject, _spline.Current.pos, duration).setEase(tweenType).setOnComplete(delegate (){
							if(useMotionBlur && blurComponent != null)
							{
								blurComponent.StopMotionBlur();
							}
							_moveComplete();
						});

						break;
				}

			}




		}
	}

	/// <summary>
	/// The distance check comes first, so any move shorter than 5, even a SLOW one, uses the fast
	/// time.
	/// </summary>
	static float getCameraDuration(float distance, MovementType movementType)
	{
		float duration = GameConfig.instance.Cam.MapTravelTime;
		//we're scanning one path, or less
		if(distance < 5f)
		{			
			duration = GameConfig.instance.Cam.MapTravelTimeFast;
		}
		//if we're snapping between map and a park
		else if(movementType == MovementType.SNAP_TO_MAP_OR_PARK)
		{			
			duration = GameConfig.instance.Cam.MapTravelTime;
		}
		//slow movement, or world 1, travels slower
		else if(movementType == MovementType.SLOW || SafariManager.GetCurrentWorldIndex() == 1)
		{
			duration = GameConfig.instance.Cam.MapTravelTimeSlow;
		}
		return duration;
	}

	/// <summary>
	/// If the spline, camera or level is missing, the callback runs at once.
	/// </summary>
	public static void MoveToLevel(int levelNumber, MovementType movementType = MovementType.OFF_SPLINE, float timeOverride = 0.0f, System.Action callback = null)
	{
		if(_spline != null && _cameraObject != null && TrackManager.HasLevel(levelNumber))
		{	
			float t = TrackManager.GetLevelT(levelNumber);
			CameraManager.MoveToSplinePosition(t, movementType, true, LeanTweenType.easeInOutCubic, callback, true);
		}
		else if(callback != null)
		{
			callback();
		}
	}

	public static void ForceBlurHide()
	{
		if(_camera != null)
		{
			var ce = _camera.GetComponent<CameraEffectController>();
			if(ce != null)
			{
				ce.ForceBlurHide();
			}
		}
	}
	
	static void _onMoveValueUpdate(float val)
	{
		_spline.SetSplinePosition(val);
		TeleportTo(_spline.Current.pos, _spline.Current.rot);
	}

	/// <summary>
	/// The running tween continues, but its completion then runs no callback.
	/// </summary>
	public static void CancelMoveCallback()
	{
		_moveCompleteCB = null;
	}
}
