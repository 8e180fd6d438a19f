 // Placement item types are implemented by the strategy PregamePlacementAction
public static class PregameActionFactory
{
    /// <summary>
    /// Maps a pregame item type to the strategy that applies it. Returns null for
    /// PregameLowLuckyChest and for unrecognised types, so callers must handle a null strategy.
    /// </summary>
    public static IPregameStrategy Create(PregameItemType type)
    {
        IPregameStrategy action = null;
        // All placement items share one strategy, which is parameterised by the item type.
        if (IsPlaceItem(type))
        {
            action = new PregamePlacementAction(type);
        }
        else if (type == PregameItemType.PregameMoves)
        {
            // PregameMoves gets a one-move strategy. PostGameMoves gets zero moves, and with zero
            // moves PregameMovesAction.Execute grants nothing.
            action = new PregameMovesAction(1);
        }
        else if (type == PregameItemType.PostGameMoves)
        {
            action = new PregameMovesAction(0);
        }
        else if (type == PregameItemType.PregameClearEgg)
        {
            action = new PregameClearEggAction();
        }
        else if (type == PregameItemType.PregameClearFrog)
        {
            action = new PregameClearFrogAction();
        }
        else if (type == PregameItemType.PregameClearStormCloud)
        {
            action = new PregameClearStormCloudAction();
        }
		else if (type == PregameItemType.PregameClearWaffle)
        {
            action = new PregameClearWaffleAction();
        }
		else if (type == PregameItemType.PregameClearStone)
        {
            action = new PregameClearStoneAction();
        }
		else if (type == PregameItemType.PregameClearCage)
        {
            action = new PregameClearCageAction();
        }
		else if (type == PregameItemType.PregameClearClay)
        {
            action = new PregameClearClayAction();
        }
		else if (type == PregameItemType.PregameClearCoconut)
        {
            action = new PregameClearCoconutAction();
        }
		else if (type == PregameItemType.PregameClearMysteryPiece)
        {
            action = new PregameClearMysteryPieceAction();
        }
		else if (type == PregameItemType.PregameClearCoverCannon)
        {
            action = new PregameClearCoverCannonAction();
        }
		else if (type == PregameItemType.PregameClearVine)
        {
            action = new PregameClearVineAction();
        }
        else if (type == PregameItemType.PregameFreezeHare)
        {
            action = new PregameFreezeHareAction(1);
        }
        else if (type == PregameItemType.PregameLowLuckyChest)
        {
            // N/A
        }
        else
        {
            // Unknown types are only logged, and the null action is returned.
            Log.Warning(typeof(PregameActionFactory),"Unsupported PregameItemType: " + type);
        }
        return action;
    }

    private static bool IsPlaceItem(PregameItemType type)
    {
        // Exactly these six types count as placement items.
        return type == PregameItemType.PregameBomb ||
            type == PregameItemType.PregameRainbow ||
            type == PregameItemType.PregameCross ||
            type == PregameItemType.PregameLine ||
            type == PregameItemType.PregameTortoiseToken ||
            type == PregameItemType.PregameButterfly;
    }
}
