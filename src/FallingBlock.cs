/*
 * Moves a sprite block along a fall path under constant acceleration, and can also bounce its
 * child sprite in place. FallTo turns path points into a queue of fall segments. Update integrates
 * each segment and chains to the next with a bounce. On the last segment it stops, snaps to the
 * destination, and raises the landing callback and event. While falling in world space, the block
 * fades across empty tiles taken from the queue given to SetTileQueue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class FallingBlock : SpriteObject
{
	public const float GravityConst					= 20f;
	public const float SettleTimeOut				= 2f;

	[NonSerialized]
	public static bool _waterFallDrop				= true;

	protected bool NotifyLanding					= false;

	private float CurAlpha							= 1f;

	[HideInInspector]
	public Vector3 Velocity;
	[HideInInspector]
	public Vector3 Gravity;

	private Vector3 StartPos;
	private Vector3 MoveStart;
	private Vector3 MoveDest;

	private float _alphaLastTile = 0;
	private float _positionLastTile = 0;

	private float _localRotation;

	private Vector3 FinalDest;

	public delegate void BlockLandedDelegate();
	
	private event BlockLandedDelegate BlockLandedEvent;
	
	private float MoveDir;
	private float MoveTime;
	private float MoveDelta;

	private float _stepOffset;
	[NonSerialized]
	private float _initTime;

	/// <summary>
	/// Counts only world-space falls and is shared by all blocks.
	/// </summary>
	public static int MovingBlockCount;

	Queue<FallMove> _fallQueue = new Queue<FallMove>();
	Queue<TileView> _pathTiles = new Queue<TileView>();

	TileView _nextTile;

	public bool IsMoving { get; private set; }
	public bool IsLocalSpace { get; private set; }
	public Transform MoveTransform { get; private set; }

	/// <summary>
	/// Reads and writes the child sprite's local position during a bounce, and the block's world
	/// position otherwise.
	/// </summary>
	Vector3 position
	{
		get
		{
			if(IsLocalSpace) return MoveTransform.localPosition;
			return MoveTransform.position;
		}
		set
		{
			if(IsLocalSpace) MoveTransform.localPosition = value;
			else MoveTransform.position = value;
		}
	}

	struct FallMove
	{
		public float height;
		public float xoff;
		public bool doBounce;
	}

	public override void PoolSpawnInit()
	{
		base.PoolSpawnInit();

		MoveTransform = transform;
		IsLocalSpace = false;
		SetAlpha(1f);
		MoveTime = 0f;
		IsMoving = false;
	}

	public override void SetAlpha(float alpha)
	{
		base.SetAlpha(alpha);
		CurAlpha = alpha;
	}

	protected virtual void Update()
	{
		if(IsMoving)
		{
			MoveDelta += Time.deltaTime;

			if(MoveDelta >= MoveTime)
			{
				// Backdating by the overshoot lets NextFall start the next segment already that
				// far in: with MoveTime 0.4 and MoveDelta 0.43, the next segment begins at 0.03.
				_initTime = Time.time - (MoveDelta - MoveTime);

				// The landing velocity v + g·t carries into the next segment, and its magnitude is
				// passed to BlockLanded.
				float bounceVelocity	= Velocity.y + Gravity.y * MoveTime;
				Velocity.y				= bounceVelocity;

				MoveTime				= 0f;

				position				= MoveDest;
				if(!NextFall(true))
				{
					StopMoving();

					SetAlpha(1f);

					if(NotifyLanding) BlockLanded(Mathf.Abs(bounceVelocity));

					TriggerBlockLandedEvent();
				}
			}

			if(IsMoving)
			{
				if(MoveDelta > 0f)
				{
					// Uses s = s0 + v·t + ½·g·t². It is skipped while MoveDelta is still negative
					// from the start delay.
					Vector3 travel		= MoveStart + Velocity * MoveDelta + Gravity * MoveDelta * MoveDelta * 0.5f;
					
					position			= travel;

					if(IsLocalSpace)
					{
						float locVelocity = Velocity.y + Gravity.y * MoveDelta;
						ApplyRotationFromVelocity(locVelocity);
					}
				}

				if(!IsLocalSpace) TweenLocalToZero();
			}
			
			if(!IsLocalSpace && _nextTile != null)
			{
				// The next tile is reached once the block passes that tile's y in the fall
				// direction.
				if(_nextTile != null && ((MoveDir < 0 && position.y <= _nextTile.transform.position.y) || (MoveDir > 0 && position.y >= _nextTile.transform.position.y)))
				{
					SetNextTile();
				}

				if(_nextTile != null && _nextTile.MyTileModel != null && _nextTile.MyTileModel.IsEmptyBlock())
				{
					// Alpha drops linearly from its value at the last tile to 0 when the block
					// reaches an empty tile: starting at 1, halfway gives 0.5.
					float dist = position.y - _positionLastTile;
					float ratio = dist/(_nextTile.transform.position.y - _positionLastTile);
					SetAlpha(Mathf.Max(0f, _alphaLastTile - ratio));
				}
				else if(CurAlpha < 1f)
				{
					// Otherwise the block fades back in: alpha equals the distance fallen from the
					// start, capped at 1.
					float alphadist = (position.y - StartPos.y) * MoveDir;
					
					if(alphadist > 0) SetAlpha(Mathf.Min(1f, alphadist));
				}
			}
		}
	}

	private void TweenLocalToZero(bool reset = false)
	{
		if(_childSprite != null)
		{
			Vector3 pos = _childSprite.transform.localPosition;
			
			if(reset)
			{
				_childSprite.transform.localPosition = new Vector3(0f, 0f, pos.z);
			}
			else
			{
				pos = Vector3.Lerp(pos, new Vector3(0f, 0f, pos.z), Time.deltaTime * 5f);
				_childSprite.transform.localPosition = pos;
			}
		}
	}

	private void ApplyRotationFromVelocity(float velocity)
	{
		if(_childSprite != null)
		{
			// The tilt is -15 degrees per unit of vertical speed around the x axis, smoothed over
			// frames.
			float rot = -velocity * 15f;
			_localRotation = Mathf.Lerp(_localRotation, rot, Time.deltaTime * 20f);
			_childSprite.transform.localRotation = Quaternion.AngleAxis(_localRotation, Vector3.right);
		}
	}

	public void FallTo(Vector3 dest, float gravity, float stepOffset, float initTime, Vector2[] points)
	{
		// init fall
		if(IsMoving)
		{
			StopMoving();
		}

		MoveTransform				= transform;
		IsLocalSpace				= false;

		// The path's first point is the start; the current z is kept.
		StartPos					= new Vector3(points[0].x, points[0].y, position.z);
		position					= StartPos;
		_fallQueue.Clear();
		_stepOffset					= stepOffset;
		_initTime					= initTime;

		FinalDest					= dest;

		MoveDir						= (dest.y - position.y) / Mathf.Abs(dest.y - position.y);
		// The acceleration sign follows MoveDir, so it always points toward the destination.
		Gravity						= new Vector3(0f, gravity, 0f) * GravityConst * MoveDir;
		float offset				= 0;
		float offx					= position.x;
		// Points in the same column add one unit each to a vertical run. A column change first
		// flushes that run and then adds a one-unit diagonal step. For x = 2,2,2,3 starting at 2,
		// the queue holds a 2-unit drop, then a step 1 unit sideways.
		for(float offy = offx, i = 1; i < points.Count(); ++i)
		{
			if(offy == points[(int)i].x)
			{
				 ++offset;
			}
			else
			{
				if(offset > 0)
				{
					AddFall(offset * MoveDir, 0f, true);
					offset = 0;
				}

				AddFall(MoveDir, points[(int)i].x - offy, i > 0);

				offy = points[(int)i].x;
			}
		}

		if(offset > 0)
		{
			AddFall(offset * MoveDir, 0f, true);
		}

		// The first queued tile is dropped and the next becomes the fade target. With fewer than
		// two tiles, nothing changes.
		if(_pathTiles.Count > 1)
		{
			_pathTiles.Dequeue();
			SetNextTile();
		}

		NextFall(false);

		// With no queued segments, MoveTime stays 0 and the block never starts moving.
		if(MoveTime > 0) StartMoving();
	}

	private void AddFall(float height, float xoff, bool doBounce)
	{
		FallMove fm;
		fm.height = height;
		fm.xoff = xoff;
		fm.doBounce = doBounce;
		_fallQueue.Enqueue(fm);
	}

	private bool NextFall(bool bounce)
	{
		bool hasFall = false;
		if(_fallQueue.Count > 0)
		{
			hasFall = true;
			FallMove m = _fallQueue.Dequeue();
			float stepOffset = _waterFallDrop ? 0f : _stepOffset;
			if(!bounce)
			{
				MoveStart = position - new Vector3(0f, stepOffset * MoveDir, 0f);
				MoveDest = position + new Vector3(m.xoff, m.height, 0f);
				// Uses t = √(d / ½g). With height -1 and g.y -20, t = √0.05 ≈ 0.22.
				MoveTime = Mathf.Sqrt((MoveDest.y - MoveStart.y) / (0.5f * Gravity.y));
				Velocity = Vector3.zero;
			}
			else
			{
				float bounceHeight = GameConfig.instance.Board.BounceAmount;
				MoveStart = position;
				MoveDest = MoveStart + new Vector3(m.xoff, m.height, 0f);
				// The initial speed against gravity is √(2gh), enough to rise BounceAmount before
				// falling through the segment.
				float bounceVelocity = Mathf.Sqrt(bounceHeight * MoveDir / (0.5f * Gravity.y));
				
				// A straight segment that follows a sideways one skips the bounce: only x speed is
				// cleared and the landing y speed is kept.
				if(Velocity.x == 0 || m.xoff != 0)
				{
					Velocity = -Gravity * bounceVelocity;
				}
				else
				{
					Velocity.x = 0;
				}
				
				if(m.xoff != 0)	Velocity.y += GameConfig.instance.Board.SideFallVelocity * MoveDir * BoardUtil.GetGameBoardSpeed();
				
				MoveTime = GetFallTime(Velocity.y, Gravity.y, m.height);
			}
			
			if(m.xoff != 0 && MoveTime != 0)
			{
				// Constant x speed covers xoff exactly within MoveTime.
				Velocity.x = m.xoff / MoveTime;
			}

			// With waterfall drop, motion waits stepOffset·0.2 divided by board speed.
			MoveDelta = _waterFallDrop ? -_stepOffset * 0.2f / BoardUtil.GetGameBoardSpeed() : 0f;

			NotifyLanding = true;

			if(_initTime != 0f) MoveDelta += Time.time - _initTime;

		}
		// Clearing these means only the first segment gets the start delay and time catch-up.
		_initTime = 0f;
		_stepOffset = 0;
		return hasFall;
	}

	public void RegisterForBlockLandedEvent(BlockLandedDelegate func)
	{
		BlockLandedEvent += func;
	}
	public void UnregisterForBlockLandedEvent(BlockLandedDelegate func)
	{
		BlockLandedEvent -= func;
	}
	private void TriggerBlockLandedEvent()
	{
		if(BlockLandedEvent != null)
		{
			BlockLandedEvent();
		}
	}

	private void StartMoving()
	{
		if(!IsMoving)
		{
			IsMoving = true;
			if(!IsLocalSpace) ++MovingBlockCount;
		}
		else
		{
			Log.Warning(this, "Piece attempted to move while already moving.");
		}
	}

	protected void StopMoving()
	{
		if(IsMoving)
		{
			IsMoving = false;
			MoveTime = 0f;

			if(!IsLocalSpace)
			{
				MovingBlockCount = Mathf.Max(0, MovingBlockCount - 1);

				// Snaps exactly to the destination, so integration error never remains.
				position = FinalDest;
				TweenLocalToZero(true);
			}

			Velocity = Vector3.zero;
			ApplyRotationFromVelocity(0f);
		}
	}

	public float BounceTo(float height, float accel)
	{
		float bounceTime = 0;
		
		if(_childSprite != null)
		{
			// A world-space fall is never interrupted; in that case the result is 0.
			if(!IsMoving || (IsMoving && IsLocalSpace))
			{
				MoveTime = 0f;

				StopMoving();

				MoveTransform				= _childSprite.transform;
				MoveDest					= new Vector3(0, 0, _childSprite.transform.localPosition.z);
				IsLocalSpace				= true;
				MoveDelta					= 0f;
				
				NotifyLanding				= false;
				
				FinalDest					= MoveDest;
				
				float bounceAccel			= accel * GravityConst;
				MoveStart					= position;
				Gravity						= Vector3.down * bounceAccel;
				
				// Rise time is t = √(h / ½a), launch speed is a·t, and the total is 2t. For height
				// 0.5 and accel 1, a = 20, t ≈ 0.22, and the bounce lasts about 0.45.
				MoveTime					= Mathf.Sqrt(height / (0.5f * bounceAccel));
				Velocity					= Vector3.up * bounceAccel * MoveTime;

				MoveTime					*= 2f;

				bounceTime					= MoveTime;

				StartMoving();
			}
		}
		
		return bounceTime;
	}

	public static float GetFallTime(float velocity, float gravity, float dist)
	{
		float time = 0f;
		
		if(gravity != 0)
		{
			float velocityToTime		= velocity / gravity;
			float distToAccel			= 0.5f * gravity * velocityToTime * velocityToTime;

			float adjustedTime			= (distToAccel + dist) / (0.5f * gravity);

			if(adjustedTime >= 0)
			{
				// Completing the square on dist = v·t + ½·g·t² gives t = √((v²/2g + dist) / ½g) −
				// v/g. The result is 0 when gravity is 0 or there is no real root.
				time = Mathf.Sqrt(adjustedTime) - velocityToTime;
			}
		}

		return time;
	}

	public static float GetFallSpeed(float accel, float stepCount)
	{
		// The speed reached after stepCount units from rest is accel·t.
		return accel * GetFallTime(0, accel, stepCount);
	}
	
	public void SetTileQueue(Queue<TileView> path)
	{
		// The caller's queue itself is kept and dequeued in place.
		_pathTiles = path;
	}
	
	private void SetNextTile()
	{
		if(_pathTiles.Count > 0)
		{
			_nextTile = _pathTiles.Dequeue();
		}
		
		// The alpha and y at this tile become the baseline for the next fade.
		_alphaLastTile = CurAlpha;
		_positionLastTile = position.y;
	}

	// this method is called when the block is landed on
	protected virtual void BlockLanded(float speed)
	{}

	protected override void OnDisable()
	{
		// Stopping here releases this block's MovingBlockCount share and snaps it to its
		// destination.
		StopMoving();
		base.OnDisable();
	}

	public override void DespawnBlock ()
	{
		// Pending LeanTween tweens on the block and its child transforms are cancelled before it
		// returns to the pool.
		LeanTween.cancel(gameObject);
		if(_childTransform != null) LeanTween.cancel(_childTransform.gameObject);
		if(_localTransform != null) LeanTween.cancel(_localTransform.gameObject);
		StopMoving();
		
		base.DespawnBlock ();
	}
}
