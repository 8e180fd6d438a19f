public enum TutorialStep
{
	Unknown = 0,

	//  Stub used to track intro story cut scenes since they are cached and otherwise unknown.
	Intro1,
	Intro2,
	Intro3,
	Intro4,

	/// <summary>
	/// Explicit 61 leaves a gap, since Intro1 to Intro4 are 1 to 4.
	/// </summary>
	FirstLevelStarted = 61
}
