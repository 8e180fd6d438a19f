/*
 * Popup that points the player to a park that has a purchase available. Start puts the game into
 * the warning state and locks the camera. ClosePressed undoes both and pops the
 * ActionVisitYourPark state, while ParkPressed opens the park menu behind a leaves transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisitYourParkController : MonoBehaviour
{
    public Image ParkIcon;

    private void Start()
    {
        GameManager.State = GameState.WARNING;
        CameraManager.Lock(true);

        // Resets the reminder count each time the popup is shown.
        PlayerState.SafariReminderCounter = 0;

        loadParkIcon();
    }

    public void Init(string sourceId)
    {
        ServiceManager.Analytics.AppPopupShowed("VisitYourParkPopup", sourceId);
    }

    public void ClosePressed()
    {
        GameManager.State = GameState.WORLD;
        CameraManager.Lock(false);

        MenuManager.PopMenu("VisitYourParkPopup", GameConfig.instance.UI.FadeOutQuicklyAnimTime, true);

        if(GameManager.ActionFSM != null)
        {
            GameManager.ActionFSM.PopState(nameof(ActionVisitYourPark));
        }
    }

    private void loadParkIcon()
    {
        var parkName = SafariManager.GetParkWithAvailablePurchase();
        var sprite = SafariConfig.instance.GetParkIconForName(parkName);

        // With no icon name or no resource manager, the icon keeps its prefab sprite and does not
        // animate.
        if (!string.IsNullOrEmpty(sprite) && GameResourceManager.instance != null)
        {
            ParkIcon.sprite = GameResourceManager.instance.LoadSprite(sprite);

            LeanTween.scale(ParkIcon.gameObject, new Vector3(0.2f, 0.2f, 0.2f), 1f)
                .setEase(LeanTweenType.easeOutBack)
                .setDelay(0.5f);
        }
    }

    public void ParkPressed()
    {
        SafariParkTransitionController.TransitionLeavesIn(() =>
        {
            // The transition callback runs later; this Unity null check skips its body if the
            // popup has been destroyed in the meantime.
            if (this != null)
            {
                MenuManager.PopMenu("SafariAchievementPopup", 0, false);
                MenuManager.PushMenu("SafariParkMenu", true);

                ServiceManager.Analytics.AppPopupClicked("VisitYourParkPopup", ClickType.park);
                MenuManager.PopMenu("VisitYourParkPopup", 0, false);
            }
        }, false, false);

        // Unlocks the camera immediately rather than after the transition finishes.
        CameraManager.Lock(false);
    }
}
