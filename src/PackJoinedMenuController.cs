/*
 * Shows the joined pack's name and lets the player jump from clan info to the clan chat.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackJoinedMenuController : MonoBehaviour
{
    public Text PackLabel;

    public void Init(string name)
    {
        if (PackLabel != null)
        {
            PackLabel.text = "<color=#144C99FF>" + name + "</color>";
        }
    }

    /// <summary>
    /// Acts only when all three singletons exist: it closes the clan info, opens the clan view and
    /// pops this menu.
    /// </summary>
    public void ChatPressed()
    {
        if (ClanInfoController.instance != null && StatusMenu.instance != null && StatusMenu.instance.SocialPanel != null)
        {
            ClanInfoController.instance.CloseInfo(false);
            StatusMenu.instance.SocialPanel.ClanPressed();
            MenuManager.PopMenu(this.gameObject, 0.5f);
        }
    }
}
