/*
 * Builds a horizontal row of per-animal select buttons inside a multi-task menu, shows streak
 * details for the pressed animal, and steps the player through the win-streak tutorial. Init runs
 * once: it picks a locked or unlocked layout from the player's progress and an A/B flag, clones
 * the AnimalButton template for each animal in configured order, and presses the favorite's
 * button. Buttons call back into LoadDetails, which opens StreakDetails with flags that depend on
 * whether the intro tutorial is done. GoToAnimal subscribes to tutorial dismissals; tutCompleted
 * and animalFavorited then chain intro, input blocker, select animal and close menu in that order.
 * OnDestroy drops both subscriptions and any pending delayed call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnimalStreakContentSubway : TaskMenuContent
{
    public GameObject AnimalButton;
    public AnimalStreakItem StreakDetails;
    public Text LockedText;

    [HideInInspector]
    public List<AnimalStreakSelectButton> Items;

    private bool _isLoaded;
    private AnimalData _currentData;
    private bool _isLockedLayout;
    private ForegroundManipulator _foregroundManipulator;

    /// <summary>
    /// Work happens only while _isLoaded is false, and _isLoaded is set only after the button loop,
    /// so repeat calls add no duplicate buttons.
    /// </summary>
    public override void Init(MultiTaskMenu menu)
    {
        if (!_isLoaded)
        {
            _foregroundManipulator = GetComponent<ForegroundManipulator>();
            base.Init(menu);
            Items = new List<AnimalStreakSelectButton>();

            _isLockedLayout = isLockedLayout();
            if (_isLockedLayout)
            {
                if (LockedText != null)
                {
                    // Text shows only when the lock comes from level and the A/B test is on; with
                    // WinStreakEarlyLevel 10, MaxLevelCompleted 4 and WinStreaks true it shows,
                    // but with WinStreaks false it stays hidden.
                    bool showText = PlayerState.MaxLevelCompleted < GameConfig.instance.WinStreakEarlyLevel && GameConfig.instance.AbTests.WinStreaks;
                    LockedText.gameObject.SetActive(showText);
                    LockedText.text = Localizer.Key("win_streak_locked", GameConfig.instance.WinStreakEarlyLevel.ToString());
                }

                if (StreakDetails != null)
                {
                    StreakDetails.HideDetails();
                }
            }
            else
            {
                if (LockedText != null)
                {
                    LockedText.gameObject.SetActive(false);
                }

                if (StreakDetails != null)
                {
                    StreakDetails.gameObject.SetActive(false);
                }
            }

            AnimalStreakSelectButton.ResetCount();
            AnimalStreakSelectButton favoriteButton = null;
            List<AnimalData> orderedAnimalList = AnimalConfig.instance.GetOrderedAnimalList();
            if (AnimalConfig.instance != null)
            {
                for (int i = 0; i < orderedAnimalList.Count; i++)
                {
                    // Each clone is parented with worldPositionStays false so it takes the
                    // content's local layout, and receives its list index i.
                    GameObject clone = Instantiate(AnimalButton);
                    if (clone != null)
                    {
                        clone.SetActive(true);
                        clone.transform.SetParent(ContentTransform.transform, false);
                        AnimalStreakSelectButton streakButton = clone.GetComponent<AnimalStreakSelectButton>();
                        if (streakButton != null)
                        {
                            string animalName = orderedAnimalList[i].Name;
                            // If several animals matched the favorite name, the last one wins.
                            if (PlayerState.GetFavoriteCreature() == animalName)
                            {
                                favoriteButton = streakButton;
                            }

                            streakButton.Init(this, animalName, i);
                            Items.Add(streakButton);
                        }
                    }
                }

                _isLoaded = true;

                if (ContentTransform != null)
                {
                    // Width grows with the button count plus four slots of 35 units, for example
                    // 10 buttons give 490; height is kept.
                    ContentTransform.sizeDelta = new Vector2((Items.Count + 4) * 35, ContentTransform.sizeDelta.y);
                }
            }

            if (favoriteButton != null)
            {
                // Pressed only after every button exists, so the favorite's details are the ones
                // opened first.
                favoriteButton.Pressed(true);
            }
        }
    }

    /// <summary>
    /// Locked when the player has not yet completed WinStreakEarlyLevel or the win-streak A/B test
    /// is off.
    /// </summary>
    private bool isLockedLayout()
    {
        bool isLocked = PlayerState.MaxLevelCompleted < GameConfig.instance.WinStreakEarlyLevel
            || !GameConfig.instance.AbTests.WinStreaks;
        return isLocked;
    }

    public void GoToAnimal(string animalName)
    {
        foreach (var item in Items)
        {
            if (item != null && item.AnimalName == animalName)
            {
                item.Pressed(true);
            }
        }

        // The close button stays hidden until the intro tutorial is completed, keeping the player
        // inside the tutorial flow.
        if (_multiTaskMenu.CloseButton != null && !PlayerState.IsTutorialCompleted("WinStreakTutorial-Intro"))
        {
            _multiTaskMenu.CloseButton.SetActive(false);
        }
        WorldEventManager.RegisterForEvent(WorldEventType.TUTORIAL_DISMISSED, tutCompleted);
    }

    private void tutCompleted(object param)
    {
        // The dismissal event carries the tutorial key as a string.
        string tutorialKey = (string)param;
        if (tutorialKey == "WinStreakTutorial-Intro")
        {
            PlayerState.TutorialCompleted("WinStreakTutorial-Intro", true);
            StreakDetails.showProgress(true, StreakDetails.PlayerWins, StreakDetails.MaxWins);
            TutorialManager.instance.PlayTutorial("WinStreakTutorial-InputBlocker", false, true);
            WorldEventManager.RegisterForEvent(WorldEventType.ANIMAL_FAVORITED, animalFavorited);
            // The delay is bound to this GameObject, so OnDestroy's cancel stops it; after 2
            // seconds the blocker ends and the select-animal step gets this menu's foreground
            // manipulator.
            LeanTween.delayedCall(this.gameObject, 2.0f, () =>
            {
                PlayerState.TutorialCompleted("WinStreakTutorial-InputBlocker", true);
                TutorialManager.instance.EndCurrentTutorial(false);
                TutorialManager.instance.MyForegroundManipulator = _foregroundManipulator;
                TutorialManager.instance.PlayTutorial("WinStreakTutorial-SelectAnimal", false, true);
            });
        }
        else if (tutorialKey == "WinStreakTutorial-CloseMenu")
        {
            // Dismissing the close-menu step pops the whole MultiTaskMenu with a 0.25 argument.
            MenuManager.PopMenu("MultiTaskMenu", 0.25f, false);
        }
    }

    private void animalFavorited(object param)
    {
        // Unsubscribes first so only the first favorite advances the tutorial.
        WorldEventManager.UnRegisterForEvent(WorldEventType.ANIMAL_FAVORITED, animalFavorited);
        PlayerState.TutorialCompleted("WinStreakTutorial-SelectAnimal", true);
        TutorialManager.instance.EndCurrentTutorial(false);
        TutorialManager.instance.PlayTutorial("WinStreakTutorial-CloseMenu", false, true);
    }

    public void LoadDetails(AnimalStreakSelectButton item, string animal)
    {
        if (StreakDetails != null)
        {
            StreakDetails.gameObject.SetActive(true);
            AnimalData animalData = AnimalConfig.instance.GetAnimal(animal);

            // The two Init calls swap the third and fifth flags depending on whether the intro
            // tutorial is done.
            if (PlayerState.IsTutorialCompleted("WinStreakTutorial-Intro"))
            {
                StreakDetails.Init(animalData, true, false, true, true, _isLockedLayout);
            }
            else
            {
                StreakDetails.Init(animalData, true, true, true, false, _isLockedLayout);
            }

            SoundManager.PlaySFX("button_press");
        }
    }

    public void OnDestroy()
    {
        // Clears the delayed call and both event handlers so no callback reaches a destroyed menu.
        LeanTween.cancel(this.gameObject);
        WorldEventManager.UnRegisterForEvent(WorldEventType.ANIMAL_FAVORITED, animalFavorited);
        WorldEventManager.UnRegisterForEvent(WorldEventType.TUTORIAL_DISMISSED, tutCompleted);
    }
}
