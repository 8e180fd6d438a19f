/// <summary>
/// Shows the win-streak progress menu on entering this state only when a streak is being recorded,
/// the post-game level is at or below the highest completed level, and the device streak has grown
/// past the prior streak within an active animal streak. In every other case, and when no menu gets
/// pushed, the state exits at once.
/// </summary>
public class ActionWinStreakMessageCheck : ActionMenu
{
	public ActionWinStreakMessageCheck()
		: base("WinStreakProgress", GameStateGroup.WORLD)
	{
	}

	public override void OnEnter()
	{
		bool flag = false;
		if (WinStreakUtils.IsRecordingWinStreak)
		{
			bool flag2 = GameManager.PostGameInfo.level <= PlayerState.MaxLevelCompleted;
			if (flag2)
			{
				int winStreak = DeviceState.GetWinStreak();
				AnimalWinStreak activeWinStreak = WinStreakUtils.GetActiveWinStreak();
				if (activeWinStreak != null && winStreak > GameManager.PostGameInfo.priorStreak)
				{
					WinStreakTier highestTierInStreak = activeWinStreak.GetHighestTierInStreak(winStreak);
					// The menu is shown only while the highest tier found still needs at least the
					// current wins; a tier needing 5 shows at streaks up to 5 but not at 6.
					if (highestTierInStreak != null && highestTierInStreak.WinsToUnlock >= winStreak)
					{
						flag = true;
						_menuGO = MenuManager.PushMenu(_menuName, true);
						if (_menuGO != null)
						{
							WinStreakProgress component = _menuGO.GetComponent<WinStreakProgress>();
							if (component != null)
							{
								component.Init();
								// The state stays active until menuPopped fires for this menu.
								MenuManager.MenuPoppedEvent.Register(menuPopped);
							}
						}
					}
				}
			}
		}
		if (!flag)
		{
			ExitState();
		}
	}
}
