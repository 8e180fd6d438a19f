/// <summary>
/// Indexes into a timed block's Properties, in the order of the "p2" and "stun" JSON flags.
/// </summary>
public enum TimedBlockProperties
{
    SameColor,
    Stunnable
}
