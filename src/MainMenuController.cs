using UnityEngine;
using UnityEngine.UI;
using System;
using gs;
using UnityEngine.SceneManagement;

/// <summary>
/// Controller for the Main Menu file. Registers/removes listeners to check for user login.
/// </summary>
public class MainMenuController : BaseMenuController 
{
    /// <summary>
    /// Panel that shows up when we are successfully signed in.
    /// </summary>
    public GameObject SocialConnectedLayout;
    /// <summary>
    /// Panel that shows up when we are not signed in.
    /// </summary>
    public GameObject SocialDisconnectedLayout;
    /// <summary>
    /// Panel that displays information about the benefits to logging in with Facebook.
    /// </summary>
    public GameObject BenefitsVisibleLayout;
    /// <summary>
    /// Panel that displays only when in Weibo mode.
    /// </summary>
    public GameObject WeiboLayout;
    /// <summary>
    /// Gameobject that shows up in certain situations, requiring the player to log in to use achievements.
    /// </summary>
    public GameObject GooglePlayGameServicesLayout;
    /// <summary>
    /// Object that serves as the broken paperclip. Meant to bring down the social panel to make space for the benefits
    /// when the user is not signed in.
    /// </summary>
    public GameObject LowerPosition;
    /// <summary>
    /// Button that shows up when loading a level per LevelSelect mode.
    /// </summary>
    public Button ButtonDevPrefab;
    public GameObject BenefitsHiddenLayout;

    public GameObject Canvas;

    public GameObject PlayButton;
    /// <summary>
    /// Maximum number of attempts to trigger main menu CRM events.
    /// </summary>
    private const int MAX_CRM_ATTEMPTS = 10;
    private int _crmAttempts;

    /// <summary>
    /// Whether or not the play button has been pressed.
    /// </summary>
    private bool _playPressed;
    private bool _trueSoakActivated;

    void Awake()
    {        
        CommonStartup.SpawnTitleScreen();    
    }

    void OnEnable()
    {
        RefreshLayout();

        ServiceManager.M3AClient.ConfigChangedEvent.Register(OnABTestsRefreshed);
        ServiceManager.SocialService.SocialConnectionUpdatedEvent.Register(OnSocialConnectionUpdated);      
        ServiceManager.PlatformAchievement.SignedInEvent.Register(OnPlatformAchievementUpdated);
        string locale = Locale.GetLocale();
        // Korean locales must accept terms first. The privacy popup appears only after terms are
        // recorded, one popup per enable.
        if(locale.Equals("ko") || locale.Contains("KR") || locale.Contains("ko-"))
        {
            if(!PlayerState.HasValue("tosKOR"))
            {
                MenuManager.PushMenu("TermsKORPopup");
            }
            else if(!PlayerState.HasValue("ppKOR"))
            {
                MenuManager.PushMenu("PrivacyKORPopup");
            }
        }

        _crmAttempts = 0;
        // The counter resets on each enable, so every return to the menu gets a fresh set of
        // retries.
        tryPlayScreenCRM();

        // Sometimes the song calls to play the main menu music will
        // get killed by sound initialization class.
        LeanTween.delayedCall(this.gameObject, 0.5f, () => {
            SoundManager.PlayWorldMusic();
        });
    }

    private void tryPlayScreenCRM()
    {
        // Retries every 0.5s, at most 10 times (about 5s), then stops without firing PLAY_SCREEN.
        if(_crmAttempts < MAX_CRM_ATTEMPTS)
        {
            _crmAttempts++;
            if (ServiceManager.CRM.CheckTrigger("play_screen", null))
            {
                ServiceManager.M3AClient.FireEvent(GSEvent.PLAY_SCREEN);
            }
            else
            {
                LeanTween.delayedCall(this.gameObject, 0.5f, () => {
                    tryPlayScreenCRM();
                });
            }
        }

    }

    void OnDisable()
    {
        // Also stops any pending CRM retry and the delayed music call.
        LeanTween.cancel(this.gameObject);

        ServiceManager.M3AClient.ConfigChangedEvent.UnRegister(OnABTestsRefreshed);
        ServiceManager.SocialService.SocialConnectionUpdatedEvent.UnRegister(OnSocialConnectionUpdated);
        ServiceManager.PlatformAchievement.SignedInEvent.UnRegister(OnPlatformAchievementUpdated);
    }

    /// <summary>
    /// Refreshes the interactable menu based on whether or not the user is signed in to Google Play Game Services.
    /// </summary>
    private void RefreshLayout()
    {
        if (GooglePlayGameServicesLayout != null)
        {
            // The achievement sign-in prompt shows only when GPGS is enabled and the player isn't
            // signed in yet.
            if (GameConfig.instance.Mode.GPGSEnabled)
            {
                bool isSignedIn = ServiceManager.PlatformAchievement.IsSignedIn;
                GooglePlayGameServicesLayout.SetActive(!isSignedIn);
            }
            else
            {
                GooglePlayGameServicesLayout.SetActive(false);
            }
        }
        // All five social layouts must be assigned, or none of them are touched.
        if (SocialConnectedLayout != null && SocialDisconnectedLayout != null &&
            BenefitsVisibleLayout != null && BenefitsHiddenLayout != null &&
            WeiboLayout != null
            )
        {
            // Everything is hidden first, so each branch below only turns on what it needs.
            SocialConnectedLayout.SetActive(false);
            SocialDisconnectedLayout.SetActive(false);
            BenefitsVisibleLayout.SetActive(false);
            BenefitsHiddenLayout.SetActive(false);
            WeiboLayout.SetActive(false);

            // Weibo always shows the disconnected layout plus the Weibo panel, whatever the
            // connection state and A/B flags.
            if (SocialNetworkConfig.Network == SocialNetwork.Weibo)
            {
                SocialDisconnectedLayout.SetActive(true);
                WeiboLayout.SetActive(true);
            }
            else if (ServiceManager.SocialService.IsSocialConnected)
            {                
                // When connected and the logout button is hidden by A/B test, no social layout
                // shows at all.
                if (!GameConfig.instance.AbTests.HideMainMenuLogoutButton)
                {
                    SocialConnectedLayout.SetActive(true);
                }
            }
            else
            {
                if (!GameConfig.instance.AbTests.HideMainMenuConnectButton)
                {
                    SocialDisconnectedLayout.SetActive(true);
                    // the benefits layout is set to visible off of OR of
                    // the the visible and hidden split, then within that tree
                    // it chooses it's visibility by a differnet A/B test
                    if (!GameConfig.instance.AbTests.HideMainBenefitsButton)
                    {
                        BenefitsVisibleLayout.SetActive(true);
                    }
                    else
                    {
                        BenefitsHiddenLayout.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fired when the play button is pressed.
    /// Closes the menu and starts the game.
    /// </summary>
    public void OnPlayPressed()
    {
        // Guards against double taps starting the game twice. The flag is never cleared here.
        if (!_playPressed)
        {
            _playPressed = true;
            ProfileTimer.StartTimer("FirstLoad");

            ServiceManager.CRM.HideBadge();
            MenuManager.PopMenu("MainMenu", 0.05f);
            GameManager.StartGame();
        }
    }

    /// <summary>
    /// Starts the login procedure to connect with social networking.
    /// </summary>
    public void OnLoginPressed()
    {
        socialLogin(SocialReferenceType.MainMenu);
    }

    /// <summary>
    /// Attempt to login to Play Games services.
    /// </summary>
    public void OnPlatformLogin()
    {
        // Sign-in is attempted only with a network connection. Otherwise a no-connection warning
        // shows.
        if (DeviceManager.IsDeviceConnectedToNetwork)
        {
            ServiceManager.PlatformAchievement.SignIn();
        }
        else
        {
            MenuManager.ShowWarning(Localizer.Key("warning"), Localizer.Key("popup_no_connection_desc"));
        }
    }

    /// <summary>
    /// Handles back button behaviour.
    /// Triggers display of the quit warning message. Yes closes the application, no closes the popup.
    /// </summary>
    public void OnBackPressed()
    {
        // Repeated back presses don't stack quit warnings while one is already open.
        if (MenuManager.GetMenu("WarningPopup") == null)
        {
            MenuManager.ShowWarning(Localizer.Key("quit_app_title"), Localizer.Key("quit_app_body"),
                WarningController.ButtonCategories.ConfirmCancel, quitApplication, null);
        }
    }

    /// <summary>
    /// Closes the application when the quit warning is confirmed.
    /// </summary>
    void quitApplication()
    {
        Application.Quit();
    }

    /// <summary>
    /// Fired when the developer button is pressed. Loads the level select scene.
    /// </summary>
    public void OnDevPressed()
    {
        SoundManager.PlaySFX("button_press");
        SceneManager.LoadScene("LevelSelect");
    }

    /// <summary>
    /// Fired when the social connects to login in our social networks. Refreshes the menu layout.
    /// </summary>
    private void OnSocialConnectionUpdated()
    {
        RefreshLayout();
    }

    /// <summary>
    /// Fired when the platform achievement sign-in state changes. Refreshes the menu layout.
    /// </summary>
    /// <param name="status">Status.</param>
    private void OnPlatformAchievementUpdated(bool status)
    {
        RefreshLayout();
    }

    private void OnABTestsRefreshed()
    {
        RefreshLayout();
    }
}
