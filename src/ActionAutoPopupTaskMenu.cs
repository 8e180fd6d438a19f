/// <summary>
/// Opens the task menu after a won level by queueing the menu and a HUD reset on the action FSM.
/// The player must meet a level threshold, have passed enough runs, and have the status menu allow
/// a task notice. A static counter spaces out these popups.
/// </summary>
public class ActionAutoPopupTaskMenu : FSMBase
{
    public static int TaskIgnoreCount;

    public static bool WillShow;

    public ActionAutoPopupTaskMenu()
    {
        WillShow = false;
    }

    public override void OnEnter()
    {
        if (CanOpenTaskMenu())
        {
            WillShow = true;

            TaskIgnoreCount = 0; // reset the count when we do pop the task menu up
            
            PlayerState.NextParkTaskAnimShown(false);
            GameManager.ActionFSM.PushLast(new ActionMultiTaskMenu(MultiTaskMenu.ContentType.TASKS, false));
            GameManager.ActionFSM.PushLast(new ActionSetHUDState(HUDState.ALL));
        }

        // Always increment, also right after the reset

        TaskIgnoreCount++;

        ExitState();
    }

    public static bool CanOpenTaskMenu()
    {
        bool openTaskMenu = isLevel() && hasIgnored() && canAfford() && !alreadyIsOpeningTaskMenu() && GameManager.PostGameInfo.wonGame;

        return openTaskMenu;
    }

    private static bool isLevel()
    {
        bool level = PlayerState.MaxLevelCompleted >= GameConfig.instance.AutoPopupTaskMenuConfig.LevelRequirement;

        return level;
    }

    private static bool hasIgnored()
    {
        bool hasIgnored = TaskIgnoreCount >= GameConfig.instance.AutoPopupTaskMenuConfig.IgnoresAllowed;

        return hasIgnored;
    }

    private static bool canAfford()
    {
        bool canAfford = false;

        if (StatusMenu.instance != null)
        {
            canAfford = StatusMenu.instance.CanShowTaskNotice();
        }
        
        return canAfford;
    }

    private static bool alreadyIsOpeningTaskMenu()
    {
        // Checked by type name, so a second menu is not queued while one is already in the stack.
        bool alreadyIsOpeningTaskMenu = GameManager.ActionFSM.ContainsStateInStack(typeof(ActionMultiTaskMenu).Name);

        return alreadyIsOpeningTaskMenu;
    }
}
