/// <summary>
/// Six card kinds numbered 0 to 5; AnimalCard is the default value.
/// </summary>
public enum CardType
{
	AnimalCard,
	Hat,
	Coin,
	Powerup,
	GachaAnimal,
	UnlimitedLives
}
