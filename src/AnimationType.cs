/// <summary>
/// Twenty-two animation kinds, numbered 0 (IDLE) through 21 (READY_TO_MOVE) by declaration order.
/// </summary>
public enum AnimationType
{
	IDLE,
	MOVE,
	BUTTERFLY_MOVE,
	ROTATE,
	PARTICLE,
	FADE,
	BLINK,
	SCALE,
	SWIRL,
	CELEBRATE,
	DEFEAT,
	REVEAL,
	SPAWN,
	FROG,
	BREAK,
	CHILDRENACTIVE,
	CHILDRENINACTIVE,
	TROPHY_LIFT,
	UNDERWATER,
	FILL_AMOUNT,
	SLEEP,
	READY_TO_MOVE
}
