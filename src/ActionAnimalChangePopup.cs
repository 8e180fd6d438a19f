/// <summary>
/// Shows the AnimalChange-1 tutorial after the player passes a configured level, but only if the
/// rhino is unlocked, is not the favorite and no ram is unlocked, and then waits for the tutorial
/// to be dismissed; in every other case it exits at once.
/// </summary>
public class ActionAnimalChangePopup : FSMBase
{
    public ActionAnimalChangePopup() { }

    public override void OnEnter()
    {
        if (PlayerState.MaxLevelCompleted >= GameConfig.instance.LevelToShowAnimalChangeReminder && PlayerState.IsTutorialCompleted("AnimalChange-1") == false)
        {
            if (TutorialManager.instance != null && PlayerState.IsAnimalUnlocked("animalRhino"))
            {
                // The tutorial is marked done before the favorite and ram checks, so a player who
                // skips the popup here never gets it from this state later.
                PlayerState.TutorialCompleted("AnimalChange-1", (true));
                if (PlayerState.GetFavoriteCreature().Equals("animalRhino") == false && PlayerState.IsAnimalUnlocked("animalRam") == false)
                {
                    TutorialManager.instance.PlayTutorial("AnimalChange-1", false, true);
                    WorldEventManager.RegisterForEvent( WorldEventType.TUTORIAL_DISMISSED, OnTutorialDone);
                }
                else
                {
                    this.ExitState();
                }
            }
            else
            {
                this.ExitState();
            }
        }
        else
        {
            this.ExitState();
        }
    }

    private void OnTutorialDone(object param = null)
    {
        WorldEventManager.UnRegisterForEvent( WorldEventType.TUTORIAL_DISMISSED, OnTutorialDone);
        this.ExitState();
    }
}
