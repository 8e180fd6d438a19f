/// <summary>
/// Starts a level, first flying the camera into the level's map node when it can. When the board
/// config says play only from the park, or no node exists for the level, it enters the board state
/// at once. Otherwise it locks the camera, hides the node UI, the players and the tutorial arrow,
/// and calls playLevel only when the move-in ends. playLevel enters the board and then exits the
/// state.
/// </summary>
public class ActionMoveInAndPlay : FSMBase
{
	private int LevelToPlay = 1;

	public ActionMoveInAndPlay(int levelNumber)
	{
		LevelToPlay = levelNumber;
	}

	public override void OnEnter()
	{
		if (GameConfig.instance.Board.PlayFromParkOnly)
		{
			playLevel();
			return;
		}
		LevelNode levelNode = TrackManager.GetLevelNode(LevelToPlay);
		if (levelNode != null)
		{
			CameraManager.Lock(true);
			TrackManager.ShowMapNodeUI(false);
			PlayerManager.ShowPlayers(false);
			MenuManager.PopMenu("NodeTutorialArrow", 0.25f, false);
			CameraManager.MoveIn(levelNode.CameraView.pos, levelNode.CameraView.rot, GameConfig.instance.Cam.MoveInTime, playLevel, LeanTweenType.easeInOutCubic);
		}
		else
		{
			Log.Warning(this, "Failed to find level node for level " + LevelToPlay);
			playLevel();
		}
	}

	private void playLevel()
	{
		GameManager.EnterBoardState(LevelToPlay);
		ExitState();
	}
}
