/// <summary>
/// The win streak an animal offers while it is the favourite; null for none.
/// </summary>
public partial class AnimalData
{
	public AnimalWinStreak WinStreak;
}
