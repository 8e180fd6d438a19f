/*
 * Builds the on-screen board and in-game UI from an InGameModel. It places the board and four
 * camera masks for the device orientation and the current focal point, and turns model events into
 * menu animations and the end-of-round report to GameManager. InitFromInGameModel is the entry
 * point: it computes focal positions, creates the board view (which registers the event handlers),
 * spawns the UI and then places the board. GetBoardPosition writes the static BoardCenter,
 * BoardWidth and BoardHeight, and positionMasks reads them, so the masks follow the last computed
 * board. Losses go through onCloseOutOfMoves and wins through onGoalsCompleted; both reach
 * PreCompleteGame and then CompleteGame, while an infinite-path trophy instead swaps in the next
 * board through InitInfinitePathBoard.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Xml.Linq;

public class InGameView : MonoBehaviour
{
	/// <summary>
	/// Tutorial sequence that OnForceCoaching plays when the model raises its force-coaching event.
	/// </summary>
	public const string FORCE_COACHING_MENU_NAME = "ForceTutSeq";

	/// <summary>
	/// Score reported by CompleteGame in place of the real one whenever GameManager.TrueSoakActive
	/// is set.
	/// </summary>
	private const int REALLY_HIGH_SCORE = 1000000;

	public GameObject InGameUIPrefab;

	/// <summary>
	/// Created by createBoardView or OnCreateBoard and parented under "BoardRoot" when that object
	/// exists; destroyed when an infinite-path board is replaced.
	/// </summary>
	private GameObject _boardObj; // The object (container for physical game board in scene
	private BoardView _boardView; // The view for the physical board.

	public GameObject InGameUI;
	public GameObject MovesText;

	public InGameModel MyInGameModel;

	public InGameMenuController InGameMenu;

	public InGameSceneChooser SceneChooser;

	/// <summary>
	/// One board position per focal point, stored in reverse order of the level's FocalPoints list,
	/// so index 0 holds the last focal point. It stays null when the level has one or no focal
	/// points, and entries stay zero vectors if DeviceManager.instance was missing when they were
	/// computed.
	/// </summary>
	private Vector3[] _focalPos;

	/// <summary>
	/// Set to false by onCloseOutOfMoves and to true by onGoalsCompleted, then read by
	/// PreCompleteGame and FanfareComplete, which may run only after a delayed call.
	/// </summary>
	bool _gameWon;

	public bool IsForceShowingAllTiles;

	#region Board Masking Info

	private GameObject coverObjTop;
	private GameObject coverObjBot;
	private GameObject coverObjLeft;
	private GameObject coverObjRight;

	/// <summary>
	/// Written by GetBoardPosition as the offset of an empty board at the origin; positionMasks
	/// treats it as the board's centre.
	/// </summary>
	public static Vector2 BoardCenter;
	public static int BoardWidth;
	public static int BoardHeight;
	#endregion

	#region Infinity
	private InfinityBackground infinityBg;
	#endregion


	#region Lifecycle

	public void Awake()
	{
		CommonStartup.DeviceSetup();
	}

	private void Start()
	{
		if (DeviceManager.instance != null)
		{
			// Orientation changes move the board but never the masks, because OnChangeOrientation
			// passes doMasks = false. OnDestroy unregisters this handler.
			DeviceManager.instance.DeviceOrientationChangedEvent.Register(OnChangeOrientation);
		}
	}

	private void OnForceCoaching()
	{
		TutorialManager.instance.PlayTutorial(FORCE_COACHING_MENU_NAME, false, true);
	}

	#endregion

	#region Board Creation / Destruction

	/// <summary>
	/// Each call builds a new board object from MyInGameModel.MyBoardModel, lets SceneChooser
	/// attach a level scene, and registers every model handler once more. Because of that, a caller
	/// that rebuilds the board must unregister the old handlers first.
	/// </summary>
	private void createBoardView()
	{
		_boardObj = new GameObject();
		GameObject boardRoot = GameObject.Find("BoardRoot");
		if (boardRoot != null)
		{
			_boardObj.transform.SetParent(boardRoot.transform);
		}
		_boardView = _boardObj.AddComponent<BoardView>();
		_boardView.InitFromBoardModel(MyInGameModel.MyBoardModel);
		_boardView.SetupTiles();
		if (SceneChooser != null)
		{
			LevelDefinition myLevelDefinition = this.MyInGameModel.MyLevelDefinition;
			GameObject sceneGameObject = this.SceneChooser.InitScene(myLevelDefinition);
			if (sceneGameObject != null)
			{
				if (boardRoot != null)
				{
					sceneGameObject.transform.SetParent(boardRoot.transform);
				}
				if (_boardView != null)
				{
					Vector3 position = _boardView.transform.position;
					_boardView.transform.position = new Vector3(position.x, position.y, position.z);
				}
			}
		}
		// RegisterForEvents reads MyInGameModel, so the model has to be assigned before this runs.
		RegisterForEvents();
	}

	#endregion

	#region Board/mask positioning
	public void OnChangeOrientation(bool portrait)
	{
		PositionBoard(portrait, false, false);
	}


	/// <summary>
	/// Also writes the three static board fields as a side effect. For example, with active X and Y
	/// both spanning 0..8 in portrait outside companion mode, width = height = 8, and
	/// CalculatePosition returns (-(7/2), -(8/2) - 0.5) = (-3.5, -4.5), while BoardCenter becomes
	/// (0.5, -0.5).
	/// </summary>
	public Vector3 GetBoardPosition(bool portrait)
	{
		// Setup global parameters
		BoardWidth = MyInGameModel.MyBoardModel.ActiveMaxX - MyInGameModel.MyBoardModel.ActiveMinX;
		BoardHeight = MyInGameModel.MyBoardModel.ActiveMaxY - MyInGameModel.MyBoardModel.ActiveMinY;
		float minX = MyInGameModel.MyBoardModel.ActiveMinX;
		float minY = MyInGameModel.MyBoardModel.ActiveMinY;

		// Re-center the center of the board to (0,0) if it's not
		BoardCenter = CalculatePosition(portrait, 0, 0, 0, 0);

		// Calculate the Board position
		return CalculatePosition(portrait, BoardWidth, BoardHeight, minX, minY);
	}

	/// <summary>
	/// In portrait the board is centred on (w-1)/2 and h/2, with an extra -0.5 in y when a board
	/// model exists and companion mode is off. In landscape it uses (w-4)/2 and (h-1)/2 with no
	/// shift. For example, landscape w = h = 8 at (0,0) gives (-2, -3.5). The z component is always
	/// 0.
	/// </summary>
	private Vector3 CalculatePosition(bool portrait, float w, float h, float x, float y)
	{
		Vector3 v = new Vector3();

		float add = 0;
		if (BoardUtil.BoardModel != null && !BoardUtil.BoardModel.CompanionModeActive)
		{
			add = -0.5f;
		}

		if (portrait)
		{
			v = new Vector3(-( ((w - 1) / 2) ) - x, -(h / 2) - y + add);
		}
		else
		{
			v = new Vector3(-( ((w - 4 ) / 2) ) - x, -( (h - 1)) / 2 - y);
		}
		v = new Vector3(v.x, v.y, v.z);
		return v;
	}

	/** Between 0f and 1.0 for each cameraFacingSide. Says how much of the focus point
	 * 	should be uncovered on that side. For example, currently 0.2f unmasked on each side. */
	private Vector4 getFocalPointMargins ()
	{
		float leftMargin = 0.2f;
		float upMargin = 0.2f;
		float rightMargin = 0.2f;
		float downMargin = 0.2f;

		if (MyInGameModel != null)
		{
			BoardModel boardModel = MyInGameModel.MyBoardModel;
			BoardFocalPointModel focalPointModel = MyInGameModel.MyFocalPoint;

			if ( boardModel != null
					&& focalPointModel != null )
			{
				// Each check scans the single row or column just outside the focal rectangle, and
				// any active tile there sets that side's margin to 0 so the mask sits flush
				// against playable tiles. For example, with Point (2,3), Width 4 and Height 5, the
				// code checks column x=1 and column x=6 for y from 3 to 7, row y=8 and row y=2 for
				// x from 2 to 5. The result is ordered (left, up, right, down) as (x, y, z, w).
				int tid = 0;

				// checking left side of focal point
				tid = focalPointModel.Point.x - 1; // X coordinate of left of board
				for (int y = focalPointModel.Point.y; y < (focalPointModel.Point.y + focalPointModel.Height); y++)
				{
					TileModel edgeTile = boardModel.GetTile(tid, y);
					if (edgeTile != null && edgeTile.Active)
					{
						leftMargin = 0f;
						break;
					}
				}

				// checking above focal point
				tid = focalPointModel.Point.y + focalPointModel.Height; // Y coordinate of above board
				for (int x = focalPointModel.Point.x; x < (focalPointModel.Point.x + focalPointModel.Width); x++)
				{
					TileModel edgeTile = boardModel.GetTile(x, tid);
					if (edgeTile != null && edgeTile.Active)
					{
						upMargin = 0f;
						break;
					}
				}

				// checking right side of focal point
				tid = focalPointModel.Point.x + focalPointModel.Width; // X coordinate of right of board
				for (int y = focalPointModel.Point.y; y < (focalPointModel.Point.y + focalPointModel.Height); y++)
				{
					TileModel edgeTile = boardModel.GetTile(tid, y);
					if (edgeTile != null && edgeTile.Active)
					{
						rightMargin = 0f;
						break;
					}
				}

				// checking below focal point
				tid = focalPointModel.Point.y - 1; // Y coordinate of below board
				for (int x = focalPointModel.Point.x; x < (focalPointModel.Point.x + focalPointModel.Width); x++)
				{
					TileModel edgeTile = boardModel.GetTile(x, tid);
					if (edgeTile != null && edgeTile.Active)
					{
						downMargin = 0f;
						break;
					}
				}
			}
		}

		return new Vector4(leftMargin, upMargin, rightMargin, downMargin);
	}

	/**
	 * Position four obscuring masks around the board to shield all
	 * sides of the game, except for the 'focal' part.
	 *
	 * Sides: LEFT, UP, RIGHT, DOWN
	 * Dimensions: X, Y
	 */
	private void positionMasks (Vector2 center, int width, int height, bool tweened)
	{
		bool clearAllFocus = false;
		Camera boardCam = BoardUtil.BoardCamera;

		if (boardCam != null && !clearAllFocus)
		{
			// Board camera should always have a controller
			BoardCameraController boardCamCtrl = boardCam.GetComponent<BoardCameraController>();

			if (boardCamCtrl != null)
			{
				GameObject leftMask  = boardCamCtrl.LeftMask;
				GameObject rightMask = boardCamCtrl.RightMask;
				GameObject upMask 	 = boardCamCtrl.UpMask;
				GameObject downMask  = boardCamCtrl.DownMask;

				Vector4 focusMargins = getFocalPointMargins ();

				// Integer division on width, and 0.5 is subtracted only when width is even. For
				// example, center.x 0.5 with width 8 gives 5 + 0.5 + 4 - 0.5 = 9, and width 7
				// gives 5 + 0.5 + 3 = 8.5. The left mask then goes to -9 minus its margin and the
				// right mask to 9 plus its margin.
				float tileZero = 5 + center.x + (width/2) - 0.5f * (1 - (width & 1));
				float tileFive = 5 + center.y + (height/2) - 0.5f * (1 - (height & 1));
				// The z used while a mask tweens and the z it keeps afterwards. Companion mode
				// uses 70 for both; otherwise the mask moves at 130 and settles at 141.
				float zDepthDuring = 130;
				float zDepthAfter = 141f;
				float downMaskAdjust = 0;

				if(BoardUtil.BoardModel.CompanionModeActive)
				{
					zDepthDuring = 70f;
					zDepthAfter = 70f;
				}
				else
				{
					// Outside companion mode the down mask drops one further unit on top of the
					// fixed -1 already in its y.
					downMaskAdjust = -1f;
				}

				positionMask(leftMask,  tweened, -(tileZero) - focusMargins.x, 0f, zDepthDuring, zDepthAfter);
				positionMask(rightMask, tweened,   tileZero  + focusMargins.z, 0f, zDepthDuring, zDepthAfter);
				positionMask(upMask,    tweened, 0f,   tileFive + focusMargins.y, zDepthDuring, zDepthAfter);
				positionMask(downMask,   tweened, 0f, -(tileFive) + (-1f) - focusMargins.w + downMaskAdjust, zDepthDuring, zDepthAfter);
			}
		}
	}

	/// <summary>
	/// The mask is activated and its z is set to the during-value before it moves. When tweened, x
	/// and y ease over 2 seconds and the after-value z is applied on completion; otherwise the
	/// final position is set at once.
	/// </summary>
	private void positionMask(GameObject mask, bool tweened, float x, float y, float zDepthDuringShift, float zDepthAfterShift)
	{
		if (mask != null)
		{
			mask.SetActive(true);
			Vector3 localPos = mask.transform.localPosition;
			localPos.z = zDepthDuringShift;
			mask.transform.localPosition = localPos;

			if (tweened)
			{
				LeanTween.moveLocal(mask, new Vector3(x, y, zDepthDuringShift), 2f)
						 .setOnComplete(() =>
						 {
							 mask.transform.localPosition = new Vector3(x, y, zDepthAfterShift);
						 });
			}
			else
			{
				mask.transform.localPosition = new Vector3(x, y, zDepthAfterShift);
			}
		}
	}

	/// <summary>
	/// Only for large boards: pushes each active mask to local z 80 and keeps its x and y. Inactive
	/// or missing masks are left untouched.
	/// </summary>
	public void SetMaskBehindTrophy()
	{
		if (MyInGameModel != null && MyInGameModel.IsLargeBoard())
		{
			Camera boardCam = BoardUtil.BoardCamera;
			if (boardCam != null)
			{
				BoardCameraController boardCamCtrl = boardCam.GetComponent<BoardCameraController>();
				if (boardCamCtrl != null)
				{
					GameObject leftMask = boardCamCtrl.LeftMask;
					GameObject rightMask = boardCamCtrl.RightMask;
					GameObject upMask = boardCamCtrl.UpMask;
					GameObject downMask = boardCamCtrl.DownMask;

					if (leftMask != null && leftMask.activeSelf)
					{
						leftMask.transform.localPosition = new Vector3(leftMask.transform.localPosition.x, leftMask.transform.localPosition.y, 80);
					}
					if (rightMask != null && rightMask.activeSelf)
					{
						rightMask.transform.localPosition = new Vector3(rightMask.transform.localPosition.x, rightMask.transform.localPosition.y, 80);
					}
					if (upMask != null && upMask.activeSelf)
					{
						upMask.transform.localPosition = new Vector3(upMask.transform.localPosition.x, upMask.transform.localPosition.y, 80);
					}
					if (downMask != null && downMask.activeSelf)
					{
						downMask.transform.localPosition = new Vector3(downMask.transform.localPosition.x, downMask.transform.localPosition.y, 80);
					}
				}
			}
		}

	}

	/**
	 * Positions the board and retrieves its width and height.
	 * If requests to re-position masks and the board MyInGameModel has not been initialized,
	 * then the masks will not be positioned at the time of calling this method.
	 *
	 * @param portrait - True if the device is oriented in a portrait manner
	 * @param tweened - True if there will be an animation to the moving the board
	 * @parma doMasks - True if this method should move the masks to a position, given the new board position
	 */
	public void PositionBoard(bool portrait, bool tweened = false, bool doMasks = true)
	{
		// Does nothing until both the board object and the model exist, which is why masks may not
		// be placed during early setup.
		if (_boardObj != null && MyInGameModel != null)
		{
			Vector3 boardPos = GetBoardPosition(portrait);

			if (tweened)
			{
				// boardPos is captured now, but the board jumps there only after 2 seconds, the
				// same length as the mask tweens started below.
				LeanTween.delayedCall(gameObject, 2.0f,
					()=>
					{
						_boardObj.transform.position = boardPos;
					});
			}
			else
			{
				_boardObj.transform.position = boardPos;
			}

			// Masks are placed only on large boards, once GameManager is initialized, and only
			// when doMasks is set; they use the static fields GetBoardPosition just wrote.
			if (MyInGameModel.IsLargeBoard() && GameManager.Initialized)
			{
				if (doMasks)
				{
					positionMasks(BoardCenter, BoardWidth, BoardHeight, tweened);
				}
			}
		}
	}

	#endregion

	#region Event/delegate handling
	/// <summary>
	/// Skipped entirely when the model or its board model is missing, and it assumes MyMovesModel
	/// is set. UnregisterForEvents removes exactly the same set and is called by OnDestroy and
	/// InitInfinitePathBoard.
	/// </summary>
	private void RegisterForEvents()
	{
		if (MyInGameModel != null && MyInGameModel.MyBoardModel != null)
		{
			MyInGameModel.MyBoardModel.RegisterForShuffleBoardEventEvent(OnShuffleBoard);
			MyInGameModel.MyBoardModel.RegisterForCascadeFinished(OnCascadeFinished);
			MyInGameModel.RegisterForGoalsChangedEvent(OnGoalsChanged);
			MyInGameModel.RegisterForGoToFocalPointEvent(OnShiftToFocalPoint);
			MyInGameModel.MyMovesModel.OutOfMovesEvent.Register(onOutOfMoves);
			MyInGameModel.RegisterForRivalFinishedEvent(onCloseOutOfMoves);
			MyInGameModel.RegisterForForceCoachingEvent(OnForceCoaching);
			MyInGameModel.GoalCompletedEvent.Register(onGoalsCompleted);
			MyInGameModel.InfinitePathGoalCompletedEvent.Register(onInfinitePathTrophyReached);

			// The TICK event drives onTick's end-of-content time check.
			WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
		}
	}

	private void UnregisterForEvents()
	{
		if (MyInGameModel != null && MyInGameModel.MyBoardModel != null)
		{
			MyInGameModel.MyBoardModel.UnregisterForShuffleBoardEventEvent(OnShuffleBoard);
			MyInGameModel.MyBoardModel.UnregisterForCascadeFinished(OnCascadeFinished);
			MyInGameModel.UnregisterForGoalsChangedEvent(OnGoalsChanged);
			MyInGameModel.UnregisterForGoToFocalPointEvent(OnShiftToFocalPoint);
			MyInGameModel.MyMovesModel.OutOfMovesEvent.UnRegister(onOutOfMoves);
			MyInGameModel.UnregisterForRivalFinishedEvent(onCloseOutOfMoves);
			MyInGameModel.UnregisterForForceCoachingEvent(OnForceCoaching);
			MyInGameModel.GoalCompletedEvent.UnRegister(onGoalsCompleted);
			MyInGameModel.InfinitePathGoalCompletedEvent.UnRegister(onInfinitePathTrophyReached);

			WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
		}
	}

	#endregion

	#region Infinity path support

	// infinity path
	public void InitInfinitePathBoard(BoardModel bm, LevelDefinition levelDef)
	{
		// Move camera off screen
		var camPos = BoardUtil.BoardCamera.transform.localPosition;
		camPos.x = -10;
		BoardUtil.BoardCamera.transform.localPosition = camPos;

		// Move it back to the desired position
		LeanTween.moveLocalX(BoardUtil.BoardCamera.gameObject, 0, 1.0f)
			.setEase(LeanTweenType.easeOutCubic);

		if (MyInGameModel != null && MyInGameModel.MyInfinitePathTracker != null)
		{
			MyInGameModel.MyInfinitePathTracker.BoardsCleared++;

			// createBoardView registers the view's handlers again, so the old board's go first.
			UnregisterForEvents();

			// Order matters. The global board model is set first so BoardUtil-based code, such as
			// CalculatePosition's companion check, sees the new board. The model is reinitialised
			// next, and only then is the view built, which registers handlers on the new board
			// model. The board is placed for portrait without masks.
			BoardUtil.SetBoardModel(bm);
			MyInGameModel.InitFromNewBoard(bm, levelDef);

			createBoardView();
			PositionBoard(true, false, false);

			if (_boardView != null)
			{
				_boardView.PopulateBoard();
			}

			// OnShiftToFocalPoint moves BoardUtil.GameBoard, so it has to point at the new board
			// object.
			BoardUtil.GameBoard = _boardObj;

			bm.StartNewInfinitePathBoard();

			if (InGameMenu != null && InGameMenu.TurtleTracksUI != null)
			{
				TurtleTracksUI turtleTracks = InGameMenu.TurtleTracksUI.GetComponent<TurtleTracksUI>();
				if (turtleTracks != null)
				{
					turtleTracks.AddRivalFriendsMarkersOnBoard();
				}
			}
		}
	}

	#endregion

	/// <summary>
	/// Unregisters before CompleteGame so the time-over check ends the round only once. The round
	/// is reported as a loss with no post-game menu.
	/// </summary>
	private void onTick(object param = null)
	{
		EndOfContentEvent eventModel = ServiceManager.SocialEventsManager.GetActiveEvent<EndOfContentEvent>();

		// If the end time of the soft-created event is over in the endless play... then we wind down the end-of-content event and the board.
		if(eventModel != null && eventModel.IsPlayTimeOver() )
		{
			WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
			CompleteGame( false, false);
		}
	}

	#region Game View Setup
	/** Here is where the board and UI of course make themselves known in the scene. */
	public void InitFromInGameModel(InGameModel igm)
	{
		// Assigned first, because calculateFocalPosition and createBoardView both read
		// MyInGameModel.
		MyInGameModel = igm;
		calculateFocalPosition();
		createBoardView();
		InGameUI = (GameObject)GameObject.Instantiate(InGameUIPrefab, this.transform.position, this.transform.rotation);
		Assert.That(InGameUI != null, "could not create ui");

		#region MovesText

		if (InGameUI != null)
		{
			// The moves label is found at MovesPanel/MainPanel/Text; if any step is missing,
			// MovesText keeps its previous value.
			GameObject movesPanel = Util.FindChildRecursive(InGameUI, "MovesPanel");
			if (movesPanel != null)
			{
				Transform mainPanel = movesPanel.transform.Find("MainPanel");
				if (mainPanel != null)
				{
					Transform mainPanelText = mainPanel.transform.Find("Text");
					if (mainPanelText != null)
					{
						MovesText = mainPanelText.gameObject;
					}
				}
			}
		}
		#endregion
		GameObject boardRoot = GameObject.Find("BoardRoot");
		if (boardRoot != null && InGameUI != null)
		{
			InGameUI.transform.SetParent(boardRoot.transform);
			// InGameMenu is taken from the new UI only when BoardRoot exists; otherwise it keeps
			// whatever was assigned before, which may be null.
			InGameMenu = InGameUI.GetComponent<InGameMenuController>();
		}

		if (InGameMenu != null)
		{
			InGameMenu.InitScore(igm.MyScoreModel);
			InGameMenu.InitMoves(igm.MyMovesModel);
			InGameMenu.InitPhases(igm.TotalFocalPoints);
			InGameMenu.InitResources(igm.ResourceTrackers);
			InGameMenu.InitGoals(igm.GoalTrackers);
			InGameMenu.InitPanel();
		}

		if (DeviceManager.instance != null)
		{
			// Initial placement goes through the orientation handler, so no masks are positioned
			// here.
			OnChangeOrientation(DeviceManager.instance.IsOnPortrait()); // init board position
		}

		if (_boardView != null)
		{
			_boardView.OnCleanUpBoard();
			_boardView.PopulateBoard();

			if (_focalPos != null)
			{
				// With several focal points, the board starts at the last focal point's position,
				// which is where BoardPreview begins its walk.
				_boardView.transform.position = _focalPos[0];
			}
		}

		// The background is spawned once per infinite-path session; when it already exists, only
		// its camera is reset.
		if (BoardUtil.IsInfinitePath() && infinityBg == null)
		{
			GameObject infBg = Util.SpawnFromPrefab("Prefabs/InfinityBackground", new Vector3(), new Quaternion());

			if (infBg != null)
			{
				infBg.name = "InfinityBackground";
				infinityBg = infBg.GetComponent<InfinityBackground>();
			}
		}
		else if (infinityBg != null)
		{
			infinityBg.SetCamera();
		}

		SoundManager.PlayBoardMusic();
	}

	void calculateFocalPosition()
	{
		if (MyInGameModel != null && MyInGameModel.MyLevelDefinition != null)
		{
			if (MyInGameModel.MyBoardModel != null)
			{
				// The board enters SHIFTING whenever a level definition exists, even when there is
				// a single focal point and no positions are computed.
				MyInGameModel.MyBoardModel.MyState = BoardModel.BoardState.SHIFTING;
			}

			//  Initialize all focal point locations for animation
			if (MyInGameModel.MyLevelDefinition.FocalPoints != null &&
			    MyInGameModel.MyLevelDefinition.FocalPoints.Count > 1)
			{
				List<BoardFocalPointModel> focalPoints = MyInGameModel.MyLevelDefinition.FocalPoints;
				_focalPos = new Vector3[focalPoints.Count];

				if (DeviceManager.instance != null)
				{
					for (int index = (focalPoints.Count - 1); index >= 0; index--)
					{
						BoardFocalPointModel fp = focalPoints[index];
						// Fills the array in reverse. For example, focal points A, B and C give
						// _focalPos = [C, B, A].
						ref Vector3 pos = ref _focalPos[(focalPoints.Count - 1) - index];
						pos = CalculatePosition(DeviceManager.instance.IsOnPortrait(), fp.Width, fp.Height, fp.Point.x, fp.Point.y);
					}
				}
			}
		}
	}

	public void SetPauseButtonInteractable(bool interactable)
	{
		if (InGameMenu != null && InGameMenu.PauseButton != null)
		{
			InGameMenu.PauseButton.interactable = interactable;
		}
	}
	#endregion

	/// <summary>
	/// In rival mode the extra moves are also recorded on the board model. The UI is reactivated
	/// afterwards, and both MyInGameModel and InGameUI are expected to be set.
	/// </summary>
	public void AddMoreMoves(int amount)
	{
		if (MyInGameModel.MyBoardModel.RivalModeActive)
		{
			MyInGameModel.MyBoardModel.SetRivalExtraMoves(amount);
		}

		MyInGameModel.MyMovesModel.AddBonusMoves(amount);
		InGameUI.SetActive(true);
	}

	public void onOutOfMoves()
	{
		// Soak runs skip the out-of-moves menu and close the round straight away.
		if (GameManager.AnySoakActive)
		{
			onCloseOutOfMoves();
		}
		else
		{
			SoundManager.PlaySFX("level_loss");
			MenuManager.PushMenuState(new ActionOutOfMovesMenu(this), false);
		}
	}

	/// <summary>
	/// Marks the round as lost and logs moves left. If the rival reached the exit, the rival is
	/// finished first and completion waits HARE_CELEB_TIME_SECONDS. Nothing further happens when
	/// BoardUtil has no board model.
	/// </summary>
	public void onCloseOutOfMoves()
	{
		_gameWon = false;
		logGameOverBeforeFanfare();
		if(BoardUtil.BoardModel != null)
		{
			if(BoardUtil.BoardModel.RivalExitReached)
			{
				BoardUtil.BoardModel.FinishRival();
				LeanTween.delayedCall(gameObject, GameConst.HARE_CELEB_TIME_SECONDS, PreCompleteGame);
			}
			else
			{
				PreCompleteGame();
			}
		}
	}

	/// <summary>
	/// In companion mode the trophy celebration plays first, and completion waits for the sum of
	/// the three configured durations; for example, 1 + 0.5 + 2 gives 3.5 seconds. Otherwise
	/// completion runs immediately.
	/// </summary>
	public void onGoalsCompleted()
	{
		_gameWon = true;
		BoardUtil.BoardModel.TopState = BoardModel.TopBoardState.GAMEOVER;
		logGameOverBeforeFanfare();
		SoundManager.PlaySting("sting_level_complete");

		if (MyInGameModel.MyBoardModel != null &&
			MyInGameModel.MyBoardModel.MyCompanionMode != BoardModel.CompanionMode.NONE )
		{
			_boardView.TrophyCelebration();

			float celebrationTime = GameConfig.instance.Board.TrophyCelbrationCenterMoveDuration;
			celebrationTime += GameConfig.instance.Board.TrophyCelebrationGoalMoveDuration;
			celebrationTime += GameConfig.instance.Board.TrophyCelbrationIdleDuration;
			LeanTween.delayedCall(gameObject, celebrationTime, PreCompleteGame);
		}
		else
		{
			PreCompleteGame();
		}
	}

	/// <summary>
	/// An infinite-path trophy never reaches CompleteGame: the background shifts, the board is
	/// marked GAMEOVER, and the next board is loaded.
	/// </summary>
	private void onInfinitePathTrophyReached()
	{
		if (infinityBg != null)
		{
			infinityBg.Shift();
		}

		BoardUtil.BoardModel.TopState = BoardModel.TopBoardState.GAMEOVER;
		loadNewInifinitePathBoard();
	}

	/// <summary>
	/// Requires InGameMenu. A win waits for the win popup's callback before reporting, while a loss
	/// reports at once. The post-game screen is suppressed while soak is active.
	/// </summary>
	private void PreCompleteGame()
	{
		if (InGameMenu != null)
		{
			BoardUtil.BoardModel.TopState = BoardModel.TopBoardState.GAMEOVER;
			if (_gameWon)
			{
				InGameMenu.AnimateWinPopup(FanfareComplete);
			}
			else
			{
				CompleteGame(_gameWon, !GameManager.SoakActive);
			}
		}
	}

	/// <summary>
	/// Both end paths call this before any celebration delay, so analytics and the saved snapshot
	/// see the moves left at the moment the round ended.
	/// </summary>
	private void logGameOverBeforeFanfare()
	{
		if (MyInGameModel != null && MyInGameModel.MyMovesModel != null)
		{
			ServiceManager.Analytics.BonusTime(MyInGameModel.MyMovesModel.MovesLeft);
			MyInGameModel.MyMovesModel.SaveMovesLeftBeforeFanfare();
		}
	}

	private void FanfareComplete() {
		CompleteGame(_gameWon, !GameManager.SoakActive);
	}

	/// <summary>
	/// The round is reported only when GameManager is initialized; swapping is disabled first.
	/// Moves and path steps are sent as -1 when their models are missing.
	/// </summary>
	public void CompleteGame(bool gameWon, bool showPost = true)
	{
		if(GameManager.Initialized)
		{
			SwapController.CanSwap = false;

			RoundResultType result;
			if (gameWon)
			{
				result = RoundResultType.win;
			}
			else
			{
				result = RoundResultType.lose;
			}

			int moves = -1;
			if (MyInGameModel.MyMovesModel != null)
			{
				moves = MyInGameModel.MyMovesModel.MovesLeft;
			}

			int score = MyInGameModel.MyScoreModel.Score;

			if (GameManager.TrueSoakActive)
			{
				score = REALLY_HIGH_SCORE;
			}

			int pathStepsRemaining = -1;
			BoardModel board = BoardUtil.BoardModel;
			if (board != null)
			{
				pathStepsRemaining = board.PathStepsRemaining;
			}
			if (MyInGameModel.ResourceTrackers != null) {
				GameManager.OnGameFinished(result, score, moves, pathStepsRemaining, showPost, MyInGameModel.ResourceTrackers);
			} else {
				GameManager.OnGameFinished(result, score, moves, pathStepsRemaining, showPost, null);
			}
		}

		if(InGameMenu != null)
		{
			// The map animal is set idle even when GameManager is not initialized.
			InGameMenu.IdleMapAnimal();
		}
	}

	public void RemoveInfinityBg()
	{
		if (infinityBg != null)
		{
			infinityBg.Remove();
		}
	}

	#region Debug
	/// <summary>
	/// Debug helpers that tween the board object one world unit over one second.
	/// </summary>
	public void MoveBoardUp()
	{
		LeanTween.moveY(_boardObj, _boardObj.transform.position.y + 1, 1f);
	}

	public void MoveBoardDown()
	{
		LeanTween.moveY(_boardObj, _boardObj.transform.position.y - 1, 1f);
	}

	public void MoveBoardLeft()
	{
		LeanTween.moveX(_boardObj, _boardObj.transform.position.x - 1, 1f);
	}

	public void MoveBoardRight()
	{
		LeanTween.moveX(_boardObj, _boardObj.transform.position.x + 1, 1f);
	}
	/// <summary>
	/// Unlike createBoardView, OnCreateBoard registers no handlers and skips the scene chooser, so
	/// it is used only to rebuild the visuals of the same model.
	/// </summary>
	public void OnDestroyBoard()
	{
		_boardView.OnCleanUpBoard();
		Destroy(_boardObj);
	}

	public void OnCreateBoard()
	{
		_boardObj = new GameObject();
		GameObject boardRoot = GameObject.Find("BoardRoot");
		if (boardRoot != null)
		{
			_boardObj.transform.SetParent(boardRoot.transform);
		}
		_boardView = _boardObj.AddComponent<BoardView>();
		_boardView.InitFromBoardModel(MyInGameModel.MyBoardModel);
		_boardView.SetupTiles();
		_boardView.PopulateBoard();
	}
	#endregion

	public BoardView GetBoardView()
	{
		return _boardView;
	}

	/// <summary>
	/// Slides the board 10 units left over 0.8 seconds, then destroys it and builds the next level
	/// named by the active end-of-content event. If no event is active, no new board is created.
	/// </summary>
	private void loadNewInifinitePathBoard()
	{
		LeanTween.moveLocalX(_boardObj, _boardObj.transform.localPosition.x - 10.0f, 0.8f)
			.setOnComplete(() =>
			{
				_boardView.OnCleanUpBoard();
				Destroy(_boardObj);

				// Get the next board to load, and init
				EndOfContentEvent eventModel = ServiceManager.SocialEventsManager.GetActiveEvent<EndOfContentEvent>();
				if (eventModel != null)
				{
					ResourceLevel newLevel = new ResourceLevel(eventModel.GetLevelName(), false);
					LevelDefinition nextLevelDef = JsonLoadingUtil.LoadLevelFromJson(newLevel.GetJson());
					InitInfinitePathBoard(nextLevelDef.BoardModel, nextLevelDef);
				}
			}).setEase(LeanTweenType.easeInBack);
	}
	
	void OnShuffleBoard(List<TileModel> tiles)
	{
		Log.Debug(this, "InGameView - OnShuffleBoard");
		if (InGameMenu != null)
		{
			InGameMenu.AnimateShufflePopup();
		}
	}

	/**
	 * Previews the focal points of the board before play starts.
	 * It animates the board from a position through a series of
	 * positions, then stops at the focus.
	 */
	public void BoardPreview()
	{
		if(_focalPos != null)
		{
			GameObject boardObj = GameObject.Find("Board");
			if(boardObj != null)
			{
				LeanTweenType lastease = LeanTweenType.easeInSine;
				// With exactly two positions there is only one leg, so it eases both in and out;
				// otherwise the first leg only eases in.
				if(_focalPos.Length == 2)
				{
					lastease = LeanTweenType.easeInOutSine;
				}
				int nID = this.MyInGameModel.MyLevelDefinition.FocalPoints.Count - 1;
				BoardFocalPointModel focalPoint = this.MyInGameModel.MyLevelDefinition.FocalPoints[nID];
				// The masks first fit the last focal point, the same one the board already sits on
				// at _focalPos[0], so the walk starts at index 1.
				positionMasks(BoardCenter, focalPoint.Width, focalPoint.Height, false);
				moveCameraTo(_focalPos, 1, boardObj, lastease);
			}
		}
		else
		{
			// Levels with one or no focal points skip the preview and shift directly.
			OnShiftToFocalPoint();
		}
	}

	/**
	 * Shifts the board to the <X,Y> positions of the stored focal positions.
	 * @param focals - An array of coordinate positions for the shift
	 * @param cur - The current index of the focus pulling to the next index
	 * @param board - The board object to move
	 * @param ease - The easing used for this step
	 */
	private void moveCameraTo(Vector3[] focals, int cur, GameObject board, LeanTweenType ease)
	{
		if(cur < focals.Length)
		{
			// Because _focalPos is reversed, index cur maps to FocalPoints[Count-1-cur]; for
			// example, with three focal points, cur 1 maps to FocalPoints[1]. The masks tween over
			// the same 2 seconds as the board.
			int nID = this.MyInGameModel.MyLevelDefinition.FocalPoints.Count - 1 - cur;
			BoardFocalPointModel focalPoint = this.MyInGameModel.MyLevelDefinition.FocalPoints[nID];
			positionMasks(BoardCenter, focalPoint.Width, focalPoint.Height, true);

			LeanTween.move(board, focals[cur],2.0f)
				.setOnComplete(() =>
					{
						LeanTweenType newease = LeanTweenType.linear;
						// Middle legs are linear, and the leg into the final position eases out.
						// For example, with four positions, the leg to index 1 uses the caller's
						// ease, the leg to 2 is linear, and the leg to 3 uses easeOutSine.
						if(cur == focals.Length - 2)
						{
							newease = LeanTweenType.easeOutSine;
						}
						moveCameraTo(focals, cur+1, board, newease);
					}
				).setEase(ease);
		}
		else if (cur == focals.Length)
		{
			// When the last leg completes, cur equals the length and the real shift to the
			// playable position begins.
			OnShiftToFocalPoint();
		}
	}

	/// <summary>
	/// Advances both phase panels, then compares the playable position with the board's current
	/// one. If they match, the board and pieces are shown at once and the startup manager advances.
	/// Otherwise the next pieces are shown, the board tweens over 2 seconds, and matching starts on
	/// completion. Only the moving branch fires FOCAL_SHIFT_ENDED.
	/// </summary>
	private void OnShiftToFocalPoint()
	{
		if (InGameMenu != null)
		{
			if (InGameMenu.PhasePanelPortrait != null)
			{
				InGameMenu.PhasePanelPortrait.NextPhase();
			}
			if (InGameMenu.PhasePanelLandscape != null)
			{
				InGameMenu.PhasePanelLandscape.NextPhase();
			}
		}

		bool bPortrait = false;
		if(DeviceManager.instance != null)
		{
			bPortrait = DeviceManager.instance.IsOnPortrait();
		}

		Vector3 boardPos = GetBoardPosition(bPortrait);

		// at the board to start
		GameObject boardObj = BoardUtil.GameBoard;
		if (boardObj != null)
		{
			// If its the same position it doesn't matter, just show it.
			if ((boardPos - boardObj.transform.position).sqrMagnitude <= float.Epsilon)
			{
				PositionBoard(bPortrait);
				showCurrentFocalPieces();
				BoardStartupManager.AdvanceState();
			}
			else
			{
				showNextFocalPieces();
				PositionBoard(bPortrait, true);
				LeanTween.move(boardObj, boardPos, 2.0f)
						 .setOnComplete(() =>
						 {
							 showCurrentFocalPieces();

							 BoardModel boardModel = MyInGameModel.MyBoardModel;
							 if (boardModel != null)
							 {
							 	if(boardModel.HippoModeMgr != null)
							 	{
							 		// In hippo mode the animal is stepped from OnBoard 0, and
							 		// matches are reduced only after
							 		// HippoModeManager.HippoEmergeDelay.
							 		boardModel.HippoModeMgr.OnBoard = 0;
							 		boardModel.HippoModeMgr.AnimalStep(boardModel);

									LeanTween.delayedCall(BoardUtil.BoardRoot, HippoModeManager.HippoEmergeDelay(), () =>
									{
										boardModel.ReduceMatches(null);
									});
							 	}
							 	else if (_boardView.HasActiveClouds())
								{
									// Active clouds are highlighted first, and matching waits for
									// the duration HighlightClouds returns.
									float waitTime = _boardView.HighlightClouds (false);

									LeanTween.delayedCall(BoardUtil.BoardRoot, waitTime, () =>
									{
										boardModel.ReduceMatches(null);
									});
								}
								else
								{
									boardModel.ReduceMatches(null);
								}
							 }

							 WorldEventManager.TriggerEvent(WorldEventType.FOCAL_SHIFT_ENDED);

						 }).setEase(LeanTweenType.easeInOutSine);
			}
		}
	}

	private void showCurrentFocalPieces()
	{
		if (BoardUtil.BoardView != null)
		{
			BoardUtil.BoardView.ShowBlocksAndTiles(true, true, 0f);
		}
	}

	private void showNextFocalPieces()
	{
		if (BoardUtil.BoardView != null)
		{
			BoardUtil.BoardView.ShowBlocksAndTiles(false, false, 1f);
		}
	}
	#region InGameModel Callbacks
	//  callback for updateing goalsRemaining, etc
	private void OnGoalsChanged()
	{
		// Refreshes the goal display by rerunning InitGoals with the current trackers.
		if(InGameMenu != null && MyInGameModel != null && MyInGameModel.MyLevelDefinition != null)
			InGameMenu.InitGoals(MyInGameModel.GoalTrackers);
	}

	/* Hit when cascade is finished - show how
     * many words were made in the popup menu.
     */
	private void OnCascadeFinished(int counter)
	{
		if(InGameMenu != null)
		{
			InGameMenu.AnimateWordPopup(counter);
		}
	}
	#endregion
	#region Debug Checks
	/// <summary>
	/// Cancels pending tweens on the board object and the board camera, then removes the model and
	/// orientation handlers.
	/// </summary>
	private void OnDestroy()
	{
		if(_boardObj != null)
		{
			LeanTween.cancel(_boardObj);
		}

		Camera boardCam = BoardUtil.BoardCamera;
		if (boardCam != null)
		{
			LeanTween.cancel(boardCam.gameObject);
		}

		UnregisterForEvents();

		if (DeviceManager.instance != null)
		{
			DeviceManager.instance.DeviceOrientationChangedEvent.UnRegister(OnChangeOrientation);
		}
	}
	#endregion
}
