/*
 * Runs the out-of-moves popup: it shows the price of more moves, text about how close the player
 * was to the goal, and either a plain continue button or a layout with a video-ad option.
 * InitPanel must run first, with the InGameView. It clears the panel, fills the cost and
 * extra-reward slots from the active exchange, works out _soClose, picks the button layout and
 * then loads the dialog scene. A purchase (PlayOnPressed) or a finished rewarded video
 * (OnAdComplete) goes through applyAddedMovesToBoard and doContinueAnimation. That animates the
 * moves counter, flies any extra rewards, locks the buttons and pops the menu after the summed
 * delay. ClosePressed may push a warning popup before CloseOutOfMoves runs, and OnDestroy cancels
 * the tweens and the currency listener.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using I2.Loc;


public class OutOfMovesController : MonoBehaviour
{
    /* Non Co-Op Object*/
	public GameObject NormalPathText;
	public GameObject NormalRaceText;
	public GameObject NormalPandaText;
	public GameObject NormalFrogText;
	public GameObject NormalParakeetText;
	public GameObject NormalPenguinText;
	
	/* Co-Op Object*/
	public Text ClosePathRaceText;
	/// <summary>
	/// These and ClosePathRaceText are Text rather than GameObject because the so-close branch
	/// writes the remaining count into them before activating them; race and path levels share
	/// ClosePathRaceText.
	/// </summary>
	public Text ClosePandaText;
	public Text CloseFrogText;
	public Text CloseParakeetText;
	public Text ClosePenguinText;

    /// <summary>
    /// Only activated for infinite-path levels, together with the traveled-steps and encouragement
    /// texts below it.
    /// </summary>
    public GameObject InfinitePathObject;
    public Text YouTraveledText;
    public Text BestScoreText;

    public GameObject CloseTitleBubble;
	public GameObject NormalTitleBubble;

    public Text DescriptionText;

    /// <summary>
    /// Sizes _extraRewardItems in InitPanel; a reward placed in a slot at or past this count can
    /// still be shown by UpdateRewardVisuals but is not stored, so it gets no fly animation.
    /// </summary>
    [SerializeField]
    private int _rewardDisplaySlots = 3;

    /// <summary>
    /// Every label here gets the exchange cost; the dynamic labels and slash objects below are
    /// activated together only when a nonzero dynamic cost applies.
    /// </summary>
    [SerializeField]
    private Text[] _coinLabelArray;

    [SerializeField]
    private Text[] _coinDynamicLabelArray;

    [SerializeField]
    private GameObject[] _slashArray;

    /// <summary>
    /// The normal-layout reward object, sprite and label arrays are parallel and indexed by reward
    /// slot; the three video arrays below mirror them for the video layout.
    /// </summary>
    [SerializeField]
    private GameObject[] _extraRewardObjects;
    [SerializeField]
    private Image[] _extraRewardSprites;
    [SerializeField]
    private Text[] _extraRewardLabels;
    /// <summary>
    /// One item per reward slot, filled by fillRewards through UpdateRewardVisuals; null slots are
    /// skipped when the rewards are animated.
    /// </summary>
    private RedeemableItem[] _extraRewardItems;

    [SerializeField]
    private GameObject[] _extraRewardVideoObjects;
    [SerializeField]
    private Image[] _extraRewardVideoSprites;
    [SerializeField]
    private Text[] _extraRewardVideoLabels;

    /// <summary>
    /// Shown instead of ContinueButton when the ad service allows an out-of-moves ad.
    /// </summary>
    public GameObject VideoAvailableButtons;
    public Button CloseButton;
    public Button ContinueButton;
    public Button VideoAdButton;
    public Button ContinueAdButton;

    /// <summary>
    /// Animation origins: PlusMoveIcon for a purchase in the normal layout, VideoContinueMoveIcon
    /// for a purchase in the video layout, VideoContinueAdMoveIcon for the ad reward.
    /// </summary>
    public Image PlusMoveIcon;
    public Image VideoContinueMoveIcon;
    public Image VideoContinueAdMoveIcon;

    private Animator _hareReactionAnimator = null;
    public GameObject IceBlock;
    
	private GameObject _animalObject;
    private InGameView _gameView;
    public Canvas MyCanvas = null;

    public Text BankCurrencyLabel;

    /// <summary>
    /// Set once in InitPanel; it picks the move icon used as the animation origin and which reward
    /// arrays extraRewardSpriteDistribution animates.
    /// </summary>
    private bool _isVideoLayout = false;
    /// <summary>
    /// Set only when DesperationManager enables dynamic cost and returns a nonzero value;
    /// PlayOnPressed then charges _dynamicCost instead of the exchange cost.
    /// </summary>
    private bool _usingDynamicCost = false;
    private int _dynamicCost = 0;

	/// <summary>
	/// Computed in InitFromGoalTrackers and read by loadAnimalForGameMode; it stays false on
	/// infinite-path levels, which take their own scene branch.
	/// </summary>
	private bool _soClose = false;

    public OutOfMovesDialogSceneController DialogSceneController;

    /// <summary>
    /// The order matters: ClearDefaultPanel runs before any text is chosen so that only the chosen
    /// text ends up active, and InitFromGoalTrackers runs before loadAnimalForGameMode because it
    /// sets _soClose.
    /// </summary>
    public void InitPanel(InGameView gameView)
    {
        SoundManager.PlaySFX("popup_open");
        SoundManager.PlaySting("outofmoves_stg");
        SoundManager.PlaySFX("VO_outofmoves");
        Util.SetLayerAll(gameObject, LayerMask.NameToLayer("UI"));
        ClearDefaultPanel();

        if (DescriptionText != null)
        {
            if (isRaceMode())
            {
                DescriptionText.text = Localizer.Key("out_of_moves_body_hare");
            }
            else
            {
                DescriptionText.text = Localizer.Key("out_of_moves_body_new");
            }
        }
        // Reallocated on every init, so earlier rewards don't carry over; slots stay null unless
        // desperation is active, and then no extra-reward animation runs.
        _extraRewardItems = new RedeemableItem[_rewardDisplaySlots];

        HardModeAssets hardModeAssets = GetComponent<HardModeAssets>();
        if (hardModeAssets != null && hardModeAssets.IsActive(GameManager.SelectedLevel))
        {
            hardModeAssets.InitHardMode();
            hardModeAssets.InitHardLevelIdleEffect();
        }

        // Registers, then calls the handler once with null so the bank label shows the current
        // balance immediately; OnDestroy unregisters.
        WorldEventManager.RegisterForEvent(WorldEventType.HARD_CURRENCY_CHANGED, OnHardCurrencyChanged);
        OnHardCurrencyChanged(null);

        // When either the label array or the base exchange is missing, this whole block is
        // skipped, including the dynamic-cost setup, so _usingDynamicCost stays false.
        if (_coinLabelArray != null && GameConfig.instance.AddMovesExchange != null)
        {
            InventoryExchange exchange = GameConfig.instance.AddMovesExchange;
            // The desperation tier replaces the base exchange, and only in that case are extra
            // reward slots filled from its items.
            if (DesperationManager.IsActive())
            {
                exchange = DesperationManager.GetDesperationTier();
                fillRewards(exchange);
            }

            // This null check covers the tier lookup, whose result replaced the base exchange.
            if (exchange != null)
            {
                if (_coinLabelArray.Length > 0)
                {
                    foreach (Text t in _coinLabelArray)
                    {
                        t.text = exchange.Cost.ToString();
                    }
                }
            }

            // Example: with an exchange cost of 900 and a dynamic cost of 600, the cost labels
            // read 900, the dynamic labels read 600, the slashes appear, and PlayOnPressed charges
            // 600.
            int dynamicCost = DesperationManager.GetDynamicCost();
            if (DesperationManager.UseDynamicCost() && dynamicCost != 0)
            {
                _usingDynamicCost = true;
                _dynamicCost = dynamicCost;
                if (_coinDynamicLabelArray != null)
                {
                    foreach (Text t in _coinDynamicLabelArray)
                    {
                        t.text = dynamicCost.ToString();
                        t.gameObject.SetActive(true);
                    }
                }
                if (_slashArray != null)
                {
                    foreach (GameObject g in _slashArray)
                    {
                        g.SetActive(true);
                    }
                }
            }

        }

        _gameView = gameView;
        // Without a game view or model, no goal text is chosen, _isVideoLayout stays false and the
        // buttons keep their prefab state.
        if (_gameView != null && _gameView.MyInGameModel != null)
        {
            InGameModel model = _gameView.MyInGameModel;            
            InitFromGoalTrackers(model.GoalTrackers);
            // The ad context gets the goal trackers, the companion index and the last valid index
            // of the companion path (Count - 1).
            AdOutOfMovesContext context = new AdOutOfMovesContext(model.GoalTrackers, model.MyBoardModel.CompanionIndex,
                model.MyBoardModel.CompanionPath.Count - 1);
            _isVideoLayout = ServiceManager.AdService.CanShowOutOfMovesAd(context);
            if (_isVideoLayout)
            {
                ContinueButton.gameObject.SetActive(false);
                VideoAvailableButtons.SetActive(true);
            }
            else
            {
                ContinueButton.gameObject.SetActive(true);
                VideoAvailableButtons.SetActive(false);
            }
        }

        if(MyCanvas != null)
        {
            // The canvas renders through the UI camera; this matches the UI layer set on the whole
            // hierarchy above.
            MyCanvas.worldCamera = CameraManager.GetUICamera();
        }

        // Must run after InitFromGoalTrackers, which decides _soClose.
        loadAnimalForGameMode();
    }

    /// <summary>
    /// The branches are checked in priority order: infinite path first (even if trackers exist),
    /// then the first goal tracker only, then race or path progress; any other case leaves the goal
    /// text and title bubbles untouched.
    /// </summary>
    public void InitFromGoalTrackers(GoalTrackerModel[] goalsTrackerModels)
    {
        if (BoardUtil.IsInfinitePath())
        {
            // Stays 0 when there is no infinite-path tracker, so the text then reports zero steps
            // traveled.
            int stepsTaken = 0;
            int bestScore = 0;
            if (BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyInfinitePathTracker != null)
            {
                stepsTaken = BoardUtil.InGameModel.MyInfinitePathTracker.StepsTaken;
            }
            EndOfContentEvent turtleTracksEvent = ServiceManager.SocialEventsManager.GetActiveEvent<EndOfContentEvent>();
            if (turtleTracksEvent != null)
            {
                bestScore = turtleTracksEvent.BestScore;
                if (bestScore < stepsTaken)
                {
                    bestScore = stepsTaken;
                }
            }
            // All infinite-path texts and bubbles depend on InfinitePathObject being assigned;
            // when it is missing, nothing is shown for this mode.
            if (InfinitePathObject != null)
            {
                InfinitePathObject.SetActive(true);
                if (YouTraveledText != null)
                {
                    YouTraveledText.text = Localizer.Key("you_traveled", stepsTaken.ToString());
                }
                if (BestScoreText != null)
                {
                    BestScoreText.text = Localizer.Key("turtle_tracks_encourage");
                }
                if (CloseTitleBubble != null)
                {
                    CloseTitleBubble.SetActive(false);
                }
                if (NormalTitleBubble != null)
                {
                    NormalTitleBubble.SetActive(true);
                }
            }
        }
        else if (goalsTrackerModels != null && goalsTrackerModels.Length > 0)
		{ 
        	//how we determine if we're in "so close"
			_soClose = IsCloseToGoal(goalsTrackerModels[0]);
			//how we determine which text to display
			int remaining = goalsTrackerModels[0].MyGoal.Value - goalsTrackerModels[0].Progress;
            //find the correct text for the goal mode
			switch (LevelConfig.GetLevelType(GameManager.SelectedLevel))
			{
			// Each level type maps to its own pair of close and normal texts; an unknown type logs
			// a warning and shows no goal text, but the title bubbles below are still set.
			case "waffle": 
				// Both texts of the pair must be assigned, otherwise neither is shown.
				if(ClosePandaText != null && NormalPandaText != null)
				{
					if (_soClose)
					{
						ClosePandaText.text = Localizer.Key("items_left_new", remaining.ToString());
						ClosePandaText.gameObject.SetActive(true);
					}
					else 
					{
						NormalPandaText.SetActive(true);
					}
				}
				break;

			case "gold":
				if(ClosePenguinText != null && NormalPenguinText != null)
				{
					if (_soClose)
					{
						ClosePenguinText.text = Localizer.Key("items_left_new", remaining.ToString());
						ClosePenguinText.gameObject.SetActive(true);
					}
					else
					{
						NormalPenguinText.SetActive(true);
					}
				}
				break;

			case "hippo": 
				if(CloseFrogText != null && NormalFrogText != null)
				{
					if (_soClose)
					{
						CloseFrogText.text = Localizer.Key("items_left_new", remaining.ToString());
						CloseFrogText.gameObject.SetActive(true);
					}
					else
					{
						NormalFrogText.SetActive(true);
					}
				}
				break;

			case "pop": 
				if(CloseParakeetText != null && NormalParakeetText != null)
				{
					if (_soClose)
					{
						CloseParakeetText.text = Localizer.Key("items_left_new", remaining.ToString());
						CloseParakeetText.gameObject.SetActive(true);
					}
					else
					{
						NormalParakeetText.SetActive(true);
					}
				}		
				break;
			default:
				Log.Warning(this, "Game mode could not be found.");
				break;
			}

			//check to see which title bubble to show

			if (CloseTitleBubble != null)
			{
				// Exactly one of the two title bubbles ends up active, chosen by _soClose.
				CloseTitleBubble.SetActive(_soClose);
			}
			if (NormalTitleBubble != null)
			{
				NormalTitleBubble.SetActive(!_soClose);
			}

        }
        else if (isRaceMode() || isPathMode())
        {
            if (BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyBoardModel != null)
            {
                // The steps still to go along the companion path; it is shown as the remaining
                // count when the player is close.
                int pathStepsRemaining = BoardUtil.InGameModel.MyBoardModel.PathStepsRemaining;
                int companionIndex = 0;
                if (BoardUtil.InGameModel.MyBoardModel.CompanionPath != null)
                {
                    // Last index representation
                    companionIndex = BoardUtil.InGameModel.MyBoardModel.CompanionPath.Count - 1;
                }

                float percentageAchieved = 0f;
                if (companionIndex > 0)
                    percentageAchieved = 100f * ((float)(companionIndex - pathStepsRemaining) / (float)companionIndex);

                _soClose = percentageAchieved >= GameConfig.instance.Board.SoClosePercentageRequirement;

                // The path branch activates NormalPathText, and the race branch NormalRaceText.
                if (ClosePathRaceText != null && NormalRaceText != null)
                {
                    if (_soClose)
                    {
                        ClosePathRaceText.text = Localizer.Key("items_left_new", pathStepsRemaining.ToString());
                        ClosePathRaceText.gameObject.SetActive(true);
                    }
                    else if (isRaceMode())
                    {
                        NormalRaceText.SetActive(true);
                    }
                    else
                    {
                        NormalPathText.SetActive(true);
                    }
                }

                if (CloseTitleBubble != null)
                {
                    CloseTitleBubble.SetActive(_soClose);
                }
                if (NormalTitleBubble != null)
                {
                    NormalTitleBubble.SetActive(!_soClose);
                }
            }
        }
    }

	/// <summary>
	/// Returns false for a null tracker or a goal value of zero or less, which also keeps the
	/// percentage below from dividing by zero.
	/// </summary>
	public bool IsCloseToGoal(GoalTrackerModel goalsTrackerModel){
		bool isCloseToGoal = false;

		if (goalsTrackerModel != null) 
		{
			// Make sure this is not negative or div 0
			if (goalsTrackerModel.MyGoal.Value > 0)
            {
                // Hippo levels use an absolute remaining count instead of a percentage; for
                // example, a goal of 20 with progress 15 leaves 5, which counts as close.
                if (LevelConfig.GetLevelType(GameManager.SelectedLevel) == "hippo")
                {
                    if (goalsTrackerModel.MyGoal.Value - goalsTrackerModel.Progress <= 6)
                    {
                        isCloseToGoal = true;
                    }
                }
                else
                {
                    // Example: progress 18 of a goal of 20 gives 90%, which is then compared with
                    // the configured so-close requirement.
                    float percentageAchieved = 100f * ((float)goalsTrackerModel.Progress / (float)goalsTrackerModel.MyGoal.Value);
                    if (percentageAchieved >= GameConfig.instance.Board.SoClosePercentageRequirement)
                    {
                        isCloseToGoal = true;
                    }
                }
			}
		}

		return isCloseToGoal;
	}

    /// <summary>
    /// The moves left before buying are read first so the counter can animate from the old value;
    /// auto-update is turned off so the counter doesn't jump to the new total before that
    /// animation.
    /// </summary>
    public void PlayOnPressed()
    {
        if (_gameView != null)
        {
            int previousMoves = 0;
            if (_gameView.MyInGameModel != null && _gameView.MyInGameModel.MyMovesModel != null)
            {
                previousMoves = _gameView.MyInGameModel.MyMovesModel.MovesLeft;
            }
            _gameView.InGameMenu.DisableMovesCounterAutoUpdate();

            int cost = 0;
            InventoryExchange exchange = GameConfig.instance.AddMovesExchange;
            // The exchange is chosen the same way as in InitPanel, so the charged tier matches the
            // rewards that were displayed.
            if (DesperationManager.IsActive())
            {
                exchange = DesperationManager.GetDesperationTier();
            }
            cost = exchange.Cost;
            if (_usingDynamicCost && _dynamicCost != 0)
            {
                cost = _dynamicCost;
            }

            // Every booster item in the exchange makes the booster controller skip its
            // out-of-moves counter update for ROCKET, whatever the booster's own type.
            List<RedeemableItem> items = RedeemableItem.Create(exchange.Items);
            if(items != null) 
            {
                foreach(RedeemableItem item in items)
                {
                    if(item is BoosterItem && BoosterController.instance != null)
                    {
                        BoosterController.instance.DisableUpdateOutOfMovesCounterReward(BoosterType.ROCKET);
                    }
                }
            }

            // Charges cost in the exchange's resource and grants the exchange items; on failure
            // the CRM trigger for running out of currency is checked, with showStore as its
            // callback.
            bool success = PlayerState.Exchange(exchange.Id, exchange.Resource, cost,
                    RedeemableItem.Create(exchange.Items));
            if (success)
            {
                // Counted only after a successful purchase; the ad reward path does not increment
                // it.
                DesperationManager.MoreMovesCount++;
                // Only MovesItem amounts count toward the added moves; other items, such as
                // boosters, are left out of this total.
                int movesAdded = RedeemableItem.GetTotalAmount<MovesItem>(items);

                WorldEventManager.TriggerEvent(WorldEventType.MOVES_PURCHASED, null);
                ServiceManager.Analytics.MovesPurchased(movesAdded);
                if (DialogSceneController != null)
                {
                    DialogSceneController.MovesPurchased();
                }
                // The animation origin follows the layout chosen in InitPanel.
                if (!_isVideoLayout)
                {
                    if (PlusMoveIcon != null)
                        applyAddedMovesToBoard(previousMoves, movesAdded, PlusMoveIcon.transform);

                }
                else
                {
                    if (VideoContinueMoveIcon != null)
                        applyAddedMovesToBoard(previousMoves, movesAdded, VideoContinueMoveIcon.transform);
                }
            }
            else
            {
                ServiceManager.CRM.CheckTrigger("out_of_currency", showStore);
            }
        }
    }

    private void showStore()
    {
        MenuManager.PushMenuState(new ActionStoreMenu("OutOfMovesMenu", GameStateGroup.BOARD));
    }

    /// <summary>
    /// The close delay is built up step by step. Race levels skip the squash and fly effect, so
    /// their delay starts at 0. Example: a purchase duration of 1.0, a distribution time of 1.5 and
    /// an icon move duration of 0.5 pop the menu after 3.0 seconds. With a null origin nothing
    /// runs, including the pop.
    /// </summary>
    private void doContinueAnimation(Transform origin, bool extraRewards)
    {
        if (origin != null)
        {
            float extraRewardDelay = 0f;
            if (!isRaceMode())
            {
                // Squashes the icon, then starts the moves fly effect from its position and
                // springs it back to normal scale.
                LeanTween.scale(origin.gameObject, new Vector3(1.4f, 0.6f, 1.0f), 0.2f).setEase(
                    LeanTweenType.easeOutSine).setOnComplete(() =>
                    {
                        _gameView.InGameMenu.PlayMovesFlyEffect(origin.position);
                        LeanTween.scale(origin.gameObject, Vector3.one, 0.2f).setEase(
                            LeanTweenType.easeInOutBack);
                    });

                extraRewardDelay = GameConfig.instance.UI.OutOfMovesPurchaseMovesDuration;
            }
            if(extraRewards)
            {
                extraRewardDelay += extraRewardSpriteDistribution(extraRewardDelay) + GameConfig.instance.UI.ExtraRewardPlayOnIconMoveDuration;
            }
            

            // All buttons and the canvas group are locked so no further press can start another
            // purchase or close while the popup waits to pop.
            if (CloseButton != null)
            {
                CloseButton.interactable = false;
            }
            if (ContinueButton != null)
            {
                ContinueButton.interactable = false;
            }
            if (ContinueAdButton != null)
            {
                ContinueAdButton.interactable = false;
            }
            if (VideoAdButton != null)
            {
                VideoAdButton.interactable = false;
            }
            CanvasGroup myCanvasGroup = GetComponent<CanvasGroup>();
            if (myCanvasGroup != null)
            {
                myCanvasGroup.interactable = false;
            }

            // Tied to this gameObject, so the LeanTween.cancel in OnDestroy also cancels this
            // pending pop.
            LeanTween.delayedCall(gameObject, extraRewardDelay, () =>
            {
                MenuManager.PopMenu(gameObject);
            });
        }
    }

    public void PlayVideoPressed()
    {
        if (_gameView != null && _gameView.MyInGameModel != null)
        {
            ServiceManager.Analytics.AppItemClicked(ServiceManager.Analytics.GetIdForAdSource(AdSource.OOM));
            // The handler is registered before playback so it is in place when the completion
            // event fires.
            ServiceManager.AdService.VideoPlayCompletedEvent.Register(OnAdComplete);
            ServiceManager.AdService.PlayOutOfMovesVideo();
        }
    }

    private void OnAdComplete(bool videoPlayed)
    {
        // Unregisters first, so a later video doesn't run this handler again; it runs whether or
        // not the video played.
        ServiceManager.AdService.VideoPlayCompletedEvent.UnRegister(OnAdComplete);
        if (videoPlayed)
        {
            if (_gameView != null)
            {
                int previousMoves = 0;
                if (_gameView.MyInGameModel != null && _gameView.MyInGameModel.MyMovesModel != null)
                {
                    previousMoves = _gameView.MyInGameModel.MyMovesModel.MovesLeft;
                }
                _gameView.InGameMenu.DisableMovesCounterAutoUpdate();

                // The ad grants five moves directly through AddGameBonus instead of an exchange,
                // and passes extraRewards false, so no reward icons fly.
                MovesItem movesItem = new MovesItem(5);
                PlayerState.AddGameBonus(movesItem, ServiceManager.Analytics.GetIdForAdSource(AdSource.OOM));

                WorldEventManager.TriggerEvent(WorldEventType.MOVES_PURCHASED, null);

                if (VideoContinueAdMoveIcon != null)
                    applyAddedMovesToBoard(previousMoves, 5, VideoContinueAdMoveIcon.transform, false);
            }
        }
    }

    /// <summary>
    /// The first matching case wins: infinite path closes at once; a pending chest, a win streak
    /// with rewards or a social-event warning each push a prompt whose second callback closes and
    /// whose first callback does nothing.
    /// </summary>
    public void ClosePressed()
    {
        if(BoardUtil.IsInfinitePath())
        {
            CloseOutOfMoves();
        }
        else if(GameConfig.instance.Mode.CardsEnabled && BoardUtil.InGameView != null && BoardUtil.InGameView.InGameMenu != null && 
            BoardUtil.InGameView.InGameMenu.GetRandomChestReward() != ChestType.None)
        {
            GameObject popup = MenuManager.PushMenu("WarnChestInProgressPopup");

            // If the popup or its AcceptDeclineController is missing, the popup closes straight
            // away rather than leaving the player stuck.
            if (popup != null && popup.GetComponent<AcceptDeclineController>() != null)
            {
                AcceptDeclineController acceptDeclineController = popup.GetComponent<AcceptDeclineController>();
                acceptDeclineController.Init(delegate { }, delegate
                {
                    CloseOutOfMoves();
                }, I2.Loc.ScriptLocalization.card_chest_warning);
            }
            else
            {
                CloseOutOfMoves();
            }
        }
        else if (WinStreakUtils.IsRecordingWinStreak && WinStreakUtils.GetActiveWinStreak().GetRewardsForStreak(PlayerState.GetWinStreak()).Length > 0)
        {
            MenuManager.PushMenuState(new ActionWinStreakInProgressMenu(delegate { }, delegate
            {
                CloseOutOfMoves();
            }, Localizer.Key("win_streak_quit_warning")));
        }
        else 
        {        
            // A false result closes immediately; a true result leaves closing to the warning's
            // second callback.
            if(!ServiceManager.SocialEventsManager.WarnOnGameEnd(delegate { }, delegate
            {
                CloseOutOfMoves();
            }))
            {
                CloseOutOfMoves();
            }
        }
    }

    public void CloseOutOfMoves()
    {
        // Guards against callbacks from warning popups arriving after this popup is already gone.
        if (!Util.IsNullOrDestroyed(gameObject))
        {
            SoundManager.PlaySFX("popup_close");

            MenuManager.PopMenu(gameObject.name, GameConfig.instance.UI.FadeOutAnimTime);
            if (_gameView != null)
            {
                SoundManager.PlaySFX("popup_close");
                // Lets the game view handle the end of the level after the popup begins fading
                // out.
                _gameView.onCloseOutOfMoves();
                ServiceManager.Analytics.AppPopupClicked("OutOfMovesMenu", ClickType.close);
            }
        }
    }

    /// <summary>
    /// On infinite-path levels the "path" scene is loaded; when the player was close, the scene for
    /// the level type is loaded (with the ice block shown for race); otherwise the dialog scene is
    /// hidden.
    /// </summary>
    private void loadAnimalForGameMode()
    {
        if (DialogSceneController != null)
        {
            if(BoardUtil.IsInfinitePath())
            {
                DialogSceneController.InitScene("path");
            }
			else if (_soClose)
			{
                int levelTarg = GameManager.SelectedLevel;
                string mode = LevelConfig.GetLevelType(levelTarg);

                if (mode == "race" && IceBlock != null)
                {
                    IceBlock.SetActive(true);
                }

                DialogSceneController.InitScene(mode);
			}
            else
            {
                DialogSceneController.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The parameter is ignored; the label is always refreshed from the player's current hard
    /// currency.
    /// </summary>
    private void OnHardCurrencyChanged(object param)
    {
        if (BankCurrencyLabel != null)
        {
            BankCurrencyLabel.text = PlayerState.GetHardCurrency().ToString();
        }
    }

    /// <summary>
    /// Shared by purchase and ad rewards. It counts a play try, runs the board's continue actions
    /// and animates the counter from previousMoves to previousMoves + movesAdded (for example, 0 to
    /// 5). The continue animation runs even if there is no board model.
    /// </summary>
    private void applyAddedMovesToBoard(int previousMoves, int movesAdded, Transform animationOrigin, bool extraRewards = true)
    {
        ServiceManager.AdService.PlayTries++; //to set remaining tries
        SoundManager.PlaySFX("buy_moves");
        SoundManager.PlaySFX("sparkle");

        BoardModel boardModel = BoardUtil.BoardModel;

        if (_gameView != null && boardModel != null)
        {
            boardModel.OutOfLivesContinueActions();

            float duration = GameConfig.instance.UI.OutOfMovesPurchaseMovesDuration;
            _gameView.InGameMenu.SetMovesCounters(previousMoves, previousMoves + movesAdded, duration);
        }

        doContinueAnimation(animationOrigin, extraRewards);
    }

    private bool isRaceMode()
    {
        return LevelConfig.GetLevelType(GameManager.SelectedLevel) == "race";
    }

    private bool isPathMode()
    {
        return LevelConfig.GetLevelType(GameManager.SelectedLevel) == "path";
    }

    /// <summary>
    /// Skips the "moves" and "PregameMoves" items and packs the rest into consecutive slots; for
    /// example, items [moves, rocket, bomb] put the rocket in slot 0 and the bomb in slot 1.
    /// </summary>
    private void fillRewards(InventoryExchange exchange)
    {
        if (exchange != null)
        {
            int index = 0;
            foreach (SerializedRedeemableItem serializedItem in exchange.Items)
            {
                if (serializedItem.Id != "moves" && serializedItem.Id != "PregameMoves")
                {
                    RedeemableItem item = RedeemableItem.Create(serializedItem);
                    UpdateRewardVisuals(index, item);
                    ++index;
                }
            }
        }
    }

    /// <summary>
    /// Returns only the extra time beyond delay. Each filled slot with an icon adds 0.2 for its
    /// squash plus its fly duration, and later slots start after earlier ones. Example: delay 1.0
    /// and two boosters with a 0.3 cascade give 1.0 + 0.2 + 0.3 + 0.2 + 0.3 = 2.0, so it returns
    /// 1.0.
    /// </summary>
    private float extraRewardSpriteDistribution(float delay)
    {
        float maxDelay = delay;
        if (_extraRewardItems != null)
        {
            for (int i=0;i<_extraRewardItems.Length;++i)
            {
                if (_extraRewardItems[i] != null)
                {
                    Image[] rewardIcons = _extraRewardSprites;
                    GameObject[] infiniteRewardObjects = _extraRewardObjects;
                    // The video layout animates its own copies of the reward objects and sprites.
                    if (_isVideoLayout)
                    {
                        rewardIcons = _extraRewardVideoSprites;
                        infiniteRewardObjects = _extraRewardVideoObjects;
                    }
                    if (rewardIcons != null)
                    {
                        if (rewardIcons[i] != null)
                        {
                            if(infiniteRewardObjects != null)
                            {
                                if (infiniteRewardObjects[i] != null)
                                {
                                    // Animate the object getting added
                                    GameObject rewardObject = infiniteRewardObjects[i];
                                    Vector3 originalScale = rewardObject.transform.localScale;
                                    LeanTween.scale(rewardObject, new Vector3(originalScale.x * 1.4f, originalScale.y * 0.6f, originalScale.z), 0.2f).setEase(LeanTweenType.easeOutSine).setDelay(maxDelay).setOnComplete(() =>
                                    {
                                        LeanTween.scale(rewardObject, originalScale, 0.2f).setEase(LeanTweenType.easeInOutBack);
                                    });
                                }
                            }
                            // Added even when there is no reward object to squash, so the fly
                            // timing stays the same either way.
                            maxDelay += 0.2f;//allow time to complete above animation
                            maxDelay += animateSpriteToDestination(rewardIcons[i].transform, rewardIcons[i], _extraRewardItems[i], maxDelay);
                        }
                    }
                }
            }
        }
        return (maxDelay - delay);
    }

    /// <summary>
    /// Returns how long this item's effect needs, and schedules the effect after delay. Booster
    /// type strings other than the three listed map to NONE. Items of other kinds, or a missing
    /// powerup panel, return 0, so no time is reserved for them.
    /// </summary>
    private float animateSpriteToDestination(Transform sourcePosition, Image icon, RedeemableItem item, float delay)
    {
        float duration = 0f;
        if (item != null)
        {
            if (item is BoosterItem)
            {
                BoosterType boosterType = BoosterType.NONE;
                if (item.Type.Equals("ROCKET")) boosterType = BoosterType.ROCKET;
                else if (item.Type.Equals("CROSS")) boosterType = BoosterType.CROSS;
                else if (item.Type.Equals("RAINBOW")) boosterType = BoosterType.RAINBOW;
                if (_gameView != null && _gameView.InGameMenu != null && _gameView.InGameMenu.PowerupPanelPortrait != null)
                {
                    // Scheduled on this gameObject, so OnDestroy cancels the effect if the popup
                    // is destroyed first.
                    LeanTween.delayedCall(gameObject, delay, () =>
                    {
                        _gameView.InGameMenu.PlayBoostPurchaseEffect(ParticleManager.instance.ExtraRewardBoosterToIconEffect,
                            sourcePosition, icon, boosterType, _gameView.InGameMenu.PowerupPanelPortrait, false, item.Amount);
                    });
                    duration = GameConfig.instance.UI.ExtraRewardBoosterRewardCascade;
                }
            }
            else if (item is PlayOnBombItem || item is PlayOnLineItem || item is PlayOnRainbowItem)
            {
                if (_gameView != null && _gameView.InGameMenu != null && _gameView.InGameMenu.PowerupPanelPortrait != null)
                {
                    LeanTween.delayedCall(gameObject, delay, () =>
                    {
                        _gameView.InGameMenu.PlayExtraRewardToAnimalEffect(sourcePosition, icon, _gameView.InGameMenu.PowerupPanelPortrait, item.Amount);
                    });
                    duration = GameConfig.instance.UI.ExtraRewardPlayOnRewardCascade;
                }
            }
        }
        return duration;
    }

    /// <summary>
    /// Fills both the normal and the video slot so either layout is ready; an item amount of 3, for
    /// example, gives the label "+3".
    /// </summary>
    private void UpdateRewardVisuals(int index, RedeemableItem item)
    {
        
        if (_extraRewardObjects != null && index < _extraRewardObjects.Length) //we have already checked for valid items
        {
            if (_extraRewardLabels != null && index < _extraRewardLabels.Length)
            {
                _extraRewardLabels[index].text = '+' + item.Amount.ToString();
            }
            if (_extraRewardSprites != null && index < _extraRewardSprites.Length)
            {
                _extraRewardSprites[index].sprite = item.GetRewardSprite();
            }
            _extraRewardObjects[index].SetActive(true);
        }
        if (_extraRewardVideoObjects != null && index < _extraRewardVideoObjects.Length) //we have already checked for valid items
        {
            if (_extraRewardVideoLabels != null && index < _extraRewardVideoLabels.Length)
            {
                _extraRewardVideoLabels[index].text = '+' + item.Amount.ToString();
            }
            if (_extraRewardVideoSprites != null && index < _extraRewardVideoSprites.Length)
            {
                _extraRewardVideoSprites[index].sprite = item.GetRewardSprite();
            }
            _extraRewardVideoObjects[index].SetActive(true);
        }
        // The item is stored for animation only within the _rewardDisplaySlots bounds.
        if(_extraRewardItems != null && index < _extraRewardItems.Length)
        {
            _extraRewardItems[index] = item;
        }
    }

    /// <summary>
    /// Each group of texts is hidden only when all of its members are assigned; every reward object
    /// in both layouts is hidden, so only slots filled later are shown.
    /// </summary>
    private void ClearDefaultPanel()
    {
        if (NormalPathText != null
            && NormalRaceText != null
            && NormalFrogText != null
            && NormalPandaText != null
            && NormalParakeetText != null
            && NormalPenguinText != null)
        {
            NormalPathText.SetActive(false);
            NormalRaceText.SetActive(false);
            NormalFrogText.SetActive(false);
            NormalPandaText.SetActive(false);
            NormalParakeetText.SetActive(false);
            NormalPenguinText.SetActive(false);
        }

        if (ClosePathRaceText != null
            && CloseFrogText != null
            && ClosePandaText != null
            && CloseParakeetText != null
            && ClosePenguinText != null)
        {
            ClosePathRaceText.gameObject.SetActive(false);
            CloseFrogText.gameObject.SetActive(false);
            ClosePandaText.gameObject.SetActive(false);
            CloseParakeetText.gameObject.SetActive(false);
            ClosePenguinText.gameObject.SetActive(false);
        }

        if (_extraRewardObjects != null)
        {
            for(int i= 0; i< _extraRewardObjects.Length; ++i)
            {
                _extraRewardObjects[i].SetActive(false);
            }
        }
        if (_extraRewardVideoObjects != null)
        {
            for (int i = 0; i < _extraRewardVideoObjects.Length; ++i)
            {
                _extraRewardVideoObjects[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Cancels the tweens and delayed calls on the popup (including the pending pop and the reward
    /// effects), on each reward object and on each move icon, then drops the currency listener
    /// registered in InitPanel.
    /// </summary>
    void OnDestroy()
    {
        LeanTween.cancel(gameObject);
        if (_extraRewardObjects != null)
        {
            for (int i = 0; i < _extraRewardObjects.Length; ++i)
            {
                if (_extraRewardObjects[i] != null)
                    LeanTween.cancel(_extraRewardObjects[i]);
            }
        }
        if (_extraRewardVideoObjects != null)
        {
            for (int i = 0; i < _extraRewardVideoObjects.Length; ++i)
            {
                if (_extraRewardVideoObjects[i] != null)
                    LeanTween.cancel(_extraRewardVideoObjects[i]);
            }
        }
        if(PlusMoveIcon != null)
        {
            LeanTween.cancel(PlusMoveIcon.gameObject);
        }
        if (VideoContinueAdMoveIcon != null)
        {
            LeanTween.cancel(VideoContinueAdMoveIcon.gameObject);
        }
        if (VideoContinueMoveIcon != null)
        {
            LeanTween.cancel(VideoContinueMoveIcon.gameObject);
        }

        WorldEventManager.UnRegisterForEvent(WorldEventType.HARD_CURRENCY_CHANGED, OnHardCurrencyChanged);
    }
}
