/// <summary>
/// Enumerates the animation types an FTUE clip can carry; the board creature, egg and parakeet
/// listeners switch on them.
/// </summary>
public enum AnimationType
{
	IDLE,
	MOVE,
	CELEBRATE,
	DEFEAT,
	SLEEP,
	READY_TO_MOVE,
	BUTTERFLY_MOVE,
	BREAK,
	BLINK,
	ROTATE,
	CASCADING_IDLE,
	PARTICLE,
	HAPPY,
	CHILDRENACTIVE,
	CHILDRENINACTIVE,
	FADE,
	SWIRL,
	APPLE,
	FOOTSTEPS,
	PURCHASE,
	REVEAL,
	CELEBRATE1,
	CELEBRATE2,
	JUMP,
	ZZZ
}

public static class AnimationTypeExtensions
{
	/// <summary>
	/// True only for MOVE, BUTTERFLY_MOVE, ROTATE, PARTICLE, FADE, BLINK and SWIRL; every other
	/// type, including IDLE, gives false.
	/// </summary>
	public static bool HasTween(this AnimationType type)
	{
		return (type == AnimationType.MOVE
				|| type == AnimationType.BUTTERFLY_MOVE
				|| type == AnimationType.ROTATE
				|| type == AnimationType.PARTICLE
				|| type == AnimationType.FADE
				|| type == AnimationType.BLINK
				|| type == AnimationType.SWIRL
			);
	}
}
