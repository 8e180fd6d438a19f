/// <summary>
/// String names for the intro story steps and the first level start. Intro1 maps to TitleIntro,
/// while Intro2 to Intro4 use StoryIntro names.
/// </summary>
public static class TutorialName
{
	//  Pre-tutorial story
	public const string Intro1 = "TitleIntro";

	public const string Intro2 = "StoryIntro-1";

	public const string Intro3 = "StoryIntro-2";

	public const string Intro4 = "StoryIntro-3";

	public const string FirstLevelStarted = "LevelStart";
}
