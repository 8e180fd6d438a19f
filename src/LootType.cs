/// <summary>
/// What a lootable block gives when it is looted.
/// </summary>
public enum LootType
{
    NONE,
    REWARD
}
