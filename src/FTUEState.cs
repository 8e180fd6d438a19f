/// <summary>
/// Progress state of an FTUE item, from locked through unlocked to completed.
/// </summary>
public enum FTUEState
{
	LOCKED,
	UNLOCKED,
	COMPLETED
}
