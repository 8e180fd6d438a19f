/*
 * Opens the multi-task menu on its animals content to show the win streak for a named animal, in
 * one of two cases. After the tutorial, only the giraffe qualifies, and only once it is unlocked
 * and the win streak intro tutorial is not done. Otherwise, any unlocked named animal qualifies as
 * long as the crocodile is also unlocked. With the default empty name both checks fail and the
 * state exits.
 */
using UnityEngine;

public class ActionLockedWinStreakMenu : ActionMenu
{
    private MultiTaskMenu.ContentType _type;
    private bool _afterTutorial;
    private string _animalName = string.Empty;

    public ActionLockedWinStreakMenu(string animalName = "", bool afterTutorial = false) : base("MultiTaskMenu", GameStateGroup.WORLD)
    {
        _type = MultiTaskMenu.ContentType.ANIMALS;
        _animalName = animalName;
        _afterTutorial = afterTutorial;
    }

    public override void OnEnter()
    {
        if (canShowEarlyWinStreakFTUE() || canShowDefaultWinStreakPopup())
        {
            base.OnEnter();
            if (_menuGO != null)
            {
                MultiTaskMenu menu = _menuGO.GetComponent<MultiTaskMenu>();
                if (menu != null)
                {
                    GameManager.HUDState = HUDState.TOP;
                    menu.InitWithContent(_type.ToString());
                    if (!string.IsNullOrEmpty(_animalName))
                        menu.ShowWinStreak(_animalName);
                    // This runs on either path, so a giraffe shown through the default popup also
                    // plays the intro.
                    if (_animalName == "animalGiraffe")
                    {
                        TutorialManager.instance.PlayTutorial("WinStreakTutorial-Intro", false, true);
                        // Marking it complete keeps canShowEarlyWinStreakFTUE false on later
                        // entries.
                        PlayerState.TutorialCompleted("WinStreakTutorial-Intro", true);
                    }
                }
            }
        }
        else
        {
            ExitState();
        }
    }

    private bool canShowEarlyWinStreakFTUE()
    {
        bool show = _afterTutorial &&
                    !string.IsNullOrEmpty(_animalName) && 
                    PlayerState.IsAnimalUnlocked(_animalName)
                    && _animalName == "animalGiraffe" &&
                    !PlayerState.IsTutorialCompleted("WinStreakTutorial-Intro");
                    
        return show;
    }

    private bool canShowDefaultWinStreakPopup()
    {
        bool show = !_afterTutorial 
                    && !string.IsNullOrEmpty(_animalName) 
                    && PlayerState.IsAnimalUnlocked(_animalName) 
                    && PlayerState.IsAnimalUnlocked("animalCrocodile");
        return show;
    }

    public override void OnExit()
    {
        base.OnExit();
    }
}
