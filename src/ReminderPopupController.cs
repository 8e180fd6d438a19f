/*
 * Shows a reminder popup that switches the game into the WARNING state while it is open and
 * restores the earlier state on close. Accepting turns notifications on before closing, while
 * declining only closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReminderPopupController : MonoBehaviour
{
    public Canvas MainCanvas;
    public Text DescLabel;

    private GameState lastState;

	public void Init(string message)
    {
        SoundManager.PlaySFX("popup_open");
        // Saved so ClosePopup can restore it. If ClosePopup runs before Init, it restores the
        // field's default value instead.
        lastState = GameManager.State;
        GameManager.State = GameState.WARNING;

        if (MainCanvas != null)
        {
            MainCanvas.worldCamera = CameraManager.GetCamera();
        }

        if (DescLabel != null && !string.IsNullOrEmpty(message))
        {
            DescLabel.text = message;
        }
    }

    public void AcceptPressed()
    {
        ServiceManager.NotificationService.NotificationsEnabled = true;
        ClosePopup();
    }

    public void DeclinePressed()
    {
        ClosePopup();
    }

    public void ClosePopup()
    {
        SoundManager.PlaySFX("popup_close");
        GameManager.State = lastState;

        if (GameManager.ActionFSM != null)
        {
            // Removes the action state named after ActionNoteOptinCheckMenu before the menu itself
            // is popped.
            GameManager.ActionFSM.PopState(typeof(ActionNoteOptinCheckMenu).Name);
        }
        MenuManager.PopMenu(this.gameObject, 0.1f, false);
    }
}
