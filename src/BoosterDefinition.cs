/// <summary>
/// A booster as the game config lists it: its type, the level that unlocks it and its price in
/// hard currency.
/// </summary>
[System.Serializable]
public class BoosterDefinition
{
    public BoosterType Type;
    public int UnlockAtLevel;
    public int Cost;
}
