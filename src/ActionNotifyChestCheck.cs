/// <summary>
/// After a chest is collected, asks the notification service whether to prompt for opt-in, passing
/// first-time while "first_chest_opt" is unset. If so, it pushes the chest reminder popup and sets
/// the pref, without calling ExitState itself. Otherwise, or during soak, it exits.
/// </summary>
public class ActionNotifyChestCheck : FSMBase
{
	public override void OnEnter()
	{
		if (!GameManager.SoakActive)
		{
			bool firstTimePrompt = !PlayerPrefsUtil.GetBool("first_chest_opt", false);
			bool flag = ServiceManager.NotificationService.CheckAndTriggerNotificationOptIn(NotificationOptInContext.CHEST_COLLECTED, firstTimePrompt);
			if (flag)
			{
				ShowNotificationOptInDialog();
				PlayerPrefsUtil.SetBool("first_chest_opt", true);
			}
			else
			{
				ExitState();
			}
		}
		else
		{
			ExitState();
		}
	}

	public void ShowNotificationOptInDialog()
	{
		MenuManager.PushMenu("ChestNotifReminderPopup", true);
	}
}
