/*
 * Popup asking the player to reconnect a social login. Start fills in the localized title and
 * message and plays the open sound, the login button starts a reconnect login, and a completed
 * login closes the popup with a quick fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialReconnectController : BaseMenuController
{
    public UnityEngine.UI.Text TitleText = null;
    public UnityEngine.UI.Text DescriptionText = null;

    protected override void Start()
    {
        base.Start();
        RefreshLayout();

        SoundManager.PlaySFX("popup_open");
    }

    private void RefreshLayout()
    {
        // Both labels must be assigned; if either one is missing, neither is set.
        if (TitleText != null && DescriptionText != null)
        {
            string title = Localizer.Key("social_reconnect_title");
            string message = Localizer.Key("facebook_reconnect_message");

            TitleText.text = title;
            DescriptionText.text = message;
        }
    }

    protected override void OnLoginCompleted(LoginResult result)
    {
        base.OnLoginCompleted(result);
		
        ClosePressed();
    }

    public void ClosePressed()
    {
        SoundManager.PlaySFX("popup_close");
        MenuManager.PopMenu(this.gameObject, GameConfig.instance.UI.FadeOutQuicklyAnimTime, false);
    }

    public void OnLoginPressed()
    {
        socialLogin(SocialReferenceType.Reconnect, false);
    }
}
