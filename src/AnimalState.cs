/// <summary>
/// Ten animal states numbered by declaration order; None is 0 and the default.
/// </summary>
public enum AnimalState
{
	None,
	Idle,
	Interact,
	Frozen,
	Moving,
	Turning,
	Unlocking,
	Celebrating,
	RankUp,
	InteractIdle
}
