/*
 * Confirmation dialog for fast-upgrading an animal. Init supplies the animal name, and Confirm and
 * Cancel each log the click and close the dialog. Confirm chains the park upgrade and then the
 * next steps, which depend on whether the game can be played from the park, and pushes the whole
 * chain.
 */
using UnityEngine;

public class ConfirmFastUpgradeMenu : MonoBehaviour
{
    public OutOfMovesDialogSceneController DialogSceneController;

    string _animalName;

    void Start()
    {
        if(DialogSceneController != null)
        {
            DialogSceneController.InitScene("waffle");
        }
    }

    public void Init(string animal)
    {
        _animalName = animal;
    }

    public void Cancel()
    {
        ServiceManager.Analytics.AppPopupClicked("ConfirmFastUpgradeMenu", ClickType.cancel);
        this.close();
    }

    public void Confirm()
    {
        //Analytics
        ServiceManager.Analytics.AppPopupClicked("ConfirmFastUpgradeMenu", _animalName);
        // Start new unlock routine
        GameManager.ActionFSM.Chain(new ActionUpgradeParkFast(_animalName));
       
        // When the park is playable, the chain sets the park with its text and then restores the
        // world state and the full HUD.
        if(GameManager.CanPlayFromPark())
        {
            GameManager.ActionFSM.Chain(new ActionSetPark(true));
            GameManager.ActionFSM.Chain(new ActionSetGameState(GameState.WORLD));
            GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
        }
        else
        {
            // Transition to park, dialogs, show multi-task on last animal
            GameManager.ActionFSM.Chain(new ActionGoToPark(true, false));
            GameManager.ActionFSM.Chain(new ActionQueueSafariDialogs(true));
            
            // Only for animalRhino does the chain add the tasks menu and reset game state and HUD;
            // other animals' chains end after the safari dialogs.
            if(_animalName == "animalRhino")
            {
                GameManager.ActionFSM.Chain(new ActionMultiTaskMenu(MultiTaskMenu.ContentType.TASKS, false));
                GameManager.ActionFSM.Chain(new ActionSetGameState(GameState.WORLD));
                GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
            }
        }

        // The chain is pushed before the dialog pops, and the pop takes 0.25 seconds.
        GameManager.ActionFSM.PushChainNext();

        this.close();
    }

    void close()
    {
        MenuManager.PopMenu(gameObject, 0.25f, false);
    }
}
