// Add entries to the end to maintain analytics IDs.
public enum PregameItemType : int
{
	/// <summary>
	/// None is pinned to 0 and each entry counts up from there: PregameMoves is 1, PostGameMoves is
	/// 16 and PregameFreezeHare is 21.
	/// </summary>
	None = 0,
	PregameMoves,
	PregameBomb,
	PregameRainbow,
	PregameCross,
	PregameLowLuckyChest,
	PregameLine,
	PregameTortoiseToken,
	PregameClearFrog,
	PregameClearEgg,
	PregameClearStormCloud,
	PregameClearWaffle,
	PregameClearStone,
	PregameClearCage,
	PregameClearClay,
	PregameClearCoconut,
	/// <summary>
	/// PostGameMoves sits among the pregame entries; moving it would shift every later value.
	/// </summary>
	PostGameMoves,
	PregameButterfly,
	PregameClearMysteryPiece,
	PregameClearVine,
	PregameClearCoverCannon,
	PregameFreezeHare,

}
