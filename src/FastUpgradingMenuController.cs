/*
 * Drives the fast-upgrading menu. Init shows the animal model and a localised description. The
 * three buttons either open the confirmation menu, chain the tasks menu with a HUD reset, or
 * simply close the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class FastUpgradingMenuController : MonoBehaviour
{
    public LoadAnimalInLocator AnimalLocator;
    public Text DescText;

    string _animalName;

    void Start()
    {
        // The child canvas is rendered through the UI camera, placed 10 units in front of it.
        Canvas canvas = gameObject.GetComponentInChildren<Canvas>();
        if(canvas != null)
        {
            canvas.worldCamera = CameraManager.GetUICamera();
            canvas.planeDistance = 10f;      
        }
    }

    public void Init(string animal) {
        _animalName = animal;

        if(AnimalLocator != null) {
            AnimalLocator.Init(_animalName, new Vector3(0f, 155f, 0f), 45f, true);
        }

        if(DescText != null) {
            DescText.text = Localizer.Key("fast_upgrade_desc", new string[]{AnimalConfig.instance.GetPossessiveLocalization(_animalName)});
        }
    }

    public void UpgradeButton() {
        ServiceManager.Analytics.AppPopupClicked("FastUpgradingMenu", ClickType.unlock);
        // The confirmation menu is pushed before this menu closes and is given the same animal
        // name.
        GameManager.ActionFSM.PushNext(new ActionConfirmFastUpgradeMenu(_animalName));
        Close();
    }

    public void TaskMenu() {
        //Analytics
        ServiceManager.Analytics.AppPopupClicked("FastUpgradingMenu", ClickType.taskmenu);

        // Go to tasks
        GameManager.ActionFSM.Chain(new ActionMultiTaskMenu(MultiTaskMenu.ContentType.TASKS, false));

        // Done
        GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
        // The chain restores the full HUD once the tasks menu is done.
        GameManager.ActionFSM.PushChainNext();
     
        Close();
    }

    public void PlayOnButton() {
        Close();
    }

    private void Close() {
        MenuManager.PopMenu(gameObject, 0.1f, false);
    }
}
