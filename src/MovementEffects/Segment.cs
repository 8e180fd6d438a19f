/*
 * Lists four update segments with fixed integer values zero through three.
 */
namespace MovementEffects
{
	public enum Segment
	{
		Update = 0,
		FixedUpdate = 1,
		LateUpdate = 2,
		SlowUpdate = 3,
	}
}
