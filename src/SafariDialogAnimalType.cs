/// <summary>
/// Which animal a safari dialog uses: stage, tutorial or current park.
/// </summary>
public enum SafariDialogAnimalType
{
	StageAnimal,
	TutorialAnimal,
	CurrentPark
}
