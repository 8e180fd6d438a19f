/*
 * Runs the safari park scene: it loads a park, shows the favorite-animal popup when an animal is
 * tapped, and plays a reward sequence in which a chest or gift box flies from the world onto the
 * screen and releases reward items. A reward moves through OpenRewardForUnlockingAnimal or
 * OpenRewardForProgressionEvent, then SpawnChest, AnimateChestFromWorldToUI, OpenChest and
 * ShowChestRewards. Each step after the first is started by a tween callback or a delayed call.
 * DismissRewards takes the sequence down again. Task purchase and unlock state sits in public
 * fields set by JustPurchasedAnyTask and JustUnlockedCheck and reset by ClearJustPurchased. Most
 * timed steps are LeanTween calls on this gameObject, which OnDestroy cancels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages safari park level scene.
/// </summary>
public class ParkController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null for code that reads it before this object's first Start
    /// runs.
    /// </summary>
    public static ParkController instance;

    public Canvas MainCanvas;
    public Animator MainAnim;
    public GameObject BlockerObject;
    public GameObject BottomMenu;
    public GameObject FavoritePanel;
    /// <summary>
    /// Backdrop behind the favorite popup. It is fully transparent after a normal tap and 40% black
    /// during the tutorial outro.
    /// </summary>
    public Image FavoriteBackPanel;
    public Button FavoriteButton;
    public GameObject FavoritedObject;
    public Button StoryButton;
    public Button HatButton;
    public AnimalIcon FavoriteIcon;
    public AnimalIcon FavoritedIcon;
    public GameObject FavoriteCheck;
    public GameObject FavoriteInfoPanel;
    public Text FavoriteInfoLabel;
    public RectTransform FavoriteInfoArrow;
    /// <summary>
    /// Turned on during the tutorial outro favorite flow and turned off again in favorite() once
    /// the tutorial choice is made.
    /// </summary>
    public CanvasRenderer NoClickArea;
    /// <summary>
    /// Shown one second after an interact starts and hidden at once when it ends; see
    /// SetPlayingInteract.
    /// </summary>
    public GameObject InteractCloseArea;

    /// <summary>
    /// Parent for the new-task popups that JustUnlockedCheck rebuilds.
    /// </summary>
    [Header("New Task Popup")]
    public Transform NewTaskParent;
    public GameObject NewTaskPrefab;
    /// <summary>
    /// Filled by AddAvailableTasks and emptied by ClearAvailableTasks.
    /// </summary>
    [HideInInspector]
    public List<string> TasksAvailableForPurchase = new List<string>();
    /// <summary>
    /// Set by JustPurchasedAnyTask and reset by ClearJustPurchased, which DismissRewards calls.
    /// </summary>
    [HideInInspector]
    public bool JustPurchasedTask = false;
    /// <summary>
    /// Replaced as a whole by each JustUnlockedCheck call. IsTaskJustUnlocked compares stage ids
    /// against it.
    /// </summary>
    [HideInInspector]
    public List<SafariNodeStageData> JustUnlockedStages = new List<SafariNodeStageData>();
    /// <summary>
    /// Grows with every IsTaskJustUnlocked call and is not cleared in this class, not even by
    /// ClearJustPurchased. A stage that is already in it stops counting as just unlocked.
    /// </summary>
    [HideInInspector]
    public List<SafariNodeStageData> StagesThatHaveBeenShown = new List<SafariNodeStageData>();
    [HideInInspector]
    public SafariNodeStageData JustPurchasedStage = null;
    /// <summary>
    /// When set, JustUnlockedCheck uses this node in place of the node passed to it.
    /// </summary>
    SafariNodeData _justPurchasedNode = null;
    [HideInInspector]
    public int JustPurchasedIndex = 0;
    /// <summary>
    /// Animal whose zoom interact SkipInteract cancels. It is set and cleared through
    /// SetPlayingInteract.
    /// </summary>
    private AnimalController _interactAnimal = null;
    /// <summary>
    /// Controllers for the popups under NewTaskParent. The list is cleared and refilled by
    /// JustUnlockedCheck.
    /// </summary>
    private List<NewTaskPopupController> _newTaskItems = new List<NewTaskPopupController>();

    [Header("Reward Screen")]
    public Canvas RewardCanvas;
    public GameObject RewardPrefab;
    public GameObject RewardGroup;
    public Image RewardTintOverlay;
    public GameObject ChestRewardPanel;
    public Button RewardCollectButton;
    /// <summary>
    /// ShowChestRewards picks one of these three arrays by reward count: one, two or three rewards.
    /// Each entry gives an on-screen target position and scale for the matching reward.
    /// </summary>
    public Transform[] Rewards1Locators;
    public Transform[] Rewards2Locators;
    public Transform[] Rewards3Locators;
    public GameObject RewardChestOffset;
    public GameObject RewardChestRoot; // reference to object to animate in
    public GameObject RewardChestFX; // to be triggered for animation
    public SafariGiftBoxController ParkAnimalGiftBox;
    /// <summary>
    /// Animator found inside a spawned chest. It stays disabled until OpenChest enables it and
    /// plays Chest_Open.
    /// </summary>
    private Animator _rewardChest;
    /// <summary>
    /// Chest instance made by AssetLoader.Spawn. It stays set until DismissRewards despawns it, so
    /// while it is set AnimateChestFromWorldToUI also looks for a trail effect on it.
    /// </summary>
    private GameObject _chestObject;
    /// <summary>
    /// Reward items created by ShowChestRewards. DismissRewards animates them out and destroys them
    /// after a delay.
    /// </summary>
    private List<SafariParkRewardController> _rewardItems = new List<SafariParkRewardController>();
    private const string _animRewards = "SafariChestRewardAnim"; // currently opens rewards screen only
    private const string _animRewardsOut = "SafariChestRewardOut"; // dismiss rewards popup
    private const string _animGiftProgress = "Progress_Box";
    private const string _animGiftOpen = "Open_Box";
    private const string _animGiftIdle = "Idle";
    /// <summary>
    /// Played on RewardChestRoot for spawned chests. The clip's length also delays the flight
    /// tweens.
    /// </summary>
    private const string REWARD_CHEST_INTRO = "RewardChest_Intro";
    /// <summary>
    /// Played on RewardChestRoot for the park gift box, which starts its flight with no delay.
    /// </summary>
    private const string REWARD_CHEST_JUMP = "RewardChest_Jump";
    /// <summary>
    /// Within this class its only other use is as the third argument of Util.Invoke in favorite().
    /// </summary>
    private const float REWARD_ITEM_SCALE = 0.75f;
    /// <summary>
    /// Duration of the tint fade-in and fade-out.
    /// </summary>
    private const float REWARD_TINT_FADE_DURATION = 0.5f;
    /// <summary>
    /// Delay before the tint fades in. DismissRewards also adds it to its cleanup wait.
    /// </summary>
    private const float REWARD_TINT_FADE_DELAY = 1.0f;
    private bool _isPlayingInteract = false;
    /// <summary>
    /// Null until the first LoadPark with a park name that resolves. Several methods do nothing
    /// while it is null.
    /// </summary>
    private SafariData _parkEntry = null;
    /// <summary>
    /// Compared against "animalGiraffe" when dismissal finishes, to decide whether
    /// SAFARI_UPGRADE_MENU_CLOSED is raised.
    /// </summary>
    private string _animalNameForReward = null;
    private string _animalSelected = null;
    /// <summary>
    /// Guards CloseFavorite and CloseFavoriteToSign, so HideFavorite runs once for each opening of
    /// the popup.
    /// </summary>
    private bool _isFavoriting = false;
    /// <summary>
    /// Overlay alpha as authored, read in Start. Fades multiply a 0–1 tween by it, so with an
    /// authored 0.6 a tween value of 0.5 gives alpha 0.3.
    /// </summary>
    private float _rewardTintValue = 0f;

    /// <summary>
    /// Initial start function.
    /// Sets the world space plane for UI buttons.
    /// </summary>
    void Start ()
    {
        // Publishes this controller for static access. A later Start on another instance replaces
        // it.
        instance = this;

        // Both canvases must be present. If either one is missing, neither camera is assigned.
        if(MainCanvas != null && RewardCanvas != null)
        {
            MainCanvas.worldCamera = CameraManager.GetUICamera(); // used for button raycasts
            RewardCanvas.worldCamera = CameraManager.GetCamera(); // used to reposition reward objects after open
        }

        // The alpha is read before the overlay is hidden, because FadeTint later overwrites the
        // color with full transparency.
        if(RewardTintOverlay != null)
        {
            RewardTintOverlay.gameObject.SetActive(false);
            _rewardTintValue = RewardTintOverlay.color.a;
        }
        

        // May enter directly because of previous crash, so load recommended default world
        if(_parkEntry == null && TrackManager.WorldIndex > -1)
        {
            // A WorldIndex of -1 means no world, so nothing loads. Any higher index is used
            // directly on WorldList and must be within its bounds.
            string parkName = SafariConfig.instance.WorldList[TrackManager.WorldIndex].Name;
            LoadPark(parkName, true);
        }
    }

    /// <summary>
    /// Trigger favorite animal popup when player clicks animal.
    /// </summary>
    /// <param name="animalName">Animal name to favorite.</param>
    public void AnimalTapped(string animalName)
    {
        // An empty name or a missing canvas or reward group makes the tap do nothing.
        if (!string.IsNullOrEmpty(animalName) && 
            MainCanvas != null && 
            RewardGroup != null)
        {
            // Bring up Favorite popup when no UI blocker is active
            if (MainCanvas.enabled && !RewardGroup.activeInHierarchy && 
                !TutorialManager.IsPlayingTutorial() && 
                !ChestRewardPanel.activeInHierarchy)
            {
                // Remembered so FavoritePressed knows which animal to save.
                _animalSelected = animalName;
                _isFavoriting = true;
                if (FavoriteBackPanel != null)
                {
                    // Transparent backdrop for normal taps. The tutorial branch below uses 40%
                    // black instead.
                    FavoriteBackPanel.color = new Color(0f, 0f, 0f, 0f);
                }
                if (FavoriteIcon != null)
                {
                    FavoriteIcon.Init(_animalSelected, false);
                    // Pulses the icon to 1.2 times its size over 0.2 seconds, ping-ponging twice
                    // so it grows and settles back once.
                    LeanTween.scale(FavoriteIcon.gameObject, Vector3.one * 1.2f, 0.2f).setRepeat(2).setLoopPingPong();
                }

                if (GameConfig.instance.Mode.CardsEnabled)
                {
                    string favorite = PlayerState.GetFavoriteCreature();
                    if (FavoritedObject != null && FavoriteButton != null)
                    {
                        // The heart button shows only when this animal is not already the
                        // favorite; otherwise the favorited marker shows.
                        bool isFavorited = favorite.Equals(animalName);
                        FavoriteButton.gameObject.SetActive(!isFavorited);
                        FavoritedObject.SetActive(isFavorited);
                    }

                    // Story and hat look active when the card tutorial has begun or the player's
                    // highest completed level meets the animal level requirement. Otherwise they
                    // are dimmed to 40% alpha but stay interactable.
                    bool areExtraButtonsEnabled = PlayerState.GetCardTutorialStep() > 0 || PlayerState.MaxLevelCompleted >= GameConfig.instance.AnimalLevel.LevelRequirement;
                    if (StoryButton != null && HatButton != null)
                    {
                        StoryButton.interactable = true;
                        HatButton.interactable = true;
                        if (areExtraButtonsEnabled)
                        {
                            StoryButton.image.color = Color.white;
                            HatButton.image.color = Color.white;
                        }
                        else
                        {
                            StoryButton.image.color = new Color(1, 1, 1, 0.4f);
                            HatButton.image.color = new Color(1, 1, 1, 0.4f);
                        }
                    }
                }
                else
                {
                    string favorite = PlayerState.GetFavoriteCreature();
                    if (FavoritedObject != null && FavoriteButton != null)
                    {
                        bool isFavorited = favorite.Equals(animalName);
                        FavoriteButton.gameObject.SetActive(!isFavorited);
                        FavoritedObject.SetActive(isFavorited);
                    }

                    // Hide side buttons when cards are disabled
                    if (StoryButton != null && HatButton != null)
                    {
                        // Without cards the side buttons are hidden entirely rather than dimmed.
                        StoryButton.gameObject.SetActive(false);
                        HatButton.gameObject.SetActive(false);
                    }
                }

                // If already on screen, vibrate briefly
                if (FavoritePanel != null)
                {
                    // A panel that is already open gets a short squash so the repeat tap is
                    // visible. The SetActive call below then changes nothing.
                    if(FavoritePanel.activeInHierarchy)
                    {
                        LeanTween.scale(FavoritePanel, new Vector3(1.1f, 1.05f, 1f), 0.1f).setRepeat(2).setLoopPingPong();
                    }

                    FavoritePanel.SetActive(true);
                }
            }
            else if (TutorialManager.IsPlayingSafariOutro(true))
            {
                // Reached when the normal popup conditions fail but the safari outro tutorial is
                // playing. The no-click layer blocks other input until favorite() hides it.
                NoClickArea.gameObject.SetActive(true);
                _animalSelected = animalName;
                _isFavoriting = true;
                if (FavoriteBackPanel != null)
                {
                    FavoriteBackPanel.color = new Color(0f, 0f, 0f, 0.4f);
                }

                // Delay relative to MoveCameraPosition and MoveCameraToOrigin
                LeanTween.delayedCall(gameObject, 0.1f, () =>
                {
                    if (StoryButton != null && HatButton != null)
                    {
                        // The tutorial only allows the heart, so story and hat are disabled here.
                        StoryButton.interactable = false;
                        HatButton.interactable = false;
                    }

                    // Show main panel
                    if (FavoritePanel != null) 
                    { 
                        FavoritePanel.SetActive(true); 
                    }

                    // Resume tutorial
                    if (TutorialManager.IsPlayingTutorial())
                    { 
                        // The tutorial continues only after the panel is visible, so its next step
                        // finds the popup on screen.
                        TutorialManager.instance.ContinueSafariTutorial(0f, true); 
                    }
                });
            }
        }
    }

    /// <summary>
    /// Event triggered when heart button clicked in favorite popup.
    /// </summary>
    public void FavoritePressed()
    {
        // A press with no recorded animal is ignored.
        if (!string.IsNullOrEmpty(_animalSelected))
        {
            favorite();
        }
    }

    /// <summary>
    /// Save player final favorite preference and close popup.
    /// </summary>
    private void favorite()
    {
        if (!string.IsNullOrEmpty(_animalSelected))
        {
            // Plays the sound, saves the choice and reports it to analytics before any tutorial or
            // UI changes.
            SoundManager.PlaySFX("favorite_animal");
            PlayerState.FavoriteCreature(_animalSelected);
            ServiceManager.Analytics.SafariParkInteract(SafariParkInteraction.Select, _animalSelected);

            // In the tutorial, picking a favorite ends the intro section. The camera is unlocked,
            // the WORLD state is pushed, the no-click layer is hidden, five intro steps are marked
            // complete, and only then does the tutorial continue.
            if (TutorialManager.IsPlayingTutorial())
            {
                CameraManager.Lock(false);
                GameManager.ActionFSM.PushState(new ActionSetGameState(GameState.WORLD), true);
                NoClickArea.gameObject.SetActive(false);
                PlayerState.TutorialCompleted("GameIntro-18", true);
                PlayerState.TutorialCompleted("GameIntro-20", true);
                PlayerState.TutorialCompleted("GameIntro-12", true);
                PlayerState.TutorialCompleted("GameIntro-12-2", true);
                PlayerState.TutorialCompleted("GameIntro-17", true);
                TutorialManager.instance.ContinueSafariTutorial(0f, true);
            }

            // The heart is swapped for the favorited marker at once, before the delayed close.
            if (FavoritedObject != null && FavoriteButton != null)
            {
                FavoriteButton.gameObject.SetActive(false);
                FavoritedObject.SetActive(true);
            }

            if (FavoriteCheck != null)
            {
                // The check mark starts at zero scale and pops to full size with an overshoot over
                // 0.5 seconds.
                FavoriteCheck.transform.localScale = Vector3.zero;
                LeanTween.scale(FavoriteCheck, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
            }

            // The close is scheduled rather than done now, so the check animation can be seen.
            // OnDestroy cancels it through Util.CancelInvoke.
            Util.Invoke(this, CloseFavorite, ParkController.REWARD_ITEM_SCALE);
        }
    }

    /// <summary>
    /// Event triggered when dimmer clicked in favorite popup.
    /// </summary>
    public void CloseFavoritePressed()
    {
        // Tapping the dimmer does nothing during a tutorial, which keeps the player from closing
        // the popup before choosing.
        if(!TutorialManager.IsPlayingTutorial()) // prevent tutorial skip
        {
            CloseFavorite();
        }
    }

    /// <summary>
    /// Same guard and effect as CloseFavorite: it clears the flag and hides the popup only if it is
    /// open.
    /// </summary>
    public void CloseFavoriteToSign()
    {
        if (_isFavoriting)
        {
            _isFavoriting = false;
            HideFavorite();
        }
    }

    /// <summary>
    /// Hide favorite popup.
    /// </summary>
    public void CloseFavorite()
    {
        // The flag makes repeated close calls harmless. Only the first one after an opening
        // reaches HideFavorite.
        if (_isFavoriting)
        {
            _isFavoriting = false;
            HideFavorite();
        }
    }

    /// <summary>
    /// Close and clean up favorite state variables and animation helpers.
    /// </summary>
    private void HideFavorite()
    {
        if (FavoriteInfoPanel != null)
        {
            // Pending tweens on the info panel are cancelled before it is hidden, so none play on
            // a hidden object.
            LeanTween.cancel(FavoriteInfoPanel);
            FavoriteInfoPanel.SetActive(false);
        }

        if (FavoritePanel != null)
        {
            FavoritePanel.SetActive(false);
        }
    }

    /// <summary>
    /// Called by load trigger after completing loading animation.
    /// </summary>
    /// <param name="parkName">Park world name.</param>
    /// <param name="fromMap">Optional variable switching load mode configuration.</param>
    public void LoadPark(string parkName, bool fromMap = false)
    {
        // A name that doesn't resolve, or the park that is already loaded, leaves everything
        // unchanged. Loading the same park twice is therefore a no-op.
        SafariData parkEntry = SafariConfig.instance.GetParkDataFromName(parkName);

        if (parkEntry != null && parkEntry != _parkEntry)
        {
            // When switching between parks, fromMap is ignored and false is passed to
            // SafariManager.
            if(_parkEntry != null)
            {
                // If coming from one park to another, remove previous and trigger loading mode
                _parkEntry = parkEntry;
                // The old park is unloaded before the new one loads, so the two never coexist.
                SafariManager.UnloadPark(SafariParkLoadType.SAFARI_PARK);
                LoadParkData();
                SafariManager.LoadPark(parkEntry, SafariParkLoadType.SAFARI_PARK, false);
            }
            else
            {
                // Otherwise, simply trigger park loading
                _parkEntry = parkEntry;
                // The first load also unloads first, clearing any park already present.
                SafariManager.UnloadPark(SafariParkLoadType.SAFARI_PARK); // ensures collider removal on race
                LoadParkData();
                SafariManager.LoadPark(parkEntry, SafariParkLoadType.SAFARI_PARK, fromMap);
            }
        }
    }
    
    private void LoadParkData()
    {
        if (_parkEntry != null)
        {
            // A locked park is neither stored as the last loaded park nor used to move the player.
            bool isLocked = !_parkEntry.IsUnlocked();
            if (!isLocked)
            {
                PlayerState.SetLastSafariParkLoaded(_parkEntry.Name);
                // The player is teleported to their highest completed level only when it equals
                // TrackManager.LastLevel and the newly set park is not complete.
                if (PlayerState.MaxLevelCompleted == TrackManager.LastLevel && 
                    !IsCurrentParkComplete() && PlayerManager.LocalPlayer != null)
                {
                    PlayerManager.LocalPlayer.TeleportTo(PlayerState.MaxLevelCompleted);
                }
            }
        }
    }

    /// <summary>
    /// Move controller to position and look at argument rotation. Used when animal clicked.
    /// </summary>
    /// <param name="position">Camera world position target.</param>
    /// <param name="rotation">Camera world rotation (euler) target.</param>
    /// <param name="duration">Total camera movement time.</param>
    /// <param name="delay">Delay from calling function before start.</param>
    public void MoveCameraPosition(Vector3 position, Quaternion rotation, 
        float duration, float delay)
    {
        // Hide events while in favorite mode.
        WorldEventManager.TriggerEvent(WorldEventType.FOCUS_ANIMAL, true);

        // Raises FOCUS_ANIMAL true before moving. The matching false is raised only by
        // MoveCameraToOrigin once its move-out finishes.
        CameraManager.MoveTo(position, rotation, duration);
    }

    /// <summary>
    /// Move controller back to origin. Used when animal view closed.
    /// </summary>
    /// <param name="duration">Total camera movement time.</param>
    /// <param name="delay">Amount of delay seconds after function called to begin.</param>
    public void MoveCameraToOrigin(float duration, float delay, System.Action cb = null)
    {
        // With no park loaded, the camera stays put and cb is never called.
        if (_parkEntry != null)
        {
            // The focus-off event and the callback run only after the eased move-out completes, in
            // that order.
            CameraManager.MoveOut(duration, () => {
                WorldEventManager.TriggerEvent(WorldEventType.FOCUS_ANIMAL, false);

                if(cb != null)
                {
                    cb();
                }
            }, LeanTweenType.easeInOutCubic);
        }
    }

    /// <summary>
    /// Open animal ready reward asset and trigger animations after delay.
    /// </summary>
    /// <param name="animalName">Animal selected by user for reward display text.</param>
    public void OpenRewardForUnlockingAnimal(string animalName, Vector3 animalPosition)
    {
        // Nothing happens with no park loaded, not even ClearRewardScreen.
        if (_parkEntry != null)
        {
            _animalNameForReward = animalName;
            // The reward and its display container are both looked up by the animal name. Both
            // must exist and the reward must be available before any animation plays.
            ParkReward reward = new ParkReward(animalName);
            RewardContainer container = RewardContainer.GetReward(animalName);

            // Use chest within emitter
            if (container != null && reward != null && reward.IsAvailable)
            {
                // Because redemption happens first, the chest sequence only shows rewards already
                // granted.
                reward.Redeem(); // immediately give reward rather than through UI
                
                // Notify UI helpers
                WorldEventManager.TriggerEvent(WorldEventType.SAFARI_REWARDS_OPEN);

                if (MainAnim != null)
                {
                    MainAnim.Play(_animRewards);
                }

                // The tint starts after a 1 second delay and takes 0.5 seconds to reach the
                // overlay's authored alpha.
                FadeTint(REWARD_TINT_FADE_DURATION, REWARD_TINT_FADE_DELAY);

                if (RewardGroup != null)
                {
                    RewardGroup.SetActive(true);
                }

                if (RewardCollectButton != null)
                {
                    RewardCollectButton.interactable = true;
                }

                if (BlockerObject != null)
                {
                    BlockerObject.gameObject.SetActive(false);
                }

                SoundManager.PlaySFX("present_animal");
                // The name "SafariAnimalGiftBox" makes SpawnChest use the gift box already in the
                // scene, starting at the animal's position with no rotation.
                SpawnChest("SafariAnimalGiftBox", container.Items, animalPosition, Quaternion.identity);

            }
            else
            {
                // With no reward, ClearRewardScreen raises the dismissed and closed events so
                // listeners waiting on the reward screen can go on.
                ClearRewardScreen();
            }
        }
    }

    /// <summary>
    /// Spawn animated chest and calculate rewards to display.
    /// </summary>
    /// <param name="rewards">List of rewards to display.</param>
    /// <param name="position">World space start position for chest animation.</param>
    /// <param name="rotation">World space start rotation for chest animation.</param>
    public void OpenRewardForProgressionEvent(List<SerializedRedeemableItem> rewards, 
        Vector3 position, Quaternion rotation, string chestName)
    {
        // Notify UI helpers
        WorldEventManager.TriggerEvent(WorldEventType.SAFARI_REWARDS_OPEN);

        // Sets up the same UI as the animal path but redeems nothing itself and needs no loaded
        // park. It shows the rewards the caller passes in.
        if (MainAnim != null)
        {
            MainAnim.Play(_animRewards);
        }

        FadeTint(REWARD_TINT_FADE_DURATION, REWARD_TINT_FADE_DELAY);

        if (RewardGroup != null)
        {
            RewardGroup.SetActive(true);
        }

        if (RewardCollectButton != null)
        {
            RewardCollectButton.interactable = true;
        }

        if (BlockerObject != null)
        {
            BlockerObject.gameObject.SetActive(false);
        }

        SoundManager.PlaySFX("present_animal");
        SpawnChest(chestName, rewards, position, rotation);
    }

    /// <summary>
    /// Triggers black half transparent overlay fading in
    /// so players can see the rewards better.
    /// </summary>
    /// <param name="duration"></param>
    /// <param name="delay"></param>
    private void FadeTint(float duration, float delay)
    {
        if (RewardTintOverlay != null)
        {
            // The overlay is turned on and made fully transparent before the delay, so it never
            // shows at full alpha while waiting.
            RewardTintOverlay.gameObject.SetActive(true);
            RewardTintOverlay.color = new Color(0f, 0f, 0f, 0f);

            // Tweens 0 to 1 and multiplies by _rewardTintValue, so the overlay ends at its
            // authored alpha.
            LeanTween.value(gameObject, 0f, 1f, duration)
                .setOnUpdate((float value) =>
                {
                    if (RewardTintOverlay != null)
                    {
                        RewardTintOverlay.color = new Color(0f, 0f, 0f, value * _rewardTintValue);
                    }
                })
                .setEase(LeanTweenType.easeInOutQuad)
                .setDelay(delay);
        }
    }

    /// <summary>
    /// Spawns chest type specified with rewards, and animates to UI offset.
    /// </summary>
    /// <param name="chestName">Asset name.</param>
    /// <param name="rewards">Reward data.</param>
    /// <param name="position">Start position in world space.</param>
    /// <param name="rotation">Initial rotation.</param>
    private void SpawnChest(string chestName, List<SerializedRedeemableItem> rewards,
        Vector3 position, Quaternion rotation)
    {
        // Use world object for safari gift rewards instead
        if (chestName == "SafariAnimalGiftBox")
        {
            // The scene's gift box is reset to idle and shown. A start scale of 0 is then passed,
            // so the root grows from nothing to its resting scale.
            if(ParkAnimalGiftBox != null)
            {
                ParkAnimalGiftBox.Idle();
                ParkAnimalGiftBox.gameObject.SetActive(true);
            }

            AnimateChestFromWorldToUI(rewards, REWARD_CHEST_JUMP, position, 
                rotation, 0f, true);
        }
        else
        {
            // The spawn is asynchronous. Before using the chest, the callback checks that this
            // controller still exists and the chest anchors are set.
            AssetLoader.Spawn<AssetLoader>(gameObject, chestName, (GameObject chestObj) =>
            {
                if (chestObj != null && this != null &&
                    RewardChestRoot != null && RewardChestOffset != null)
                {
                    _chestObject = chestObj;
                    _rewardChest = chestObj.GetComponentInChildren<Animator>();
                    
                    // Disable by default - animator controlled via UI after jump
                    if (_rewardChest != null)
                    {
                        // Disabled so the chest doesn't animate on its own while flying. OpenChest
                        // turns it back on.
                        _rewardChest.enabled = false;
                    }

                    // Attached to the offset anchor with a zeroed local pose, so the chest moves
                    // with RewardChestRoot.
                    _chestObject.transform.SetParent(RewardChestOffset.transform);
                    _chestObject.transform.localPosition = Vector3.zero;
                    _chestObject.transform.localRotation = Quaternion.identity;
                    // The prefab's own x scale is read before the size change below. It becomes
                    // the root's start-scale multiplier.
                    float scale = _chestObject.transform.localScale.x;
                    
                    // Scale chest smaller for lower tier to match animations
                    if (chestName == "PfChestHigh.prefab")
                    {
                        _chestObject.transform.localScale = Vector3.one * 0.8f;
                    }
                    else if (chestName == "PfChestMedium.prefab")
                    {
                        _chestObject.transform.localScale = Vector3.one * 0.9f;
                    }
                    else
                    {
                        _chestObject.transform.localScale = Vector3.one * 1.1f;
                    }
                    
                    Util.SetLayerAll(_chestObject, LayerMask.NameToLayer("World"));
                    RewardChestRoot.gameObject.SetActive(true);
                    AnimateChestFromWorldToUI(rewards, REWARD_CHEST_INTRO, position,
                        rotation, scale, false);
                }
            });
        }
    }

    /// <summary>
    /// Play after spawning chest to animate from 3D world into 2D screen
    /// space for UI.
    /// </summary>
    /// <param name="rewards">Rewards to show after finishing.</param>
    /// <param name="animationName">Name of animation to trigger in chest.</param>
    /// <param name="startPosition">Position chest spawned from in world.</param>
    /// <param name="startRotation">Rotation chest spawned from in world.</param>
    /// <param name="startScale">Scale chest spawned from in world.</param>
    /// <param name="parkChest">Optional variable switching chest intro animation style.</param>
    private void AnimateChestFromWorldToUI(List<SerializedRedeemableItem> rewards, 
        string animationName, Vector3 startPosition, Quaternion startRotation, 
        float startScale, bool parkChest = false)
    {
        // Null rewards or a missing root leave the chest in place, so it never flies or opens.
        if (RewardChestRoot != null && rewards != null)
        {
            RewardChestRoot.gameObject.SetActive(true);
            // The root's resting pose in the scene is read first and used as the on-screen
            // destination. The root is then moved to the world start pose.
            Vector3 endPos = RewardChestRoot.transform.position;
            float endScale = RewardChestRoot.transform.localScale.x;
            Quaternion endRotation = RewardChestRoot.transform.rotation;
            RewardChestRoot.transform.position = startPosition;
            RewardChestRoot.transform.rotation = startRotation;
            // Scales relative to the current scale. A root at 1 with start scale 0 starts
            // invisible; a prefab x scale of 2 starts it at 2. It tweens back to endScale either
            // way.
            RewardChestRoot.transform.localScale = (RewardChestRoot.transform.localScale * startScale);

            Animator chestAnimator = RewardChestRoot.GetComponent<Animator>();
            float jumpOffsetTime = 0;
            float trailOffsetTime = 0;
            AnimationClip clip;

            // For spawned chests the rotate, scale and move tweens wait for the intro clip's
            // length. The park gift box leaves this at 0 and starts at once.
            if(!parkChest && chestAnimator != null)
            {
                clip = Util.GetAnimationClipFromAnimator(chestAnimator, REWARD_CHEST_INTRO);
                if(clip != null)
                {
                    jumpOffsetTime = clip.length;
                }

                clip = Util.GetAnimationClipFromAnimator(chestAnimator, REWARD_CHEST_JUMP);
                if(clip != null)
                {
                    trailOffsetTime = clip.length;
                }
            }

            EffectController chestTrail = null;

            // Attach Particles via VFX Manager
            if (_chestObject != null)
            {
                // A trail needs a CardChestController on the spawned chest. An unlisted ChestType
                // falls back to the low-tier trail.
                CardChestController cardChestController = _chestObject.GetComponent<CardChestController>();
                
                if(cardChestController != null)
                {
                    switch (cardChestController.ChestType)
                    {
                        case ChestType.ChestLowTier:
                            chestTrail = ParticleManager.instance.CreateEffect(ParticleManager.instance.TreasureChestLowTrailEffect, _chestObject.transform.position);
                            break;
                        case ChestType.ChestMediumTier:
                            chestTrail = ParticleManager.instance.CreateEffect(ParticleManager.instance.TreasureChestMediumTrailEffect, _chestObject.transform.position);
                            break;
                        case ChestType.ChestHighTier:
                            chestTrail = ParticleManager.instance.CreateEffect(ParticleManager.instance.TreasureChestHighTrailEffect, _chestObject.transform.position);
                            break;
                        default:
                            chestTrail = ParticleManager.instance.CreateEffect(ParticleManager.instance.TreasureChestLowTrailEffect, _chestObject.transform.position);
                            break;
                    }
                }

                // Not Chest type, do not display trail
                if (chestTrail != null)
                {
                    // Parented so the trail follows the chest during the flight.
                    chestTrail.transform.SetParent(_chestObject.transform);
                }
            }

            if (chestAnimator != null)
            {
                chestAnimator.Play(animationName);
            }

            // All three tweens share the same 1 second duration and delay. Only the move carries
            // the completion step, which adds half-scale dust at the landing spot, stops the trail
            // and opens the chest.
            float jumpDuration = 1.0f;
            LeanTween.rotate(RewardChestRoot, endRotation.eulerAngles, jumpDuration)
                .setDelay(jumpOffsetTime);
            LeanTween.scale(RewardChestRoot, Vector3.one * endScale, jumpDuration)
                .setDelay(jumpOffsetTime);
            LeanTween.move(RewardChestRoot, endPos, jumpDuration)
                .setOnComplete(() =>
                {
                    EffectController dust = ParticleManager.instance.CreateEffect(ParticleManager.instance.SafariGiftBoxDustEffect,
                        endPos);

                    if(dust != null)
                    {
                        dust.transform.localScale *= 0.5f;
                    }

                    if(chestTrail != null)
                    {
                        chestTrail.StopEffect();
                    }

                    OpenChest(rewards, parkChest);
                })
                .setDelay(jumpOffsetTime)
                .setEase(LeanTweenType.easeOutSine);
        }
    }

    /// <summary>
    /// After chest animates into screen space view, trigger opening animations.
    /// </summary>
    /// <param name="rewards">Rewards to grant player once opened.</param>
    /// <param name="parkChest">Optional variable switching chest animation style.</param>
    private void OpenChest(List<SerializedRedeemableItem> rewards, bool parkChest)
    {
        if (RewardChestRoot != null)
        {
            // Opening starts 0.2 seconds after landing. Rewards appear after a further 0.3 plus
            // 0.4 seconds, so 0.9 seconds after landing in total.
            float punchTimeOffset = 0.2f;
            LeanTween.delayedCall(gameObject, punchTimeOffset, () =>
            {
                if (RewardChestRoot != null)
                {
                    // Spawned chests play Chest_Open on their re-enabled animator. The park path
                    // asks the gift box to open instead.
                    if(!parkChest)
                    {
                        if (_rewardChest != null)
                        {
                            _rewardChest.enabled = true;
                            _rewardChest.Play("Chest_Open");
                        }
                    }
                    else
                    {
                        if(ParkAnimalGiftBox != null)
                        {
                            ParkAnimalGiftBox.OpenBox();
                        }
                    }

                    LeanTween.delayedCall(gameObject, 0.3f, () =>
                    {
                        if (RewardChestRoot != null)
                        {
                            // This last delay is tied to RewardChestRoot rather than this
                            // gameObject, so LeanTween.cancel(gameObject) leaves it running.
                            // OnDestroy cancels it separately.
                            LeanTween.delayedCall(RewardChestRoot, 0.4f, () =>
                            {
                                if (RewardChestFX != null)
                                {
                                    RewardChestFX.SetActive(true);
                                }

                                // Show rewards after animation is complete
                                if (rewards != null)
                                {
                                    ShowChestRewards(rewards, parkChest);
                                }
                            });
                        }
                    });
                }
            });
        }
    }


    /// <summary>
    /// Show rewards from chest in a scaled in side list bumping off screen.
    /// </summary>
    /// <param name="rewards">Rewards to generate.</param>
    /// <param name="parkChest">Optional variable to specify pause entry animation length.</param>
    private void ShowChestRewards(List<SerializedRedeemableItem> rewards, bool parkChest = false)
    {
        if(RewardGroup != null && RewardPrefab != null)
        {
            // Stays empty for any count other than 1, 2 or 3. In that case an error is logged and
            // every item then takes the locator-mismatch branch.
            Transform[] locators = new Transform[0];
            int count = rewards.Count;

            // Set how many spaces in "RewardGroup" to chose from
            switch(count)
            {
                case(1):
                    locators = Rewards1Locators;
                    break;
                case(2):
                    locators = Rewards2Locators;
                    break;
                case(3):
                    locators = Rewards3Locators;
                    break;
                default:
                    Log.Error(this, "Invalid number of rewards");
                    break;
            }

            for (int i = 0; i < rewards.Count; i++)
            {
                // Each reward gets its own instance under RewardGroup. Only items with a
                // controller and a valid RedeemableItem are tracked for dismissal.
                GameObject rewardItemObject = Instantiate(RewardPrefab);
                if (rewardItemObject != null)
                {
                    SafariParkRewardController rewardController = rewardItemObject.GetComponent<SafariParkRewardController>();
                    if (rewardController != null)
                    {
                        rewardController.gameObject.transform.SetParent(RewardGroup.transform);
                        RedeemableItem item = RedeemableItem.Create(rewards[i]);
                        if (item != null)
                        {
                            // Calculate display info based on rewards
                            Sprite rewardSprite = item.GetRewardSprite();
                            string rewardAmount = item.Amount.ToString();

                            // Customize amounts for those that need changing
                            if (item is UnlimitedLivesItem)
                            {
                                // Unlimited lives amounts are treated as minutes. Whole hours
                                // become text: 120 shows "2" with the plural key and 60 shows "1"
                                // with the singular. Amounts such as 90 keep the number plus the
                                // item's localization.
                                if (item.Amount % 60 == 0)
                                {
                                    int hourCount = item.Amount / 60;
                                    if (hourCount > 1)
                                    {
                                        rewardAmount = hourCount + " " + Localizer.Key("hours");
                                    }
                                    else
                                    {
                                        rewardAmount = hourCount + " " + Localizer.Key("hour");
                                    }
                                }
                                else
                                {
                                    rewardAmount += item.GetLocalization();
                                }
                            }

                            // Animate each reward > 1s after chest
                            float offsetTime = 1 + (i * 0.4f);

                            // Animate from chest into screen space to view
                            if (i < locators.Length)
                            {
                                if (locators[i] != null)
                                {
                                    Vector3 chestStartPos = Vector3.zero;

                                    // The flight starts at the gift box or the chest animator,
                                    // whichever path is in use. If that object is missing it
                                    // starts at the world origin.
                                    if (parkChest)
                                    {
                                        if(ParkAnimalGiftBox != null)
                                        {
                                            chestStartPos = ParkAnimalGiftBox.transform.position;
                                        }
                                    }
                                    else
                                    {
                                        if(_rewardChest != null)
                                        {
                                            chestStartPos = _rewardChest.transform.position;
                                        }
                                    }

                                    rewardController.transform.localRotation = Quaternion.identity;
                                    Vector3 localScaleLocator = locators[i].localScale;
                                    Vector3 locatorPos = locators[i].position;
                                    Camera UICamera = CameraManager.GetUICamera();
                                    Camera UI3DCamera = CameraManager.GetCamera();

                                    if(UICamera != null && UI3DCamera != null)
                                    {
                                        // The locator's screen point is found through the UI
                                        // camera, then turned back into world space through the 3D
                                        // camera at the reward canvas distance. The item lands
                                        // where the locator appears on screen.
                                        Vector3 screenPos = UICamera.WorldToScreenPoint(locatorPos);
                                        screenPos.z = RewardCanvas.planeDistance; // bounces off screen

                                        Vector3 localPos = UI3DCamera.ScreenToWorldPoint(screenPos);
                                        Vector3 targetPos = localPos;

                                        // The item starts at zero scale. The locator's scale is
                                        // passed along with the sprite, text, start, target and
                                        // delay.
                                        rewardController.transform.localScale = Vector3.zero;
                                        rewardController.AnimateReward(rewardSprite, rewardAmount,
                                            chestStartPos, targetPos, localScaleLocator, offsetTime);
                                    }
                                }
                            }
                            else
                            {
                                Log.Error(this, "Locator array length doesn't match rewards count");
                            }

                            _rewardItems.Add(rewardController);
                        }
                    }
                }
            }
        }
    }

    public bool IsTaskJustUnlocked(SafariNodeStageData stage)
    {
        // True only when a just-unlocked stage has the same StageId and that entry is not yet in
        // StagesThatHaveBeenShown.
        bool isTaskJustUnlocked = false;
        if (JustUnlockedStages != null && StagesThatHaveBeenShown != null && stage != null)
        {
            for (int i = 0; i < JustUnlockedStages.Count; i++)
            {
                if (JustUnlockedStages[i].StageId == stage.StageId && !StagesThatHaveBeenShown.Contains(JustUnlockedStages[i]))
                {
                    isTaskJustUnlocked = true;
                }
            }
        }

        // The argument is recorded on every call, whatever the result, including when it is null.
        StagesThatHaveBeenShown.Add(stage); // prevent dupes + spamming
        return isTaskJustUnlocked;
    }

    /// <summary>
    /// Play outro animation for chest prefab.
    /// </summary>
    public void DismissRewards()
    {
        // Notify UI helpers
        WorldEventManager.TriggerEvent(WorldEventType.SAFARI_REWARDS_DISMISSED);
        // Dismissed and upgrade-complete are raised before any UI changes. The menu-closed event
        // waits for the delayed cleanup.
        WorldEventManager.TriggerEvent(WorldEventType.SAFARI_UPGRADE_COMPLETE);

        if (MainAnim != null)
        {
            MainAnim.Play(_animRewardsOut);
        }

        SoundManager.PlaySFX("main_menu_play");

        if (RewardTintOverlay)
        {
            // Fades from full to zero over 0.5 seconds with no delay, then hides the overlay.
            LeanTween.value(gameObject, 1f, 0f, REWARD_TINT_FADE_DURATION)
                .setOnUpdate((float value) =>
                {
                    if (RewardTintOverlay != null)
                    {
                        RewardTintOverlay.color = new Color(0f, 0f, 0f, value * _rewardTintValue);
                    }
                })
                .setOnComplete(() =>
                {
                    if (RewardTintOverlay != null)
                    {
                        RewardTintOverlay.gameObject.SetActive(false);
                    }
                })
                .setEase(LeanTweenType.easeInOutQuad);
        }

        if (BlockerObject != null)
        {
            BlockerObject.gameObject.SetActive(false);
        }
        
        // Items leave 0.1 seconds apart. With three items the delays are 0, 0.1 and 0.2, and
        // maxDelayTime ends at 0.3.
        float maxDelayTime = 0;
        if (_rewardItems != null)
        {            
            // Animate chest out in offset with particle effects
            foreach (SafariParkRewardController item in _rewardItems)
            {
                item.DismissReward(maxDelayTime, 0.3f);
                ParticleManager.instance.CreateEffect(ParticleManager.instance.SafariParkRewardDismissEffect,
                    item.transform.position);
                maxDelayTime += 0.1f;
            }
        }

        if (RewardCollectButton != null)
        {
            RewardCollectButton.interactable = false;
        }

        // The chest root, gift box and chest effects are hidden at once, while the reward items
        // keep animating out.
        if (RewardChestRoot != null)
        {
            RewardChestRoot.SetActive(false);
        }

        // Deactivate offscreen safari chest animation
        if(ParkAnimalGiftBox != null)
        {
            ParkAnimalGiftBox.gameObject.SetActive(false);
        }

        if (RewardChestFX != null)
        {
            RewardChestFX.SetActive(false);
        }

        if(_chestObject != null)
        {
            // Despawned through AssetLoader, which made it, and cleared so later sequences don't
            // reuse it.
            AssetLoader.Despawn(gameObject, _chestObject);
            _chestObject = null;
        }

        // For Tutorial Flag Purposes Only
        ClearJustPurchased();

        // Delayed to allow for all reward objects to finish animating out
        // Happens after LeanTween animations have completed after delay
        float cleanupDelayOffset = REWARD_TINT_FADE_DELAY;
        // Waits for the last item plus margin. With three items that is 0.3 + 0.5 + 1.0 = 1.8
        // seconds before the items are destroyed and the group is hidden.
        LeanTween.delayedCall(gameObject, maxDelayTime + 0.5f + cleanupDelayOffset, () =>
        {
            TrackManager.ShowMapNodeUI(true);
            if (_rewardItems != null)
            {
                // Clear past reward items for clean state (used to animate flying)
                foreach (SafariParkRewardController item in _rewardItems)
                {
                    Destroy(item.gameObject);
                }
                _rewardItems.Clear();
            }

            // Hide UI Reward objects
            if(RewardGroup != null)
            {
                RewardGroup.SetActive(false);
                if (TutorialManager.IsPlayingTutorial())
                {
                    // In the tutorial, the SAFARI state is pushed only once the reward group is
                    // hidden.
                    GameManager.ActionFSM.PushState(new ActionSetGameState(GameState.SAFARI), true);
                }
            }

            // Temp disable pressing on worldspace objects while with exception of sign
            if(_animalNameForReward != "animalGiraffe")
            {
                WorldEventManager.TriggerEvent(WorldEventType.SAFARI_UPGRADE_MENU_CLOSED);
            }
        });
    }

    /// <summary>
    /// Clear rewards - called when no reward is available to show.
    /// </summary>
    public void ClearRewardScreen()
    {
        // Needs a loaded park, because _parkEntry is dereferenced directly. A completed park plays
        // the terrain ending first.
        if (_parkEntry.IsComplete())
        {
            SafariManager.PlayTerrainEndingAnimation();
        }

        // Cancels every tween on this gameObject, including a pending tint fade, interact-area
        // reveal or reward step tied to it.
        LeanTween.cancel(gameObject);
        WorldEventManager.TriggerEvent(WorldEventType.SAFARI_REWARDS_DISMISSED);
        WorldEventManager.TriggerEvent(WorldEventType.SAFARI_UPGRADE_MENU_CLOSED);
        WorldEventManager.TriggerEvent(WorldEventType.SAFARI_UPGRADE_COMPLETE);
    }

    public void AddAvailableTasks(string taskName)
    {
        if (TasksAvailableForPurchase != null)
        {
            TasksAvailableForPurchase.Add(taskName);
        }
    }

    public void ClearAvailableTasks()
    {
        if (TasksAvailableForPurchase != null)
        {
            TasksAvailableForPurchase.Clear();
        }
    }

    public void JustPurchasedAnyTask(SafariNodeData node, SafariNodeStageData stage, int index)
    {
        // Stores which node, stage and index were bought, for JustUnlockedCheck and tutorial
        // checks until ClearJustPurchased.
        JustPurchasedTask = true;
        JustPurchasedStage = stage;
        _justPurchasedNode = node;
        JustPurchasedIndex = index;
    }

    public void JustUnlockedCheck(SafariNodeData nodeSceneryData, List<string> upcomingTasks)
    {
        // Without a stored purchase node, the scenery node passed in is used to work out the newly
        // unlocked stages.
        if (_justPurchasedNode == null)
        {
            JustUnlockedStages = SafariData.GetJustUnlockedStages(nodeSceneryData, JustPurchasedStage);
        }
        else
        {
            JustUnlockedStages = SafariData.GetJustUnlockedStages(_justPurchasedNode, JustPurchasedStage);
        }

        // Update UI rewards entries
        if (_newTaskItems != null && NewTaskPrefab != null && NewTaskParent != null)
        {
            // Old popups are removed before new ones are added. Unity's Destroy takes effect at
            // the end of the frame, so old children still exist during this call.
            _newTaskItems.Clear();

            // Clear past tasks
            foreach (Transform child in NewTaskParent)
            {
                Destroy(child.gameObject);
            }

            // If the first upcoming task is "Gate" and the park has a gate stage, only the gate
            // popup is built, with index 0 and the flag set.
            if (upcomingTasks != null && upcomingTasks.Count > 0 && upcomingTasks[0] == "Gate" && _parkEntry != null && _parkEntry.GateUnlockStage != null)
            {
                GameObject newtask = GameObject.Instantiate(NewTaskPrefab);
                if (newtask != null)
                {
                    newtask.transform.SetParent(NewTaskParent, false);
                    NewTaskPopupController newTaskController = newtask.GetComponent<NewTaskPopupController>();
                    if (newTaskController != null)
                    {
                        newTaskController.Init(_parkEntry.GateUnlockStage, 0, true);
                        _newTaskItems.Add(newTaskController);
                    }
                }
            }
            else if (JustUnlockedStages != null && upcomingTasks != null && upcomingTasks.Count > 0)
            {
                // Otherwise each just-unlocked stage whose id is among the upcoming tasks gets a
                // popup. Its index is its position in JustUnlockedStages, so the indexes can skip
                // numbers.
                for (int i = 0; i < JustUnlockedStages.Count; i++)
                {
                    if (upcomingTasks.Contains(JustUnlockedStages[i].StageId))
                    {
                        GameObject newtask = GameObject.Instantiate(NewTaskPrefab);
                        if (newtask != null)
                        {
                            newtask.transform.SetParent(NewTaskParent, false);
                            NewTaskPopupController newTaskController = newtask.GetComponent<NewTaskPopupController>();
                            if (newTaskController != null)
                            {
                                newTaskController.Init(JustUnlockedStages[i], i, false);
                                _newTaskItems.Add(newTaskController);
                            }
                        }
                    }
                }
            }
        }        
    }

    public SafariData GetCurrentPark()
    {
        return _parkEntry;
    }

    public bool IsCurrentParkComplete()
    {
        // False when no park is loaded.
        bool isComplete = false;
        if (_parkEntry != null)
        {
            isComplete = _parkEntry.IsComplete();
        }
        return isComplete;
    }
    
    public void ClearJustPurchased()
    {
        JustPurchasedTask = false;
        JustUnlockedStages.Clear();
        JustPurchasedStage = null;
        _justPurchasedNode = null;
        JustPurchasedIndex = 0;
    }

    public bool IsFavoriting()
    {
        return _isFavoriting;
    }

    public bool IsPlayingInteract() { return _isPlayingInteract; }

    public void SetPlayingInteract(bool playing, AnimalController animal = null)
    {
        // The animal is replaced on every call. Ending an interact without passing an animal
        // clears it.
        _isPlayingInteract = playing;
        _interactAnimal = animal;

        if(InteractCloseArea != null)
        {
            if(_isPlayingInteract)
            {
                // The close area appears only after one second, so the start of the interact
                // cannot be skipped at once.
                LeanTween.delayedCall(gameObject, 1f, () =>
                {
                    if (InteractCloseArea != null)
                    {
                        InteractCloseArea.SetActive(true);
                    }
                });
            }
            else
            {
                InteractCloseArea.SetActive(false);
            }
        }
    }

    public void SkipInteract()
    {
        // The animal's zoom is cancelled first. The camera is then unlocked, the full HUD and map
        // node UI restored, and the camera moved back to origin over half a second.
        if (_interactAnimal != null)
        {
            _interactAnimal.CancelZoomInteract();
        }

        SetPlayingInteract(false);
        CameraManager.Lock(false);
        GameManager.HUDState = HUDState.ALL;
        TrackManager.ShowMapNodeUI(true);
        MoveCameraToOrigin(0.5f, 0f);
        SetPlayingInteract(false);
    }

    /// <summary>
    /// Clean up refs on destroy.
    /// </summary>
    private void OnDestroy()
    {
        // Cancels the pending favorite close and the tweens on each object this class animates, so
        // no callback runs on destroyed objects.
        Util.CancelInvoke(this, CloseFavorite);
        LeanTween.cancel(gameObject);
        if (FavoritePanel != null)
        {
            LeanTween.cancel(FavoritePanel);
        }
        if (FavoriteIcon != null)
        {
            LeanTween.cancel(FavoriteIcon.gameObject);
        }
        if (FavoriteCheck != null)
        {
            LeanTween.cancel(FavoriteCheck);
        }
        if (RewardChestRoot != null)
        {
            LeanTween.cancel(RewardChestRoot);
        }
    }
}
