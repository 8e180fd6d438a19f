/*
 * Runs a star chest popup: on start it attaches the canvas to the UI camera, fills the localized
 * description and the progress meter from config and the player's stars, and plays an open sound.
 * Its buttons close the popup, and one also queues the latest level.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarChestInfoController : MonoBehaviour
{
    public Text DescriptionLabel;

    public Canvas MainCanvas;
    public Image StarChestBar;
    public Text StarChestLabel;

    void Start()
    {
        if (MainCanvas != null)
        {
            MainCanvas.worldCamera = CameraManager.GetUICamera();
        }

        if (DescriptionLabel != null)
        {
            DescriptionLabel.text = Localizer.Key("star_chest_desc", new string[] { GameConfig.instance.StarChest.StarsRequired.ToString() });
        }

        fillMeter();

        SoundManager.PlaySFX("popup_open");
    }

    void fillMeter()
    {
        var required_stars = GameConfig.instance.StarChest.StarsRequired;
        var got_starts = PlayerState.GetStarCurrency();

        if(StarChestBar != null && required_stars > 0)
        {
            // The float cast avoids integer division, so 3 of 10 stars gives 0.3. The check that
            // required is above zero keeps this from dividing by zero.
            StarChestBar.fillAmount = got_starts / (float)required_stars;
            StarChestLabel.text = got_starts + "/" + required_stars;
        }
    }

    public void PlayOn()
    {
        // All pending actions are popped before the menu closes. Then the latest-level start is
        // pushed, so it is queued after that reset.
        GameManager.ActionFSM.PopAll();
        MenuManager.PopMenu(this.gameObject);

        GameManager.ActionFSM.PushLast(new ActionStartLatestLevel());
    }

    public void ClosePressed()
    {
        MenuManager.PopMenu(this.gameObject);
    }
}
