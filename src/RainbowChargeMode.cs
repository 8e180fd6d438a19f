/// <summary>
/// Rainbow charge levels from Low through Medium to High.
/// </summary>
public enum RainbowChargeMode
{
    Low,
    Medium,
    High
}
