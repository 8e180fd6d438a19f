/*
 * Shows a popup when a new animal is unlocked. Entering the state asks the scenery to load an
 * animal. When an ANIMAL_ENTERED_PARK event arrives, Popup shows the localized name of the
 * scenery's achievement animal. It then chains two delayed calls. The first runs the animal's
 * scenery interaction once the popup's own delay has passed, and the second finishes the unlock
 * and pops the menu after the interaction's delay.
 */
using UnityEngine;
using System;

public class ActionAnimalUnlockPopup : ActionMenu
{
    private SafariSceneryController _scenery;

    public ActionAnimalUnlockPopup(SafariSceneryController scenery) : base("AnimalUnlockPopup", GameStateGroup.NONE)
    {
        _scenery = scenery;

        // Registered here in the constructor and removed in OnExit, so the handler stays active
        // for as long as the state lives.
        WorldEventManager.RegisterForEvent(WorldEventType.ANIMAL_ENTERED_PARK, Popup);
    }

    /// <summary>
    /// Without a scenery no animal can be loaded and Popup would ignore every event, so the state
    /// exits straight away.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();

        // load new animal
        if (_scenery != null)
            _scenery.LoadAnimal(true, 0f);
        else
            ExitState();
    }

    private void Popup(object ac)
    {
        AnimalController animal = (AnimalController)ac;

        if (_menuGO != null && animal != null && _scenery != null)
        {
            AnimalUnlockPopupController animalPopup = _menuGO.GetComponent<AnimalUnlockPopupController>();
            if (animalPopup != null)
            {
                AnimalData animalData = AnimalConfig.instance.GetAnimal(_scenery.AchievementAnimal);
                if (animalData != null)
                {
                    float delay = animalPopup.ShowAnimalUnlockPopUp(Localizer.Key(animalData.NameLocalizerKey), animal);
                    LeanTween.delayedCall(animal.gameObject, delay, new System.Action(() =>
                    {
                        float sceneryDelay = animal.SceneryInteract();
                        LeanTween.delayedCall(animal.gameObject, sceneryDelay, new System.Action(() =>
                        {
                            // Checked again because the animal or the menu may have been destroyed
                            // during the two delays.
                            if (animal != null && _menuGO != null)
                            {
                                animal.PostAnimalUnlock();
                                MenuManager.PopMenu(_menuGO, 0.25f, false);
                            }
                        }));
                    }));
                }
            }
        }
    }

    public override void OnExit()
    {
        WorldEventManager.UnRegisterForEvent(WorldEventType.ANIMAL_ENTERED_PARK, Popup);
        base.OnExit();
    }
}
