/// <summary>
/// Shows the notification opt-in reminder popup when the notification service asks for it, and
/// otherwise leaves at once. With soak active it exits straight away. At zero lives it asks in the
/// out-of-lives context. Otherwise it asks in the level context and passes a first-time flag. The
/// menu is opened through base.OnEnter only when the service returns true. If nothing is shown, the
/// state exits.
/// </summary>
public class ActionNoteOptinCheckMenu : ActionMenu
{
	public ActionNoteOptinCheckMenu()
		: base("NotificationReminderPopup", GameStateGroup.WORLD)
	{
	}

	public override void OnEnter()
	{
		if (!GameManager.SoakActive)
		{
			bool flag = false;
			if (DeviceState.GetLives() == 0)
			{
				flag = ServiceManager.NotificationService.CheckAndTriggerNotificationOptIn(NotificationOptInContext.OUT_OF_LIVES, false);
				if (flag)
				{
					base.OnEnter();
					ShowNotificationOptInDialog(NotificationOptInContext.OUT_OF_LIVES);
				}
			}
			else
			{
				// Since && binds tighter than ||, firstTime is true in two cases: max completed
				// level equals the configured first opt-in level while "first_level_opt" is unset,
				// or the player has reached the last playable level.
				bool firstTime = PlayerState.MaxLevelCompleted == GameConfig.instance.NotificationOptIn.FirstOptInLevel && !PlayerPrefsUtil.GetBool("first_level_opt", false) || PlayerState.MaxLevelCompleted >= GameManager.MaxPlayableLevel;
				flag = ServiceManager.NotificationService.CheckAndTriggerNotificationOptIn(NotificationOptInContext.LEVEL, firstTime);
				if (flag)
				{
					base.OnEnter();
					ShowNotificationOptInDialog(NotificationOptInContext.LEVEL);
					// Setting the pref after showing the popup means the exact-level case counts
					// only once; the last-level case does not read this pref.
					PlayerPrefsUtil.SetBool("first_level_opt", true);
				}
			}
			if (!flag)
			{
				ExitState();
			}
		}
		else
		{
			ExitState();
		}
	}

	public void ShowNotificationOptInDialog(NotificationOptInContext context)
	{
		string notificationOptInMessage = ServiceManager.NotificationService.GetNotificationOptInMessage(context);
		// The menu object or its controller can be missing; the message is then fetched but not
		// shown.
		if (_menuGO != null)
		{
			ReminderPopupController component = _menuGO.GetComponent<ReminderPopupController>();
			if (component != null)
			{
				component.Init(notificationOptInMessage);
			}
		}
	}
}
