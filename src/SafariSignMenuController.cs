/*
 * Drives a popup sign menu for a safari scenery node. It shows the player's leaves balance, a
 * progress bar across the node's stages and the current stage's description, icon and cost, and
 * offers to buy the next stage, collect an achievement reward or start a social login. Init stores
 * the scenery, reads the saved stage from PlayerState, fills the UI through LoadStageData and
 * SetProgress, and tweens the panel out from the sign. Buying or collecting calls AdvanceStage on
 * the scenery, runs tweens timed from GameConfig values, and then calls ClosePanel, which restores
 * the game state and pops the menu after a short delay. _currentStage and _maxStage are shared by
 * SetProgress, the stage rows and the buy animation, and _upgradeShowing stops the main safari UI
 * from being restored once an upgrade has started.
 */
using UnityEngine;
using UnityEngine.UI;

public class SafariSignMenuController : BaseMenuController
{
    #region References

    /// <summary>
    /// Plays the _animOut state when ClosePanel runs.
    /// </summary>
    public Animator   PanelAnim;
    public GameObject MainPanel;
    public Canvas     MainCanvas;

    public Text          CurrencyLabel;
    public RectTransform CurrencyIcon;

    /// <summary>
    /// Instantiated once for each previous-stage row under StageScrollView, and each row adds 44
    /// units to the scroll view's height.
    /// </summary>
    public GameObject  StagePrefab;
    public RectTransform StageScrollView;
    public Text        DescriptionLabel;

    public Button      CloseButton;
    public GameObject  SoftInfoPanel;

    [Header("Progress")]
    public RectTransform ProgressObject;
    public Image         AnimalIcon;
    public Image         ProgressBar;
    /// <summary>
    /// Filled to the fraction one stage ahead of ProgressBar, which previews the progress the next
    /// upgrade would reach.
    /// </summary>
    public Image         ProgressNextBar;
    public Text          ProgressLabel;
    public RectTransform ProgressArrow;


    [Header("Current Stage Panel")]
    public Button     BuyButton;
    public Button     CollectButton;
    /// <summary>
    /// Shown in place of the buy or collect button once an upgrade has been triggered.
    /// </summary>
    public GameObject BoughtButton;
    /// <summary>
    /// Only the tiger path shows this, and only while its achievement is not completed.
    /// </summary>
    public GameObject ConnectButton;

    /// <summary>
    /// Slid off to the left after a purchase when previous-stage rows are enabled.
    /// </summary>
    public GameObject TopStagePanel;
    public Text       StageDescriptionLabel;
    public Text       CostLabel;
    public Image      StageIcon;
    public GameObject StageCheckmark;

    public GameObject BuyCheck;

    private SafariSceneryController _sceneryData;
    /// <summary>
    /// Saved stage index read from PlayerState in Init. It is not updated after AdvanceStage, so
    /// the buy animation takes its end values from this value plus one.
    /// </summary>
    private int                     _currentStage;
    /// <summary>
    /// Denominator for all progress fractions: the last stage index for staged nodes (5 stages
    /// gives 4), or 1 when the node uses an achievement override.
    /// </summary>
    private int                     _maxStage;
    /// <summary>
    /// Exchange for the current stage. It stays null for achievement-override nodes, which sends
    /// LoadStageData to the collect/connect buttons.
    /// </summary>
    private InventoryExchange       _currentExchange;

    private const string _animOut        = "SafariSignHide";
    /// <summary>
    /// Serves as the delay before the menu is popped, the duration of the slide-down, and the time
    /// the progress label is updated ahead of the bar finishing.
    /// </summary>
    private const float  _animLength     = 0.3f;
    /// <summary>
    /// Set by buy and collect. While true, the delayed close skips ShowMainUI and SoftCurrencyInfo
    /// does not redirect to CompleteMoreMenu.
    /// </summary>
    private       bool   _upgradeShowing = false;
    /// <summary>
    /// Gates the previous-stage rows. While false, AddPreviousStage returns at once and no row is
    /// inserted after a purchase.
    /// </summary>
    private       bool   _showPreviousTasks = false;

    #endregion

    #region Init

    /// <summary>
    /// Entry point, called once after the menu is created. signLoc is the world position of the
    /// sign the panel grows out of.
    /// </summary>
    public void Init(SafariSceneryController scenery, Vector3 signLoc)
    {
        GameManager.State = GameState.SAFARISIGN;

        SoundManager.PlaySFX("popup_open");

        // UI
        if(CurrencyLabel != null)
        {
            CurrencyLabel.text = PlayerState.GetLeavesBalance().ToString();
        }

        // The tutorial manager receives this menu's ForegroundManipulator only while that intro
        // step is not yet completed.
        if(!PlayerState.IsTutorialCompleted("GameIntro-14"))
        {
            TutorialManager.instance.MyForegroundManipulator  = GetComponentInChildren<ForegroundManipulator>();
        }
        
        _sceneryData = scenery;

        if(_sceneryData != null && _sceneryData.SceneryNode != null)
        {
            // The stage comes from saved player data keyed by the node's UniqueID, not from the
            // scenery object.
            _currentStage = PlayerState.GetSafariNodeStage(_sceneryData.SceneryNode.UniqueID);

            if(AnimalIcon != null)
            {
                AnimalIcon.sprite = GameResourceManager.instance.LoadSprite(AnimalConfig.instance.GetIconName(_sceneryData.AchievementAnimal));
            }

            if(DescriptionLabel != null)
            {
                if (!string.IsNullOrEmpty(_sceneryData.SceneryNode.FlavorTextKey))
                    DescriptionLabel.text = Localizer.Key(_sceneryData.SceneryNode.FlavorTextKey);
            }

            // LoadStageData only runs when both the scenery and its node exist. Otherwise
            // _currentExchange stays null and no buttons are configured.
            LoadStageData();
        }
        // The canvas renders with the safari panel's camera. The main safari UI is hidden while
        // the sign is open and restored in ClosePanel.
        if(MainCanvas != null && SafariPanelController.instance != null)
        {
            MainCanvas.worldCamera = SafariPanelController.instance.RenderCam;
            SafariPanelController.instance.ShowMainUI(false, false);
        }

        CheckTutorial();
        
        AnimateIn(signLoc);
    }

    /// <summary>
    /// Reads the panel's laid-out position, places the panel at zero scale half a unit above the
    /// sign, then tweens both scale and position back over 0.5s, so the panel seems to pop out of
    /// the sign.
    /// </summary>
    private void AnimateIn(Vector3 signLocation)
    {
        if(_sceneryData != null && MainPanel != null)
        {
            Vector3 finalPos = MainPanel.transform.position;

            signLocation.y += 0.5f;

            MainPanel.transform.localScale = Vector3.zero;
            MainPanel.transform.position = signLocation;
            LeanTween.scale(MainPanel, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutExpo);
            LeanTween.move(MainPanel, finalPos, 0.5f).setEase(LeanTweenType.easeOutExpo);
        }
    }

    /// <summary>
    /// Handles three cases: a staged node without an override, a staged node with an
    /// AchievementOverride, and an override node with no stages. It then picks the buy button when
    /// the exchange has a positive cost, and the collect or connect button otherwise.
    /// </summary>
    private void LoadStageData()
    {
        if(_sceneryData != null && _sceneryData.SceneryNode != null)
        {
            if(_sceneryData.SceneryNode.Stages != null && _sceneryData.SceneryNode.Stages.Count > 0)
            {
                if(string.IsNullOrEmpty(_sceneryData.SceneryNode.AchievementOverride))
                {
                    _maxStage = _sceneryData.SceneryNode.Stages.Count - 1;
                    // Keeps the lookup inside the list when the saved stage is past the end. For
                    // example, a saved stage of 5 with 5 stages reads Stages[4].
                    int stageClamped = Mathf.Clamp(_currentStage, 0, _sceneryData.SceneryNode.Stages.Count - 1);
                    
                    _currentExchange = SafariManager.GetExchangeForStage(_sceneryData.SceneryNode.Stages[stageClamped]);
                    SetProgress();

                    if(CostLabel != null && _currentExchange != null)
                    {
                        CostLabel.text = _currentExchange.Cost.ToString();
                    }

                    // Walks down from the last index, so rows are queued from the highest index
                    // first. Indices above the current stage add nothing. For example, with 4
                    // stages and _currentStage 2: i=3 is skipped, i=2 fills the top panel, and i=1
                    // and i=0 become rows.
                    for(int i = _maxStage; i >= 0; i--)
                    {
                        if(i < _currentStage)
                            AddPreviousStage(i);
                        else if(i == _currentStage)
                            SetCurrentStage(i);
                    }
                }
                else
                {
                    // An override is treated as a single step: the bar reads 0 / 1 before
                    // collecting, and CollectPressed animates it to 1 / 1.
                    _maxStage = 1;
                    SetProgress();

                    if(StageIcon != null && !string.IsNullOrEmpty(_sceneryData.SceneryNode.Stages[0].IconName))
                    {
                        StageIcon.sprite = GameResourceManager.instance.LoadSprite(_sceneryData.SceneryNode.Stages[0].IconName);
                    }

                    if(DescriptionLabel != null)
                    {
                        StageDescriptionLabel.text = Localizer.Key(ServiceManager.Achievement.GetUnlockDescription(_sceneryData.SceneryNode.AchievementOverride));
                    }

                    if(StageCheckmark != null)
                    {
                        StageCheckmark.SetActive(_sceneryData.AchievementState == AchievementState.Completed);
                    }
                }
            }
            else if(!string.IsNullOrEmpty(_sceneryData.SceneryNode.AchievementOverride))
            {
                _maxStage = 1;
                SetProgress();

                if(DescriptionLabel != null)
                {
                    StageDescriptionLabel.text = Localizer.Key(ServiceManager.Achievement.GetUnlockDescription(_sceneryData.SceneryNode.AchievementOverride));
                }

                if(StageCheckmark != null)
                {
                    StageCheckmark.SetActive(_sceneryData.AchievementState == AchievementState.Completed);
                }
            }
        }

        // A positive cost means the stage is bought with leaves. A zero cost or a missing exchange
        // falls through to collect or connect.
        if(_currentExchange != null && _currentExchange.Cost > 0)
        {
            if(BuyButton != null)
            {
                BuyButton.gameObject.SetActive(true);
            }

            if(CollectButton != null)
            {
                CollectButton.gameObject.SetActive(false);
            }

            if (ConnectButton != null)
            {
                ConnectButton.gameObject.SetActive(false);
            }
        }
        else
        {
            if(BuyButton != null)
            {
                BuyButton.gameObject.SetActive(false);
            }

            bool complete = _sceneryData.AchievementState == AchievementState.Completed;
            // The tiger achievement needs a social login, so Connect replaces Collect until the
            // achievement is complete.
            bool isTiger = _sceneryData.AchievementAnimal == "animalTiger";

            if (CollectButton != null && ConnectButton != null)
            {
                // For non-tiger animals, Collect is always visible but stays disabled until the
                // achievement is complete.
                CollectButton.interactable = complete;

                if (isTiger)
                {
                    if (complete)
                    {
                        CollectButton.gameObject.SetActive(true);
                        ConnectButton.SetActive(false);
                    }
                    else
                    {
                        CollectButton.gameObject.SetActive(false);
                        ConnectButton.SetActive(true);
                    }
                }
                else
                {
                    CollectButton.gameObject.SetActive(true);
                }
            }


        }
    }

    /// <summary>
    /// Computes three outputs from _currentStage and _maxStage. For example, stage 1 with max 4
    /// gives a bar of 0.25, a next-bar of 0.5 and the label "1 / 4" plus a localized suffix.
    /// </summary>
    private void SetProgress()
    {
        if(ProgressBar != null)
        {
            ProgressBar.fillAmount = (float)_currentStage / (float)_maxStage;
        }

        if(ProgressNextBar != null)
        {
            ProgressNextBar.fillAmount = (float)(_currentStage + 1) / (float)_maxStage;
        }

        if(ProgressLabel != null)
        {
            ProgressLabel.text = _currentStage + " / " + _maxStage + " " + Localizer.Key("inbox_accepted");
        }

        if (ProgressArrow!=null)
        {
            // The arrow's x is the next-stage fraction times 150, with a floor of 20. Stage 1 of 4
            // gives 75; stage 0 of 10 gives 15, which is raised to 20.
            float targetPos = ((float)_currentStage + 1) / _maxStage * 150f;
            ProgressArrow.anchoredPosition = new Vector2(Mathf.Max(20, targetPos), ProgressArrow.anchoredPosition.y);
        }
    }

    /// <summary>
    /// Fills the top panel for one stage: its description (the achievement unlock text when
    /// overridden), its icon and its checkmark. An index past the end of Stages leaves the panel
    /// untouched.
    /// </summary>
    private void SetCurrentStage(int index)
    {
        if(_sceneryData != null && _sceneryData.SceneryNode != null &&
           _sceneryData.SceneryNode.Stages != null && index < _sceneryData.SceneryNode.Stages.Count)
        {
            bool isAchievementOverride = !string.IsNullOrEmpty(_sceneryData.SceneryNode.AchievementOverride);

            if(StageDescriptionLabel != null)
            {
                if(isAchievementOverride)
                {
                    StageDescriptionLabel.text = Localizer.Key(ServiceManager.Achievement.GetUnlockDescription(_sceneryData.SceneryNode.AchievementOverride));
                }
                else
                {
                    StageDescriptionLabel.text = Localizer.Key(_sceneryData.SceneryNode.Stages[index].DescriptionLocKey);
                }
            }
            
            if(StageIcon != null && !string.IsNullOrEmpty(_sceneryData.SceneryNode.Stages[index].IconName))
            {
                StageIcon.sprite = GameResourceManager.instance.LoadSprite(_sceneryData.SceneryNode.Stages[index].IconName);
            }

            if(StageCheckmark != null)
            {
                // For staged nodes the current stage is not yet done, so the checkmark is hidden.
                // For overrides it mirrors whether the achievement is completed.
                if(isAchievementOverride)
                    StageCheckmark.SetActive(_sceneryData.AchievementState == AchievementState.Completed);
                else
                    StageCheckmark.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Schedules one row after 0.1s times (_maxStage - index), so lower indices appear
    /// progressively later. With max 4, index 3 appears at 0.1s and index 0 at 0.4s.
    /// </summary>
    private void AddPreviousStage(int index)
    {
        if (!_showPreviousTasks) return;
        if(_sceneryData != null && _sceneryData.SceneryNode != null &&
           _sceneryData.SceneryNode.Stages != null && index < _sceneryData.SceneryNode.Stages.Count)
        {
            LeanTween.delayedCall_NoObject(0.1f * (_maxStage - index), () =>
            {
                GameObject newStage = Instantiate(StagePrefab);

                if(newStage != null)
                {
                    // After parenting, scale, position and rotation are reset so the row follows
                    // the scroll view's layout whatever the prefab's own transform is.
                    newStage.transform.SetParent(StageScrollView.transform);
                    newStage.transform.localScale = Vector3.one;
                    newStage.transform.localPosition = Vector3.zero;
                    newStage.transform.localRotation = Quaternion.identity;

                    SafariSignCheckElement element = newStage.GetComponent<SafariSignCheckElement>();
                    if(element != null)
                    {
                        // Rows are labelled 1-based, so index 0 shows as stage 1 of Stages.Count
                        // - 1.
                        element.Init(_sceneryData.SceneryNode.Stages[index], index + 1, _sceneryData.SceneryNode.Stages.Count - 1);
                    }

                    // Grows the content height by each row's 44 units so the list can scroll over
                    // every added row.
                    StageScrollView.sizeDelta = new Vector2(StageScrollView.sizeDelta.x, StageScrollView.sizeDelta.y + 44);
                }
            });
        }
    }

    #endregion

    #region Button Presses

    /// <summary>
    /// The login result arrives through OnLoginCompleted, which refreshes the buttons from the
    /// scenery's achievement state.
    /// </summary>
    public void ConnectPressed()
    {
        socialLogin(SocialReferenceType.SafariParkSign);
    }

    /// <summary>
    /// The balance is captured before the exchange so the currency label can count down from it. On
    /// success the stage advances and the animations run. On failure the sign closes and
    /// CompleteMoreMenu opens. The tutorial is cleared either way.
    /// </summary>
    public void BuyPressed()
    {
        if(_currentExchange != null)
        {
            int softCurrencyStart = PlayerState.GetLeavesBalance();
            bool exchangeSucceded = PlayerState.Exchange(_currentExchange.Id, _currentExchange.Resource, _currentExchange.Cost, RedeemableItem.Create(_currentExchange.Items));

            if(exchangeSucceded)
            {
                if(_sceneryData != null)
                {
                    _upgradeShowing = true;
                    _sceneryData.AdvanceStage();

                    SoundManager.PlaySFX("upgrade_safari_park");

                    // Leaf particles spawn at the currency icon and are pulled toward the animal
                    // icon.
                    GameObject currencyEffect = ParticleManager.instance.CreateSafariParkUpgradeCurrencyEffect(CurrencyIcon.position);
                    if(currencyEffect != null)
                    {
                        ParticleGravitateToPoint2D gravitate = currencyEffect.GetComponent<ParticleGravitateToPoint2D>();
                        if(gravitate != null)
                            gravitate.DestPoint = AnimalIcon.transform.position;
                    }

                    // Close is hidden so the sequence cannot be cut short; the panel closes itself
                    // when the sequence ends.
                    if(CloseButton != null)
                    {
                        CloseButton.gameObject.SetActive(false);
                    }
                    if(BuyButton != null)
                    {
                        BuyButton.interactable = false;
                        BuyButton.gameObject.SetActive(false);
                    }
                    if(BoughtButton != null)
                    {
                        BoughtButton.SetActive(true);
                    }

                    if(CurrencyIcon != null)
                        LeanTween.scale(CurrencyIcon.gameObject, Vector3.one * 1.05f, 0.1f).setEase(LeanTweenType.easeInOutExpo).setLoopPingPong().setRepeat(14);
                        
                    // The leaves fly for leafFlyTime, then the bar grows over 70% of barGrowTime,
                    // and the panel closes at leafFlyTime + barGrowTime.
                    float leafFlyTime = GameConfig.instance.UI.SafariUnlockUIAnimLeafFlyTime;
                    float barGrowTime = GameConfig.instance.UI.SafariUnlockUIAnimBarGrowTime;

                    if(ProgressBar != null && ProgressLabel != null)
                    {
                        // Both values come from the pre-purchase stage. For example, stage 2 of 4
                        // animates from 0.5 to 0.75.
                        float progress = (float)_currentStage / (float)_maxStage;
                        float nextProgress = (float)(_currentStage + 1) / (float)_maxStage;

                        // The label switches to the new count _animLength before the bar finishes.
                        // With leafFlyTime 1 and barGrowTime 1, the label changes at 1.4s, the bar
                        // ends at 1.7s and the panel closes at 2.0s.
                        LeanTween.delayedCall(gameObject, leafFlyTime + barGrowTime*0.7f-_animLength , ()=>{
                            ProgressLabel.text = (_currentStage + 1) + " / " + _maxStage + " " + Localizer.Key("inbox_accepted");
                            LeanTween.scale(ProgressLabel.gameObject, Vector3.one * 1.3f, 0.2f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(()=>
                                {
                                    LeanTween.scale(ProgressLabel.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeInOutQuad);
                                });
                        });

                        LeanTween.scale(ProgressObject.gameObject, Vector3.one * 1.05f, 0.07f).setEase(LeanTweenType.easeInOutExpo).setLoopPingPong().setRepeat(20).setDelay(leafFlyTime);

                        // Starts after the leaf delay, and ProgressCallback writes each tweened
                        // value into fillAmount.
                        LeanTween.value(ProgressBar.gameObject, progress, nextProgress, barGrowTime*0.7f).setEase(LeanTweenType.easeOutQuad).setOnUpdate(ProgressCallback).setOnComplete(()=>{
                            if (_showPreviousTasks)
                            {
                                // Slides the top panel away, then inserts a row for the
                                // just-bought stage as the first sibling, at the top of the list.
                                LeanTween.moveLocalX(TopStagePanel, -350f, 0.5f).setEase(LeanTweenType.easeInBack).setOnComplete(() => {
                                    GameObject tempStageObj = Instantiate(StagePrefab);

                                    if (tempStageObj != null)
                                    {
                                        tempStageObj.transform.SetParent(StageScrollView.transform);
                                        tempStageObj.transform.SetAsFirstSibling();
                                        tempStageObj.transform.localScale = Vector3.one;
                                        tempStageObj.transform.localPosition = Vector3.zero;
                                        tempStageObj.transform.localRotation = Quaternion.identity;

                                        SafariSignCheckElement objElement = tempStageObj.GetComponent<SafariSignCheckElement>();
                                        if (objElement != null)
                                        {
                                            objElement.Init(_sceneryData.SceneryNode.Stages[_currentStage], _currentStage + 1, _sceneryData.SceneryNode.Stages.Count - 1);
                                        }

                                        StageScrollView.sizeDelta = new Vector2(StageScrollView.sizeDelta.x, StageScrollView.sizeDelta.y + 44);
                                    }
                                });
                                }

                        }).setDelay(leafFlyTime);
                    }

                    if(CurrencyLabel != null)
                    {
                        // Counts the label from the starting balance down to starting balance
                        // minus cost over the same time as the bar, floored by CurrencyCallback.
                        LeanTween.value(CurrencyLabel.gameObject, (float)softCurrencyStart, (float)(softCurrencyStart - _currentExchange.Cost), barGrowTime*0.7f).setEase(LeanTweenType.easeOutExpo).setOnUpdate(CurrencyCallback);
                    }

                    if(StageCheckmark != null)
                    {
                        StageCheckmark.SetActive(true);
                    }

                    // Closes automatically. Because _upgradeShowing is true, the delayed close
                    // leaves the main UI hidden.
                    LeanTween.delayedCall(gameObject, leafFlyTime+barGrowTime, ()=>{ ClosePanel(); } );
                }
                }
            else
            {
                // A failed exchange closes through the close-button path, which re-shows the sign,
                // and then opens CompleteMoreMenu.
                CloseButtonPressed();
                MenuManager.PushMenu("CompleteMoreMenu");
            }

            ClearTutorial();
        }
    }

    /// <summary>
    /// Used for the zero-cost or override case. It advances the stage, hides every action button,
    /// fills the bar from 0 to 1 over 1s, sets the label to "1 / 1" and closes at 1.3s, 0.3s after
    /// the fill ends.
    /// </summary>
    public void CollectPressed()
    {
        if(_sceneryData != null)
        {
            _upgradeShowing = true;
            _sceneryData.AdvanceStage();

            if(CloseButton != null)
            {
                CloseButton.gameObject.SetActive(false);
            }
            if(CollectButton != null)
            {
                CollectButton.interactable = false;
                CollectButton.gameObject.SetActive(false);
            }
            if (ConnectButton != null)
            {
                ConnectButton.SetActive(false);
            }
            if(BoughtButton != null)
            {
                BoughtButton.SetActive(true);
            }

            if(ProgressBar != null && ProgressLabel != null)
            {
                SoundManager.PlaySFX("bar_fillup");
                LeanTween.value(ProgressBar.gameObject, 0f, 1f, 1f).setEase(LeanTweenType.easeOutQuad).setOnUpdate(ProgressCallback).setOnComplete(()=>{
                    ProgressLabel.text = "1 / 1 " + Localizer.Key("inbox_accepted");
                });
            }
            if(StageCheckmark != null)
            {
                StageCheckmark.SetActive(true);
            }

            LeanTween.delayedCall(gameObject, 1.3f, ()=>{ ClosePanel(); } );

            ClearTutorial();
        }
    }

    /// <summary>
    /// Only used by tweens started inside branches that have already checked ProgressBar is not
    /// null.
    /// </summary>
    private void ProgressCallback(float value)
    {
        ProgressBar.fillAmount = value;
    }

    private void CurrencyCallback(float value)
    {
        // Flooring keeps the counting label on whole numbers while the tween passes through
        // fractions.
        CurrencyLabel.text = Mathf.FloorToInt(value).ToString();
    }

    /// <summary>
    /// Reached from the close button, the end of a buy or collect, and social state changes. It
    /// restores the SAFARI state at once, slides the panel down 400 units over _animLength, and
    /// pops the menu after the same delay.
    /// </summary>
    public void ClosePanel()
    {
        SoundManager.PlaySFX("popup_close");
        GameManager.State = GameState.SAFARI;

        if(PanelAnim != null)
        {
            PanelAnim.Play(_animOut);
        }

        // Delayed closure for animation
        LeanTween.delayedCall(gameObject, _animLength, ()=>
        {
            // The main UI comes back only when no upgrade was started.
            if(SafariPanelController.instance != null && !_upgradeShowing)
            {
                SafariPanelController.instance.ShowMainUI(true, false);
            }

            MenuManager.PopMenu("SafariSignMenu");
        });

        // Handle UI Closing
        if(SoftInfoPanel != null)
        {
            // Cancels pending info-popup tweens, including its 3-second delayed hide, before
            // hiding it.
            LeanTween.cancel(SoftInfoPanel);
            SoftInfoPanel.SetActive(false);
        }

        if(MainPanel != null)
        {
            LeanTween.moveLocalY(MainPanel.gameObject, -400f, _animLength).setEase(LeanTweenType.easeInQuad);
        }

        ClearTutorial();
    }

    /// <summary>
    /// Runs after a login. Completed swaps Connect for Collect; RewardsGranted closes the sign and
    /// plays the scenery's upgrade animation; any other state closes both the sign and the safari
    /// park. Nothing happens if either button reference is missing.
    /// </summary>
    private void OnSocialAchievementStateChanged()
    {
        AchievementState targetState = _sceneryData.AchievementState;

        if (CollectButton != null && ConnectButton != null)
        {
            if (targetState == AchievementState.Completed)
            {
                CollectButton.gameObject.SetActive(true);
                ConnectButton.SetActive(false);
            }
            else if (targetState == AchievementState.RewardsGranted)
            {
                ClosePanel();

                if (_sceneryData != null)
                {
                    _sceneryData.playUpgradeAnimation();
                }
            }
            else
            {
                ClosePanel();
                SafariPanelController.instance.CloseSafariPark();
            }

        }
    }

    /// <summary>
    /// Runs the base handling first, then refreshes this menu from the scenery's achievement state.
    /// </summary>
    protected override void OnLoginCompleted(LoginResult result)
    {
        base.OnLoginCompleted(result);
        OnSocialAchievementStateChanged();
    }

    /// <summary>
    /// Only this path re-shows the sign on the scenery; the automatic closes after buy or collect
    /// call ClosePanel directly.
    /// </summary>
    public void CloseButtonPressed()
    {
        if(_sceneryData != null)
        {
            _sceneryData.ShowSign();
        }

        ClosePanel();
    }

    /// <summary>
    /// A balance of zero or less redirects to CompleteMoreMenu unless an upgrade is running.
    /// Otherwise it toggles the info popup: opening scales it in over _animLength, holds it for 3s
    /// and scales it out, and pressing again hides it early.
    /// </summary>
    public void SoftCurrencyInfo()
    {
        if(PlayerState.GetLeavesBalance() <= 0)
        {
            if(!_upgradeShowing)
            {
                CloseButtonPressed();
                MenuManager.PushMenu("CompleteMoreMenu");
            }
        }
        else if(SoftInfoPanel != null)
        {
            if(!SoftInfoPanel.activeInHierarchy)
            {
                SoftInfoPanel.transform.localScale = Vector3.zero;
                SoftInfoPanel.SetActive(true);
                SoundManager.PlaySFX("button_press");
                LeanTween.scale(SoftInfoPanel, Vector3.one, _animLength).setEase(LeanTweenType.easeOutBack).setOnComplete(()=>{
                    LeanTween.scale(SoftInfoPanel, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInBack).setDelay(3.0f).setOnComplete(()=>{
                        SoftInfoPanel.SetActive(false);
                    });
                });
            }
            else
            {
                LeanTween.cancel(SoftInfoPanel);
                // Resets to full scale so the hide tween starts from the same size even when it
                // interrupts the grow tween.
                SoftInfoPanel.transform.localScale = Vector3.one;
                LeanTween.scale(SoftInfoPanel, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInBack).setOnComplete(()=>{
                    SoftInfoPanel.SetActive(false);
                });
            }
        }
    }

    #endregion

    #region Tutorial
    /// <summary>
    /// During a tutorial the close button is hidden so the player has to act on the sign.
    /// </summary>
    private void CheckTutorial()
    {
        if(TutorialManager.IsPlayingTutorial() && CloseButton != null)
        {
            CloseButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Acts only while a tutorial is playing: it ends that tutorial and marks the GameIntro-6 step
    /// complete if it is not already. Buy, collect and ClosePanel all call it.
    /// </summary>
    private void ClearTutorial()
    {
        if(TutorialManager.IsPlayingTutorial())
        {
            TutorialManager.instance.EndCurrentTutorial();

            // Tutorial ends once we go beyond the first stage upgrade
            if(!PlayerState.IsTutorialCompleted("GameIntro-6"))
            {
                PlayerState.TutorialCompleted("GameIntro-6");
            }
        }
    }
    #endregion

    /// <summary>
    /// Cancels the tweens on each object this menu animates, plus the delayed calls bound to this
    /// gameObject, so no callback runs against destroyed UI.
    /// </summary>
    protected override void OnDestroy()
    {
        if(TopStagePanel != null)
        {
            LeanTween.cancel(TopStagePanel.gameObject);
        }
        if(ProgressBar != null)
        {
            LeanTween.cancel(ProgressBar.gameObject);
        }
        if(CurrencyLabel != null)
        {
            LeanTween.cancel(CurrencyLabel.gameObject);
        }
        if(CurrencyIcon != null)
        {
            LeanTween.cancel(CurrencyIcon.gameObject);
        }
        if(ProgressObject != null)
        {
            LeanTween.cancel(ProgressObject.gameObject);
        }
        if(ProgressLabel != null)
        {
            LeanTween.cancel(ProgressLabel.gameObject);
        }
        if(SoftInfoPanel != null)
        {
            LeanTween.cancel(SoftInfoPanel);
        }
        if(MainPanel != null)
        {
            LeanTween.cancel(MainPanel);
        }
        LeanTween.cancel(gameObject);
    }
}
