/*
 * Drives the rival character's board view from board-model events. When the view spawns, it
 * subscribes to step, step-added, swaps-until-move, extra-moves and play-animation events, and it
 * unsubscribes on despawn and again in OnDestroy. Every handler sets MyState, whose setter
 * forwards changes to the child BoardRivalAnimationEvents, and then calls view animations. Extra
 * moves freeze the rival after a delay with an ice chamber and frozen materials; onMovesChanged
 * thaws it once the frozen move count drops to zero. Update handles pokes by touch while the rival
 * sleeps, and it checks for defeat at game over on every frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BoardRival : MonoBehaviour
{
	public enum RivalState
	{
		SLEEPING,
		MOVING,
		READY_TO_MOVE
	}
	
	/// <summary>
	/// Used only as the z coordinate of the ice chamber controller's target in jumpToRival.
	/// </summary>
	private const float ANIMAL_OFFSET = 59.77f;
	
	public BoardCharacterView _view;
	
	public GameObject IceChamberPrefab;
	private IceChamber _iceChamber;
	public GameObject _iceChamberController;
	
	public TextMesh MovesLeft;
	
	private RivalState _myState;
	/// <summary>
	/// The animation events get a notice only when the value really changes, so setting the same
	/// state again does not restart or stop effects. Changes made before onSpawned finds the
	/// animation events are stored but not forwarded.
	/// </summary>
	public RivalState MyState
	{
		get { return _myState; } 
		set
		{
			RivalState oldState = _myState;
			_myState = value;
			if (_myState != oldState && _rivalAnimationEvents != null)
			{
				_rivalAnimationEvents.rivalStateChanged(_myState);
			}
		}
	}
	
	private BoardModel _boardModel
	{
		get { return BoardUtil.BoardModel; }
	}

	private InGameView _inGameView
	{
		get { return BoardUtil.InGameView; }
	}

	private BoardRivalAnimationEvents _rivalAnimationEvents;
	private RivalMeshMaterials _rivalMeshMaterials;
	/// <summary>
	/// Set by applyFreezeToRival and cleared by onMovesChanged when the frozen count reaches zero;
	/// it decides which branch onMovesChanged takes.
	/// </summary>
	private bool _isFrozen;
	/// <summary>
	/// Set when the "ExtraMovesSleepAnim" animation is requested. While set, it blocks pokes and
	/// the WakeUp in onStepAdded until onMovesLeft sees ExtraMoveCount == 1.
	/// </summary>
	private bool _isSleepingFromExtraMoves;

	void Awake()
	{
		if (_view != null)
		{
			_view.SpawnedEvent.Register(onSpawned);
			_view.DespawnedEvent.Register(onDespawned);
			_view.AnimationCompletedEvent.Register(onStepAnimationComplete);
			
			if (_boardModel != null)
				_view.Init("hare", _boardModel.GetRivalLocation().x, _boardModel.GetRivalTrophyLocation().x);
		}
	}
	
	void Update()
	{
		if (_view != null)
		{
			if (ModeInputUtils.IsTouchUp(transform) && !_isSleepingFromExtraMoves)
			{
				if (MyState == RivalState.SLEEPING)
				{
					_view.Poke("hare_sleeping");
				}
			}
		}
		if ((_boardModel != null) && (_view != null))
		{
			// Holds on every frame while the game is over and the companion goal is complete, so
			// DeclareDefeat is called each of those frames.
			if ((_boardModel.TopState == BoardModel.TopBoardState.GAMEOVER) && shouldDeclareDefeat())
			{
				_view.DeclareDefeat();
			}
		}
	}
	
	void OnDestroy()
	{
		onDespawned();
		StopAllCoroutines();
		LeanTween.cancel(gameObject);
	}

	private void onSpawned()
	{
		// Subscriptions happen only when both the board model and the in-game view exist, which
		// matches the guard in onDespawned.
		if ((_boardModel != null) && (_inGameView != null))
		{
			_boardModel.RegisterForAdvanceRivalEvent(onStep);
			_boardModel.RivalStepAddedEvent.Register(onStepAdded);
			_boardModel.RivalSwapsUntilMoveChangedEvent.Register(onMovesChanged);
			_boardModel.RivalAddExtraMovesEvent.Register(onExtraMovesAdded);
			_boardModel.RegisterForRivalPlayAnimation(onPlayRivalAnimation);
			_inGameView.MyInGameModel.MyMovesModel.MovesLeftChangedEvent.Register(onMovesLeft);
			WorldEventManager.RegisterForEvent(WorldEventType.MOVES_PURCHASED, onMovesPurchased);
		}
		_rivalAnimationEvents = GetComponentInChildren<BoardRivalAnimationEvents>();
		_rivalMeshMaterials = GetComponentInChildren<RivalMeshMaterials>();
		if (_boardModel != null)
			onMovesChanged(0, _boardModel.GetSwapsUntilRivalMove());
	}
	
	private void onDespawned()
	{		
		if ((_boardModel != null) && (_inGameView != null))
		{
			_boardModel.UnregisterForAdvanceRivalEvent(onStep);
			_boardModel.RivalStepAddedEvent.UnRegister(onStepAdded);
			_boardModel.RivalSwapsUntilMoveChangedEvent.UnRegister(onMovesChanged);
			_boardModel.RivalAddExtraMovesEvent.UnRegister(onExtraMovesAdded);
			_boardModel.UnregisterForRivalPlayAnimation(onPlayRivalAnimation);
			_inGameView.MyInGameModel.MyMovesModel.MovesLeftChangedEvent.UnRegister(onMovesLeft);
		}
		WorldEventManager.UnRegisterForEvent(WorldEventType.MOVES_PURCHASED, onMovesPurchased);
	}
	
	private void onStepAnimationComplete()
	{
		if ((_view != null) && (_boardModel != null))
		{
			// Snaps the view to the model's rival column once the step animation ends.
			_view.EndAnim(_boardModel.GetRivalLocation().x);
			
			if (shouldCelebrate())
			{
				_view.Celebrate();
			}
		}
	}
	
	private void onMovesPurchased(object param)
	{
		if (_view != null)
		{
			_view.PlayMovesPurchased();
		}
	}

	/// <summary>
	/// Animates one rival step between tiles (x1,y1) and (x2,y2). For example, if RivalMoveSeconds
	/// is 0.6 and TotalCompanionSteps is above 1, each step takes 0.6 / 1.5 = 0.4 s. Reaction is
	/// true on the last step (stepsLeft &lt;= 0). The facing is right when the rival's x is less
	/// than the trophy's x.
	/// </summary>
	private void onStep(List<Vector2Int> path, int x1, int y1, int x2, int y2, int stepsLeft, bool blocked)
	{
		if (!blocked)
		{
			float duration = GameConfig.instance.Board.RivalMoveSeconds;

			if (_view != null)
			{
				TileView startView = BoardCharacterUtils.GetTile(_inGameView, x1, y1);
				TileView endView = BoardCharacterUtils.GetTile(_inGameView, x2, y2);
				if (_boardModel.TotalCompanionSteps > 1)
				{
					duration = duration / 1.5f;
				}
				BoardCharacterUtils.MoveBlock(startView, endView, blocked, duration);
				bool reaction = (stepsLeft <= 0);
				bool goingRight = (_boardModel.GetRivalLocation().x < _boardModel.GetRivalTrophyLocation().x);
				_view.AnimateStep(startView.transform.position, endView.transform.position, stepsLeft, duration, blocked, reaction, goingRight);
			}

			MyState = RivalState.MOVING;
		
			if (!shouldCelebrate())
			{
				// After the final step, the rival returns to SLEEPING once the step duration has
				// passed, unless exactly one swap remains; in that case it stays MOVING until
				// onMovesChanged sets READY_TO_MOVE. This is skipped once the exit is reached.
				if ((stepsLeft == 0) && (BoardUtil.BoardModel.GetSwapsUntilRivalMove() != 1))
				{
					LeanTween.delayedCall(gameObject, duration, ()=>{
						MyState = RivalState.SLEEPING;
					});
				}
			}
		}
		else if (BoardUtil.BoardModel.GetSwapsUntilRivalMove() != 1)
		{
			// A blocked step goes straight to sleep, again unless exactly one swap remains.
			MyState = RivalState.SLEEPING;
		}

		// Played for blocked and unblocked steps alike.
		SoundManager.PlaySFX("hare_happy", 0.3f);
	}

	private bool shouldCelebrate()
	{
		return _boardModel.RivalExitReached;
	}	

	private bool shouldDeclareDefeat()
	{
		bool shouldDeclare = false;

		if (_inGameView != null)
		{
			shouldDeclare = _boardModel.CompanionGoalComplete;
		}

		return shouldDeclare;
	}
	
	private void onStepAdded()
	{
		if (_view != null)
		{
			_view.PositiveReact();
		}
		// WakeUp is held back while the rival is asleep from extra moves; PositiveReact still
		// plays.
		if (!_isSleepingFromExtraMoves)
		{
			_view.WakeUp();
		}
	}

	/// <summary>
	/// Picks the freeze timing. If freeze-jump is enabled and desperation is off, the controller
	/// launches at once and the freeze is applied 1.1 s later. If desperation is active, there is
	/// no jump and a 3.0 s wait. If freeze-jump is off, the wait is 1.1 s. The freeze is applied
	/// even when frozenMoves is 0.
	/// </summary>
	private void onExtraMovesAdded(int frozenMoves, int moves)
	{
		if (frozenMoves > 0)
		{
			MyState = RivalState.SLEEPING;
		}
		if ((_boardModel != null) && _boardModel.IsRivalFreezeJumpEnabled)
		{
			if (!DesperationManager.IsActive())
			{
				jumpToRival();
				LeanTween.delayedCall(gameObject, 1.1f, ()=>{
					applyFreezeToRival(frozenMoves, moves);
				});
			}
			else
			{
				LeanTween.delayedCall(gameObject, 3.0f, ()=>{
					applyFreezeToRival(frozenMoves, moves);
				});
			}
		}
		else
		{
			LeanTween.delayedCall(gameObject, 1.1f, ()=>{
				applyFreezeToRival(frozenMoves, moves);
			}); 
		}
	}

	private void applyFreezeToRival(int frozenMoves, int moves)
	{
		if (IceChamberPrefab != null)
		{
			// Each call replaces any earlier chamber with a new one, parented here and placed one
			// unit toward the camera.
			if (_iceChamber != null)
			{
				Destroy(_iceChamber.gameObject);
				_iceChamber = null;
			}
			GameObject iceChamberObj = GameObject.Instantiate(IceChamberPrefab);
			if (iceChamberObj != null)
			{
				_iceChamber = iceChamberObj.GetComponent<IceChamber>();
				if (_iceChamber != null)
				{
					_iceChamber.transform.SetParent(transform);
					_iceChamber.transform.localPosition = new Vector3(0, 0, -1);
				}
			}
		}
		// Marks the frozen state, so a later onMovesChanged call with zero frozen moves runs the
		// thaw branch.
		_isFrozen = true;

		if (_view != null)
		{
			_view.Freeze();
		}

		if (_rivalMeshMaterials != null)
		{
			_rivalMeshMaterials.AssignFrozenMaterial();
			_rivalMeshMaterials.BlendFrozenTintColor(0.0f, 1.0f, 0.3f);
		}

		// Pushes the new frozen and remaining counts to the Z effect, the view counter and the ice
		// chamber.
		onMovesChanged(frozenMoves, moves);	
	}

	private void jumpToRival()
	{
		if (_iceChamberController != null)
		{
			GameObject iceChamberControllerObj = UnityEngine.Object.Instantiate(_iceChamberController);

			if (iceChamberControllerObj != null)
			{
				IceChamberController iceChamberController = iceChamberControllerObj.GetComponent<IceChamberController>();

				if (iceChamberController != null)
				{
					// Keeps the rival's x and y and replaces only z.
					Vector3 targetPosition = new Vector3(transform.position.x, transform.position.y, ANIMAL_OFFSET);
					iceChamberController.Init(targetPosition);
				}
			}
		}
	}
	
	/// <summary>
	/// Combines frozen and normal moves. For example, 2 frozen + 3 left gives a total of 5 and a Z
	/// count of 4. A total of 1 gives a Z count of 0, which SetZCount stores without restarting the
	/// effect.
	/// </summary>
	private void onMovesChanged(int numFrozenMoves, int numMovesLeft)
	{		
		int totalMovesLeft = numFrozenMoves + numMovesLeft;
		if (_rivalAnimationEvents != null)
		{ 
			_rivalAnimationEvents.SetZCount(totalMovesLeft - 1);
		}

		if (_isFrozen)
		{
			// While any frozen moves remain, only the Z count and the ice chamber are updated; the
			// view's counter and state are left as they are.
			if (numFrozenMoves == 0)
			{
				_isFrozen = false;
				if (_rivalMeshMaterials != null)
				{
					_rivalMeshMaterials.BlendFrozenTintColor(_rivalMeshMaterials.GetCurrentFrozenTintValue(), 0.0f, 0.3f);
					// The default material is restored after a 0.3 s delay, which matches the 0.3
					// passed to the tint blend back toward 0.
					LeanTween.delayedCall(gameObject, 0.3f, ()=>{
						_rivalMeshMaterials.AssignDefaultMaterial();
					});
				}

				// After thawing, the rival sleeps if more than one move is left; otherwise it is
				// ready. For example, numMovesLeft 1 gives READY_TO_MOVE.
				if (numMovesLeft > 1)
				{
					MyState = RivalState.SLEEPING;
				}
				else
				{
					MyState = RivalState.READY_TO_MOVE;
				}

				if (_view != null)
				{
					_view.Unfreeze();
					_view.SetNumSwapsUntilRivalMove(totalMovesLeft);
				}
			}
		}
		else
		{
			// Outside the frozen state, only a total of exactly 1 changes the state; other totals
			// leave it as it is.
			if (totalMovesLeft == 1)
			{
				MyState = RivalState.READY_TO_MOVE;
			}
			if (_view != null)
			{
				_view.SetNumSwapsUntilRivalMove(totalMovesLeft);
			}
		}
		
		if (_iceChamber != null)
		{
			// The chamber shows only the frozen part of the count.
			_iceChamber.SetMovesLeft(numFrozenMoves);
		}
	}
	
	private void poke()
	{
		if (_view != null)
		{
			if (MyState == RivalState.SLEEPING)
			{
				_view.Poke("hare_sleeping");
			}
		}
	}
	
	private void onPlayRivalAnimation(string animName)
	{
		// Any other animation name is ignored.
		if ((animName == "ExtraMovesSleepAnim") && (_view != null))
		{
			_view.FallAsleep();
			_isSleepingFromExtraMoves = true;
		}
	}
	
	private void onMovesLeft(int oldMovesLeft, int newMovesLeft, float delay)
	{
		// Clears the flag before calling onStepAdded, so that call also runs WakeUp and
		// PositiveReact.
		if ((BoardUtil.BoardModel.ExtraMoveCount == 1) && _isSleepingFromExtraMoves)
		{
			_view.WakeUp();
			_isSleepingFromExtraMoves = false;
			onStepAdded();
		}
	}
}
