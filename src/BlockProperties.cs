/// <summary>
/// Indexes into BlockModel.Properties, named as the board reads them (same order as
/// BlockModel.BlockModifier).
/// </summary>
public enum BlockProperties
{
    P2,
    STUN,
    PlusMoves = P2,
    Freeze = STUN
}
