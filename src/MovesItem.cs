public class MovesItem : RedeemableItem
{
    public MovesItem(int amount) : base(amount)
    {
    }

    public override string Type
    {
        get { return "moves"; }
    }

    /// <summary>
    /// Needs an active in-game view and board model, otherwise returns false.
    /// </summary>
    public override bool Redeem(bool isPurchased)
    {
        bool success = false;
        if (BoardUtil.InGameView != null)
        {
            BoardModel boardModel = BoardUtil.BoardModel;
            if (boardModel != null)
            {
                //If race and less than 5 moves, stun rival
                if(boardModel.MyCompanionMode == BoardModel.CompanionMode.RACE && Amount < 5)
                {
                    // In a race, fewer than 5 moves stun the rival by Amount instead of adding
                    // player moves. For example, 3 moves give 3 stuns, while 5 or more go to the
                    // player.
                    boardModel.RivalStuns += Amount;
                    boardModel.RivalAddExtraMovesEvent.Invoke(Amount, boardModel.GetSwapsUntilRivalMove()); //swaps until rival move set after setting rival temporary stuns to avoid OnAddExtraRivalMoves delay
                }
                else
                {
                    BoardUtil.InGameView.AddMoreMoves(Amount);
                }
                success = true;
            }
        }
        return success;
    }
}
