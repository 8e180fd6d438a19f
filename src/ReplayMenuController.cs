/*
 * Pre-replay popup for the selected level. Start does nothing unless a level is selected;
 * otherwise it sets up the UI layer and camera, hard-mode visuals, sounds, the header and the
 * level-type animal scene. It also picks a random booster offered for watching a video and chooses
 * the video or no-video button layout. A watched video marks the booster as earned, and retry
 * grants it before ResetLevel reloads the board, unless the level is a content event or the player
 * has no lives.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReplayMenuController : MonoBehaviour
{
    public Canvas MainCanvas;
    public EnvDialogSceneController DialogSceneController;
    public Text LevelHeaderText;
    public Text DescriptionText;

    private int _level;
    public ContentEventGuide MyContentEventGuide;
    public Button RetryButton;

    [Header("Booster Ad")]
    public GameObject VideoLayout;
    public GameObject VideoAvailableButton;
    public GameObject VideoCompleteButton;

    public GameObject NoVideoLayout;
    public Image VideoRewardIcon;
    /// <summary>
    /// Booster granted on retry after a watched video; None skips both the icon and the grant.
    /// </summary>
    private PregameItemType _videoPlayReward;
    /// <summary>
    /// Set only by OnAdComplete, and only when the video reports that it played.
    /// </summary>
    private bool _didWatchVideo;

    private void Start()
    {
        if (GameManager.SelectedLevel > 0)
        {
            Util.SetLayerAll(gameObject, LayerMask.NameToLayer("UI"));
            if (MainCanvas != null)
            {
                MainCanvas.worldCamera = CameraManager.GetUICamera();
            }
            _level = GameManager.SelectedLevel;

            HardModeAssets hardModeAssets = GetComponent<HardModeAssets>();
            if (hardModeAssets != null)
            {
                if (hardModeAssets.IsActive(_level))
                {
                    hardModeAssets.InitHardMode();
                    hardModeAssets.InitHardLevelIdleEffect();
                }
            }

            SoundManager.PlaySFX("popup_open");
            SoundManager.PlaySting("quitgame_stg", false, 0.0f);
            SoundManager.PlaySFX("VO_outoflives");
            if (LevelHeaderText != null)
            {
                // The "00" format pads to two digits, so level 7 shows as "07" while 123 stays
                // "123".
                LevelHeaderText.text = Localizer.Key("level_title_v0", _level.ToString("00"));
            }

            if (MyContentEventGuide != null)
            {
                MyContentEventGuide.Init(false, _level);
            }
            loadGameModeType();

            _videoPlayReward = ServiceManager.AdService.GetRandomPregameBoosterForLevel();

            // The race flag is forwarded to ToSpriteName when choosing the reward icon.
            bool gameModeRace = LevelConfig.GetLevelType(_level) == "race";
            if (VideoRewardIcon != null && _videoPlayReward != PregameItemType.None)
            {
                string spriteName = PregameItemUtils.ToSpriteName(_videoPlayReward, 1, gameModeRace);
                if (spriteName != null)
                {
                    VideoRewardIcon.sprite = GameResourceManager.instance.LoadSprite(spriteName);
                }
            }

            SetButtonLayout();
        }
    }

    public void CloseButtonPressed()
    {
        SoundManager.PlaySFX("popup_close");
        MenuManager.PopMenu(gameObject, GameConfig.instance.UI.FadeOutQuicklyAnimTime, true);
        ServiceManager.Analytics.AppPopupClicked("ReplayMenu", ClickType.close);
    }

    public void RetryButtonPressed()
    {
        if (RetryButton != null)
        {
            // Disabling the button first keeps repeated presses from running the branch below more
            // than once.
            RetryButton.interactable = false;
            SoundManager.PlaySFX("popup_close");
            // Content event levels only close the popup here, without resetting the level.
            if (GameManager.IsContentEventLevel(_level))
            {
                MenuManager.PopMenu(gameObject, GameConfig.instance.UI.FadeOutQuicklyAnimTime, true);
            }
            else if (GameManager.HasLivesToPlay() == false)
            {
                // push offer screen of some sort
                GameManager.ActionFSM.PushNext(new ActionOutOfLivesMenu(ResetLevel, null, false));
                // Out of lives: ResetLevel is handed to the out-of-lives action rather than called
                // here, and the popup closes over 0.25 s.
                MenuManager.PopMenu(gameObject, 0.25f, false);
            }
            else
            {
                // We are going to start a turn
                if (_didWatchVideo && _videoPlayReward != PregameItemType.None)
                {
                    // The reward is granted before ResetLevel, and only if a video finished and a
                    // booster was chosen; the item is created from the enum's name with a count of
                    // one.
                    RedeemableItem reward = RedeemableItem.Create(_videoPlayReward.ToString(), 1);
                    PlayerState.AddGameBonus(reward, ServiceManager.Analytics.GetIdForAdSource(AdSource.PREGAME));
                }
                ResetLevel();
                MenuManager.PopMenu(gameObject, 0.25f, false);
            }
            // Logged as a play click on every branch, including content events and out of lives.
            ServiceManager.Analytics.AppPopupClicked("ReplayMenu", ClickType.play);
        }
    }

    public void OnWatchVideoPressed()
    {
        ServiceManager.Analytics.AppItemClicked(ServiceManager.Analytics.GetIdForAdSource(AdSource.PREGAME));
        // Registered just before playing; OnAdComplete removes it on its first call, whether or
        // not the video played.
        ServiceManager.AdService.VideoPlayCompletedEvent.Register(OnAdComplete);
        ServiceManager.AdService.PlayPregameVideo();
    }

    private void SetButtonLayout()
    {
        if (_level > 0)
        {
            // The video layout needs at least one life and an available pregame ad; otherwise the
            // no-video layout shows and VideoCompleteButton is turned on.
            bool useVideoLayout = DeviceState.GetLives() > 0 && // has lives
                ServiceManager.AdService.CanShowPregameAd(_level); // and we can show video
            if (VideoLayout != null && VideoAvailableButton != null && VideoCompleteButton != null)
            {
                VideoLayout.SetActive(useVideoLayout);
                VideoAvailableButton.SetActive(useVideoLayout);
                VideoCompleteButton.SetActive(!useVideoLayout);
            }
            if (NoVideoLayout != null)
            {
                NoVideoLayout.SetActive(!useVideoLayout);
            }
        }
    }

    private void loadGameModeType()
    {
        if (_level > 0)
        {
            string type = LevelConfig.GetLevelType(_level);
            if (DialogSceneController != null)
            {
                // Subscribing before InitScene puts the handler in place for whenever the animal
                // finishes loading.
                DialogSceneController.LevelTypeAnimalLoadedEvent.Register(onLevelTypeAnimalLoaded);
                DialogSceneController.InitScene(type);
                switch (type)
                {
                    case "race":
                        // Delayed calls are tied to gameObject, so LeanTween.cancel(gameObject) in
                        // OnDestroy drops any that are still pending.
                        LeanTween.delayedCall(gameObject, 0.2f, () =>
                        {
                            SoundManager.PlaySFX("hare_happy");
                        });
                        break;
                    case "waffle":
                        SoundManager.PlaySFX("panda_lose", 0.2f);
                        break;
                    case "gold":
                        SoundManager.PlaySFX("penguin_lose", 0.2f);
                        break;
                    case "hippo":
                        LeanTween.delayedCall(gameObject, 0.2f, () =>
                        {
                            SoundManager.PlaySFX("frog_lose");
                        });
                        break;
                    case "pop":
                        SoundManager.PlaySFX("parakeet_fly");
                        LeanTween.delayedCall(gameObject, 0.2f, () =>
                        {
                            SoundManager.PlaySFX("parakeet_chirp");
                        });
                        LeanTween.delayedCall(gameObject, 1.4f, () =>
                        {
                            SoundManager.PlaySFX("parakeet_land");
                        });
                        break;
                    case "path":
                        SoundManager.PlaySFX("turtle_lose", 0.2f);
                        break;
                    // Other level types load their scene but play no sound.
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Static, so it can run as the out-of-lives callback after this popup is gone. It clears
    /// pending actions and shuts down the board, sets the replay flag and resets
    /// DesperationManager, then pushes a fresh board load.
    /// </summary>
    public static void ResetLevel()
    {
        GameManager.ClearActions();
        GameManager.ShutdownBoard(false);
        GameManager.IsReplay = true;
        DesperationManager.Reset();
        GameManager.ActionFSM.PushState(new ActionLoadBoardLevel(), true);
    }

    private void onLevelTypeAnimalLoaded(GameObject animal)
    {
        if (DialogSceneController != null)
        {
            // One-shot: the handler removes itself before revealing the scene.
            DialogSceneController.LevelTypeAnimalLoadedEvent.UnRegister(onLevelTypeAnimalLoaded);
            DialogSceneController.RevealScene();
        }
    }

	private void OnDestroy()
	{
        LeanTween.cancel(gameObject);
		if (DialogSceneController != null)
		{
			// Also removed here in case the popup is destroyed before the animal loads.
			DialogSceneController.LevelTypeAnimalLoadedEvent.UnRegister(onLevelTypeAnimalLoaded);
		}
	}

    private void OnAdComplete(bool videoPlayed)
    {
        // Unregistered first, so it runs once per registration even when the video did not play; a
        // skipped video leaves the buttons and _didWatchVideo unchanged.
        ServiceManager.AdService.VideoPlayCompletedEvent.UnRegister(OnAdComplete);
        if (videoPlayed)
        {
            if (VideoAvailableButton != null)
            {
                VideoAvailableButton.SetActive(false);
            }

            if (VideoCompleteButton != null)
            {
                VideoCompleteButton.SetActive(true);
            }

            _didWatchVideo = true;
        }
    }
}
