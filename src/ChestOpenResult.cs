/// <summary>
/// Pairs a chest type with the cards it yielded; both fields are readonly.
/// </summary>
public class ChestOpenResult
{
#region Public Methods

	public ChestOpenResult(ChestType chestType, Card[] cards)
	{
		this.ChestType = chestType;
		Cards = cards;
	}
#endregion

#region Public Members
	public readonly ChestType ChestType;
	public readonly Card[] Cards;
#endregion
}
