/// <summary>
/// Pregame strategy that adds a fixed number of moves. No tile is needed outside race mode.
/// </summary>
public class PregameMovesAction : IPregameStrategy
{
    private TileModel _tile = null;
	private int _moves = 0;
    
    public PregameMovesAction(int moves)
    {
    	_moves = moves;
    }
    
    public void Execute(BoardModel board, float delay)
    {
        MovesItem item = new MovesItem(_moves);
		bool isRaceMode = board.MyCompanionMode == BoardModel.CompanionMode.RACE;
		if(!isRaceMode && _moves > 0)
		{
			// Both steps are skipped in race mode or with zero moves. For example, a jump duration
			// of 0.5 and a delay of 0.2 fire the counter event at 0.8 and add the moves at 1.8.
			float delayTime = GameConfig.instance.Board.BoosterRainbowEndingJumpDuration * 1.2f + delay;
			float durationTime = 1.0f;
			// Let the moves counter know that there is a move added
			LeanTween.delayedCall(BoardUtil.BoardRoot, delayTime, () =>
			{
				board.AnimalBoosterMovesCounterEvent.Invoke();
			});
			LeanTween.delayedCall(BoardUtil.BoardRoot, delayTime+durationTime, () =>
			{
                PlayerState.AddGameBonus(item, PregameItemType.PregameMoves.ToString(), false);
			});
		}
	}
	
	public TileModel ChooseTile(BoardModel board)
	{
		_tile = null;
		bool isRaceMode = board.MyCompanionMode == BoardModel.CompanionMode.RACE;
		if(isRaceMode)
		{
			// Only race mode returns a tile: the active tile at the rival path point selected by
			// RivalIndex.
			_tile = board.GetActiveTile(board.CurrentRivalPathForFocalPoint[board.RivalIndex].x, board.CurrentRivalPathForFocalPoint[board.RivalIndex].y);
		}
	    return _tile;
	}
}
