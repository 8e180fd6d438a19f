/// <summary>
/// Plays the change-animal win-streak tutorial once, after the player has passed two levels beyond
/// the configured win-streak minimum, and otherwise exits immediately.
/// </summary>
public class ActionWinStreakTutorial : FSMBase
{
	public override void OnEnter()
	{
		base.OnEnter();
		// With a minimum level of 10, MaxLevelCompleted must be at least 12.
		if (PlayerState.MaxLevelCompleted > GameConfig.instance.WinStreakMinimumLevel + 1 && !PlayerState.IsTutorialCompleted("WinStreakTutorial-ChangeAnimal"))
		{
			GameManager.HUDState = HUDState.ALL;
			if (TutorialManager.instance != null && StatusMenu.instance != null)
			{
				TutorialManager.instance.MyForegroundManipulator = StatusMenu.instance.GetComponentInChildren<ForegroundManipulator>();
			}
			// Both tutorial ids are marked complete before playback, so a later entry into this
			// state skips straight to exit.
			PlayerState.TutorialCompleted("WinStreakTutorial-ChangeAnimal", true);
			PlayerState.TutorialCompleted("WinStreakTutorial-1", true);
			TutorialManager.instance.PlayTutorial("WinStreakTutorial-ChangeAnimal", false, true);
			WorldEventManager.RegisterForEvent(WorldEventType.TUTORIAL_DISMISSED, tutorialComplete);
		}
		else
		{
			ExitState();
		}
	}

	private void tutorialComplete(object param)
	{
		string text = (string)param;
		// Other dismissed tutorials are ignored, so the state stays active until
		// "WinStreakTutorial-1" is dismissed.
		if (text == "WinStreakTutorial-1")
		{
			ExitState();
		}
	}

	public override void OnExit()
	{
		// Unregistering here keeps the handler from firing after the state has been left.
		WorldEventManager.UnRegisterForEvent(WorldEventType.TUTORIAL_DISMISSED, tutorialComplete);
		base.OnExit();
	}
}
