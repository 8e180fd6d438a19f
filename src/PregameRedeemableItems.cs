/// <summary>
/// Gift items that put a pregame booster on the current board. Each CanRedeem checks the matching
/// remaining gift count in the clan gifting service. When a board model exists, Redeem increments a
/// used-gift counter in PlayerState and places the powerup.
/// </summary>
public class PregameBombItem : RedeemableItem
{
    public PregameBombItem(int amount) : base("PregameBomb", amount)
    {
    }

    public override bool CanRedeem()
    {
        return ServiceManager.ClanGiftingService.RemainingBombGifts > 0;
    }

    public override bool Redeem(bool isPurchased)
    {
        bool redeemed = false;

        var boardModel = BoardUtil.BoardModel;
        // Without a board model nothing is counted or placed, and false is returned.
        if (boardModel != null)
        {
            PlayerState.IncrementInt("Gift.UsedBombs");
            boardModel.PlacePreGamePowerupOnBoard("any_bomb_breaker");
            redeemed = true;
        }

        return redeemed;
    }
}

public class PregameMoveItem : RedeemableItem
{
    public PregameMoveItem(int amount) : base("PregameMoves", amount)
    {
    }

    public override bool CanRedeem()
    {
        return ServiceManager.ClanGiftingService.RemainingMovesGifts > 0;
    }

    public override bool Redeem(bool isPurchased)
    {
        bool redeemed = false;

        var boardModel = BoardUtil.BoardModel;
        if (boardModel != null)
        {
            PlayerState.IncrementInt("Gift.UsedMoves");

            // Race-mode boards get a stun powerup instead of the extra-moves powerup.
            if (boardModel.MyCompanionMode == BoardModel.CompanionMode.RACE)
                boardModel.PlacePreGamePowerupOnBoard("any_stun");
            else
                boardModel.PlacePreGamePowerupOnBoard("any_plus2");

            redeemed = true;
        }

        return redeemed;
    }
}

public class PregameRainbowItem : RedeemableItem
{
    public PregameRainbowItem(int amount) : base("PregameRainbow", amount)
    {
    }

    public override bool CanRedeem()
    {
        return ServiceManager.ClanGiftingService.RemainingRainbowGifts > 0;
    }

    public override bool Redeem(bool isPurchased)
    {
        var boardModel = BoardUtil.BoardModel;
        // As in the other items, the used counter is raised only when a board model exists.
        if (boardModel != null)
        {
            PlayerState.IncrementInt("Gift.UsedRainbows");
            boardModel.PlacePreGamePowerupOnBoard("rainbow");
        }

        return true;
    }
}
