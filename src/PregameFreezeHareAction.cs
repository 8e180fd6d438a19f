/// <summary>
/// Pregame action for race companion mode. ChooseTile clears the stored tile, then in race mode
/// takes the active tile at the rival's current path point picked by RivalIndex. Execute grants a
/// MovesItem of the constructor's count as a game bonus, only in race mode with a tile stored and a
/// count above zero.
/// </summary>
public class PregameFreezeHareAction : IPregameStrategy
{
    private TileModel _tile;

    private int _moves;

    public PregameFreezeHareAction(int moves)
    {
        _moves = moves;
    }

    public void Execute(BoardModel board, float delay)
    {
        MovesItem item = new MovesItem(_moves);
        bool flag = board.MyCompanionMode == BoardModel.CompanionMode.RACE;
        if (flag && this._tile != null && this._moves > 0)
        {
            PlayerState.AddGameBonus(item, PregameItemType.PregameMoves.ToString(), false);
        }
    }

    public TileModel ChooseTile(BoardModel board)
    {
        this._tile = null;
        bool flag = board.MyCompanionMode == BoardModel.CompanionMode.RACE;
        if (flag)
        {
            this._tile = board.GetActiveTile(board.CurrentRivalPathForFocalPoint[board.RivalIndex].x, board.CurrentRivalPathForFocalPoint[board.RivalIndex].y);
        }
        return this._tile;
    }
}
