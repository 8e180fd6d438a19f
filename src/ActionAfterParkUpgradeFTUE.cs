/// <summary>
/// A state step that waits a configured number of seconds after entry, then calls
/// GameManager.OnReturnFromSafariTutorial and exits; its exit hook unregisters two world-event
/// handlers before the base exit runs.
/// </summary>
public class ActionAfterParkUpgradeFTUE : FSMBase
{
    public ActionAfterParkUpgradeFTUE() { }

    public override void OnEnter()
    {
        // The wait is read from the UI config on each entry.
        LeanTween.delayedCall_NoObject(GameConfig.instance.UI.SafariTimeUntilResumingFromUpgrade, () =>
        {
            GameManager.OnReturnFromSafariTutorial();
            this.ExitState();
        });
    }

    private void OnTutorialDone(object param = null)
    {
        WorldEventManager.UnRegisterForEvent( WorldEventType.TUTORIAL_DISMISSED, OnTutorialDone);
        GameManager.OnReturnFromSafariTutorial();
        this.ExitState();
    }

    private void OnAnimalFav(object param = null)
    {
        WorldEventManager.UnRegisterForEvent( WorldEventType.ANIMAL_FAVORITED, OnAnimalFav);
        this.ExitState();
    }

    public override void OnExit()
    {
        WorldEventManager.UnRegisterForEvent( WorldEventType.ANIMAL_FAVORITED, OnAnimalFav);
        WorldEventManager.UnRegisterForEvent( WorldEventType.TUTORIAL_DISMISSED, OnTutorialDone);
        base.OnExit();
    }
}
