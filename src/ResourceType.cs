/// <summary>
/// Currency kinds: HardCurrency is 0, Leaves is 1.
/// </summary>
public enum ResourceType
{
	HardCurrency,
	Leaves
}
