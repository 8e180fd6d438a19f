/*
 * Drives one level marker on the world map. UpdateState sets the node to Hidden, Revealed or
 * Playable. Normal nodes compare their level number with the player's progress, while
 * content-event nodes compare it with the active event's progress. The node then redraws its
 * locked and unlocked parts, mode icon and tint, stars and hard-level particle effect. Gaining
 * focus on a playable node pushes the pregame state. Win-streak visuals are a rainbow path segment
 * from the previous node and a reward bubble, rebuilt on world events that Init registers and
 * OnDespawned unregisters. Many updates run through LeanTween delayed calls, so those lambdas
 * recheck the fields before destroying anything.
 */
using UnityEngine;

public class LevelNode : TouchNode
{
    /// <summary>
    /// Tints for the mode overlay, picked by level type in SetMode. Any of them is replaced by grey
    /// when the node is not playable or is a hard level.
    /// </summary>
    private Color colorRace = new Color(1.0f, 0.45f, 0f);
    private Color colorTurtle = new Color(0f, 0.82f, 0.39f);
    private Color colorPopsicle = new Color(1.0f, 0.13f, 1.0f);
    private Color colorWaffle = new Color(0.48f, 0f, 99f);
    private Color colorGold = new Color(0f, 0.62f, 1.0f);
    private Color colorOrder = new Color(.91f, 0.73f, 0.06f);
    /// <summary>
    /// Hard-level particle instance. playHardLevelEffect or AnimReveal creates it. UpdateUI
    /// destroys it when the UI is hidden, and AnimHide and resetHardEffects destroy it too.
    /// </summary>
    private EffectController _hardLevelEffect;
    /// <summary>
    /// Set only by ContentEventInit. It switches UpdateState to the event-progress rule and changes
    /// how IsBoosterUnlocked answers.
    /// </summary>
    private bool _isContentEvent = false;
    private GameObject _pregameMenu;
    /// <summary>
    /// For normal nodes, UpdateState copies _state into _prevState before recomputing. The pair
    /// lets it detect a Revealed-to-Playable change for AnimPlayable, and lets playHardLevelEffect
    /// recreate its effect when the state changed.
    /// </summary>
    private LevelNodeState _state;
    private LevelNodeState _prevState;

    [Header("UI")]
    public GameObject UIObject;

    public GameObject NodeObject = null;

    public SpriteRenderer NodeParentSprite = null;
    public SSCanvas SSCanvas;
    public GameObject LockedParent;
    public GameObject UnlockedParent;
    public SpriteRenderer ModeSprite;
    public SpriteRenderer ModeColorOverlay;
    public TextMesh LevelNumberText;
    public GameObject StreakUIPrefab;

    public Sprite FrogIcon;
    public Sprite HippoIcon;
    public Sprite PandaIcon;
    public Sprite ParrotIcon;
    public Sprite PenguinIcon;
    public Sprite TurtleIcon;
    public Sprite HareIcon;
    public Sprite NodeBase;
    public Sprite NodeCenter;
    public Sprite HardBase;
    public Sprite HardBaseLocked;
    public Sprite HardCenter;

    /// <summary>
    /// UpdateStars only uses the first three entries, and only when the array holds at least three.
    /// </summary>
    public GameObject[] Stars;

    /// <summary>
    /// Rainbow segment drawn from the previous level's node to this one while this level lies
    /// inside the current win streak.
    /// </summary>
    private EffectController _winStreakPathSegment;

    /// <summary>
    /// Reward bubble spawned by UpdateWinStreakCloud. Its mere existence is what
    /// HasWinStreakRewards reports.
    /// </summary>
    private LevelNodeStreakUI _streakUIInstance = null;

    public int LevelNumber { get; set; }
    public string LevelName { get; set; }
    public bool IsContentEvent { get { return _isContentEvent; } }
    public bool Playable { get { return _state == LevelNodeState.Playable; } }
    public bool Revealed { get { return _state == LevelNodeState.Revealed; } }
    public bool Hidden { get { return _state == LevelNodeState.Hidden; } }

    /// <summary>
    /// Sets up a normal map level. It subscribes to three world events, and OnDespawned must run
    /// later to remove them.
    /// </summary>
    public void Init(int levelNum, PRTransform camView)
    {
        _isContentEvent = false;
        LevelNumber = levelNum;

        LevelName = LevelConfig.GetLevelName(LevelNumber);
        CameraView = camView;

        if (LevelNumberText != null)
        {
            LevelNumberText.text = levelNum.ToString();
        }

        WorldEventManager.RegisterForEvent(WorldEventType.WORLD_STATE_CHANGED, OnWorldStateChanged);
        WorldEventManager.RegisterForEvent(WorldEventType.PLAYER_ANIMAL_LOADED, onMapAnimalLoaded);
        WorldEventManager.RegisterForEvent(WorldEventType.LOCAL_PLAYER_MOVING, OnLocalPlayerMoving);

        // Puts the whole hierarchy on the "World" layer so every child renders and raycasts with
        // the map.
        Util.SetLayerAll(gameObject, LayerMask.NameToLayer("World"));

        // Stars are switched off first. UpdateStars returns early when the level has no record, so
        // an unplayed level stays starless.
        if (Stars != null)
        {
            for (int i = 0; i < Stars.Length; ++i)
            {
                Stars[i].SetActive(false);
            }
        }

        if (this.SSCanvas != null)
        {
            this.SSCanvas.SetAlpha(1.0f);
        }

        // The state is computed before the streak calls so that UI, mode tint and stars match it.
        // The streak bubble and path are then built without the intro animation, since animateIn
        // defaults to false.
        UpdateState();
        UpdateWinStreakUI();

        UpdateWinStreakPath();

        UpdateStars();
    }

    /// <summary>
    /// Linear search of the configured hard level numbers. It returns true only when LevelNumber
    /// appears in the list.
    /// </summary>
    public bool IsHard()
    {
        bool result = false;

        if (System.Array.IndexOf(GameConfig.instance.HardLevels, LevelNumber) != -1)
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Sets up a content-event node. Unlike Init, the name comes from the caller,
    /// PLAYER_ANIMAL_LOADED is not subscribed, and no stars or win-streak visuals are built.
    /// </summary>
    public void ContentEventInit(int levelNum, string levelName)
    {
        _isContentEvent = true;
        LevelNumber = levelNum;
        LevelName = levelName;

        if (LevelNumberText != null)
        {
            LevelNumberText.text = levelNum.ToString();
        }

        WorldEventManager.RegisterForEvent(WorldEventType.WORLD_STATE_CHANGED, OnWorldStateChanged);
        WorldEventManager.RegisterForEvent(WorldEventType.LOCAL_PLAYER_MOVING, OnLocalPlayerMoving);

        Util.SetLayerAll(gameObject, LayerMask.NameToLayer("World"));

        UpdateState();
    }

    /// <summary>
    /// A node is selectable only when it is Playable, no "InputBlocker" menu is open and no
    /// tutorial is playing.
    /// </summary>
    public override bool CanSelect()
    {
        bool ret = Playable &&
                   MenuManager.GetMenu("InputBlocker") == null &&
                   !TutorialManager.IsPlayingTutorial();
        return ret;
    }

    public override void Reset()
    {
        UpdateState();
    }

    /// <summary>
    /// Acts only when the node is not already focused, and the base class decides whether focus is
    /// granted. Analytics and the pregame push fire only when focus was actually gained, so a
    /// repeated focus request does not push a second pregame state. The result is false when the
    /// node was already focused.
    /// </summary>
    public override bool OnGainFocus()
    {
        bool ret = false;
        if (!HasFocus())
        {
            ret = base.OnGainFocus();
            if (HasFocus())
            {
                ServiceManager.Analytics.AppPopupClicked("Enter_LevelNode", ClickType.play);
                StartPregameMenu();
            }
        }
        return ret;
    }

    /// <summary>
    /// A tap only plays the touch animation. The pregame menu is opened through the focus path in
    /// OnGainFocus.
    /// </summary>
    public override void OnTap()
    {
        if (CanSelect())
        {
            PlayTouchAnim();
        }
    }

    public string GetLevelString()
    {
        return LevelConfig.GetLevelName(LevelNumber);
    }

    /// <summary>
    /// Removes the node tutorial arrow while the player is below the safari-tutorial level. It then
    /// pushes the pregame action for this level and closes the park favourite panel when a park
    /// controller exists.
    /// </summary>
    public void StartPregameMenu()
    {
        if (PlayerState.MaxLevelCompleted < GameConfig.instance.LevelToShowSafariTutorial)
        {
            MenuManager.PopMenu("NodeTutorialArrow", 0.25f);
        }

        GameManager.PushState(new ActionPreGame(LevelNumber));

        if (ParkController.instance != null)
            ParkController.instance.CloseFavorite();
    }

    /// <summary>
    /// Recomputes the state and rebuilds the streak bubble with animation. The path segment is
    /// hidden only when the streak has dropped to zero. A nonzero streak leaves the path as it is,
    /// and OnLocalPlayerMoving updates it instead.
    /// </summary>
    protected void OnWorldStateChanged(object param)
    {
        UpdateState();

        // this gets called when character has been paused,
        // so animate the things back
        UpdateWinStreakUI(true);
        if(PlayerState.GetWinStreak() == 0)
        {
            UpdateWinStreakPath(false);
        }
    }

    /// <summary>
    /// Rebuilds the path with animateIn set. In UpdateWinStreakPath only the segment ending at the
    /// next playable level actually animates.
    /// </summary>
    protected void OnLocalPlayerMoving(object param)
    {
        UpdateWinStreakPath(true);
    }

    /// <summary>
    /// After the base handles the flag, UpdateUI reapplies canvas fade, bubble, hard effect and
    /// path visibility.
    /// </summary>
    public override void ShowUI(bool showUI)
    {
        base.ShowUI(showUI);
        UpdateUI();
    }

    public void ShowNodeSprite(bool show)
    {
        if (NodeParentSprite != null)
        {
            NodeParentSprite.enabled = show;
        }
        if (ModeColorOverlay != null)
        {
            ModeColorOverlay.enabled = show;
        }
    }

    /// <summary>
    /// The locked parent is visible only while Hidden, and the unlocked parent in every other
    /// state. Nothing changes unless both parents are assigned.
    /// </summary>
    private void RevealCheck()
    {
        if (LockedParent != null && UnlockedParent != null)
        {
            LockedParent.SetActive(Hidden);
            UnlockedParent.SetActive(!Hidden);
        }
    }

    /// <summary>
    /// RevealCheck always runs. Everything else depends on SSCanvas being assigned. When _UIActive
    /// is set, it fades in and shows the bubble, hard effect and path; otherwise it fades out,
    /// hides the bubble and path and destroys the hard effect.
    /// </summary>
    private void UpdateUI()
    {
        RevealCheck();

        if (this.SSCanvas != null)
        {
            if (_UIActive)
            {
                this.SSCanvas.FadeToAlpha(1.0f);
                ShowStreakUI(true);

                playHardLevelEffect();

                ShowWinStreakPathSegment(true);
            }
            else
            {
                this.SSCanvas.FadeToAlpha(0.0f);
                ShowStreakUI(false);
                
                if (_hardLevelEffect != null)
                {
                    Destroy(_hardLevelEffect.gameObject);
                    _hardLevelEffect = null;
                }

                ShowWinStreakPathSegment(false);
            }
        }
    }

    private void ShowStreakUI(bool value)
    {
        if(_streakUIInstance != null)
            _streakUIInstance.gameObject.SetActive(value);
    }

    /// <summary>
    /// Returns true whenever a bubble instance exists. This includes a bubble still collecting or
    /// dismissing during the 3-second wait before it is destroyed.
    /// </summary>
    public bool HasWinStreakRewards()
    {
        bool result = false;

        if (_streakUIInstance != null)
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Starts from the locked effect and the locked base sprite, and a Playable node switches both
    /// to the active versions. Hidden nodes get no particle effect but still receive the locked
    /// sprite. An existing effect is recreated only when _state differs from _prevState. For
    /// example, on Revealed to Playable the locked effect is destroyed and the active one created
    /// at the node's position. The sprite swap needs NodeParentSprite and ModeColorOverlay both
    /// assigned.
    /// </summary>
    private void playHardLevelEffect()
    {
        if (IsHard())
        {
            EffectData data = ParticleManager.instance.HardLevelLockedEffect;
            Sprite sprite = HardBaseLocked;

            if (_state == LevelNodeState.Playable || _state == LevelNodeState.Revealed)
            {
                if (_state == LevelNodeState.Playable)
                {
                    data = ParticleManager.instance.HardLevelEffect;
                    sprite = HardBase;
                }


                if (_hardLevelEffect == null)
                {
                    _hardLevelEffect = ParticleManager.instance.CreateEffect(data, transform.position, transform.rotation);
                }
                else
                {
                    //if the level state changes, recreate the effect
                    if (_state != _prevState)
                    {
                        Destroy(_hardLevelEffect.gameObject);
                        _hardLevelEffect = ParticleManager.instance.CreateEffect(data, transform.position, transform.rotation);
                    }
                }
            }

            //set sprite of the level
            if (sprite != null && NodeParentSprite != null && ModeColorOverlay != null)
            {
                NodeParentSprite.sprite = sprite;
                ModeColorOverlay.sprite = HardCenter;
            }
        }
    }

    /// <summary>
    /// Normal nodes start as Hidden. A level at or below GameManager.MaxPlayableLevel becomes
    /// Revealed, and it becomes Playable if it is level 1 or at most one past the highest completed
    /// level. For example, with max playable 50 and 10 levels completed, level 11 is Playable,
    /// levels 12 to 50 are Revealed and level 51 is Hidden.
    /// </summary>
    public void UpdateState()
    {
        if (!_isContentEvent)
        {
            _prevState = _state;
            _state = LevelNodeState.Hidden;
            //check whether visible (show UI)
            if (LevelNumber <= GameManager.MaxPlayableLevel)
            {
                _state = LevelNodeState.Revealed;

                //Check whether playable
                if (LevelNumber == 1 || LevelNumber <= PlayerState.MaxLevelCompleted + 1)
                {
                    _state = LevelNodeState.Playable;
                }
            }

            // The order matters. UpdateUI picks the hard effect from the new state, SetMode greys
            // the tint using Playable, and UpdateStars hides the stars when Hidden.
            UpdateUI();

            //Update mode
            SetMode(LevelNumber);

            //Update stars
            UpdateStars();

            // Only a Revealed-to-Playable change bounces the node. A jump straight from Hidden to
            // Playable does not.
            if (_state == LevelNodeState.Playable && _prevState == LevelNodeState.Revealed)
            {
                AnimPlayable();
            }
        }
        else
        {
            // _prevState is forced to Revealed on every call. So the node that matches the event
            // progress runs AnimPlayable each time UpdateState runs.
            _prevState = LevelNodeState.Revealed;

            // With no active content event the progress stays 0, so only a node numbered 0 could
            // become Playable.
            int progressLevel = 0;
            ContentEvent evt = ServiceManager.SocialEventsManager.GetActiveEvent<ContentEvent>();
            if (evt != null)
            {
                progressLevel = evt.Progress;
            }

            if (LevelNumber == progressLevel)
            {
                _state = LevelNodeState.Playable;
            }
            else
            {
                _state = LevelNodeState.Revealed;
            }

            // The mode is looked up from the event level's name through LevelConfig rather than
            // from the node's own number.
            SetMode(LevelConfig.GetLevelNum(LevelName));

            if(_state == LevelNodeState.Playable && _prevState == LevelNodeState.Revealed)
            {
                AnimPlayable();
            }
        }
    }

    /// <summary>
    /// Destroys the bubble at once, then rebuilds it with animation one second later.
    /// </summary>
    private void onMapAnimalLoaded(object param)
    {
        // clear the old node and re-create it after a short delay
        // this is for when WORLD_STATE_CHANGED is fired when the character is finished loading (meaning
        // the pause is surely over)

        ClearWinStreakUI();

        float delay = 1f;
        LeanTween.delayedCall(gameObject, delay, () => { UpdateWinStreakUI(true); });
    }

    private void ClearWinStreakUI()
    {
        if (_streakUIInstance != null)
        {
            Destroy(_streakUIInstance.gameObject);
            _streakUIInstance = null;
        }
    }

    /// <summary>
    /// Bubbles are considered only when ClampLevelGlobal leaves the level number unchanged and the
    /// rainbow path may show. levelDifference is the distance from the next playable level. For a
    /// later level, totalStreak is the current streak plus that distance. Example: 10 levels
    /// completed, a streak of 2, node 13: the difference is 2 and the total is 4. If a tier unlocks
    /// at 4 wins, the bubble spawns after 4 path-intro durations.
    /// </summary>
    private void UpdateWinStreakUI(bool animateIn = false)
    {
        bool shouldHaveStreak = false;
        bool removeImmediately = false;

        // only show for the next playable level
        if(LevelNumber == GameManager.ClampLevelGlobal(LevelNumber) && WinStreakUtils.CanShowRainbowPath)
        {
            int levelDifference = LevelNumber - (PlayerState.MaxLevelCompleted + 1);
            if(levelDifference > 0)
            {
                AnimalWinStreak winStreakInfo = WinStreakUtils.GetActiveWinStreak();
                if(winStreakInfo != null && winStreakInfo.Tiers != null && StreakUIPrefab != null)
                {
                    int currentStreak = PlayerState.GetWinStreak();
                    int totalStreak = currentStreak + levelDifference;
                    foreach(var tier in winStreakInfo.Tiers)
                    {
                        if (tier.WinsToUnlock == totalStreak)
                        {
                            // The delay grows with totalStreak, so each bubble appears after the
                            // path segments ahead of it have animated in. Every tier whose
                            // WinsToUnlock matches schedules its own cloud.
                            float delay = GameConfig.instance.Environment.WinStreakPathSegmentIntroDuration * totalStreak;
                            UpdateWinStreakCloud(delay, winStreakInfo.GetRewardsForStreak(totalStreak), winStreakInfo.GetInstantRewardsForStreak(totalStreak));
                            shouldHaveStreak = true;
                        }
                    }
                }
            }
            else if(levelDifference == 0)
            {
                // this is the current level on the node, collect the rewards immediately
                removeImmediately = true;
            }
        }

        // clear current bubble, if we shouldn't have one
        if(!shouldHaveStreak && _streakUIInstance != null)
        {
            if (removeImmediately)
            {
                _streakUIInstance.Collect();
            }
            else
            {
                _streakUIInstance.Dismiss();
            }
            LeanTween.delayedCall(gameObject, 3f, () => {
                if (_streakUIInstance != null)
                {
                    Destroy(_streakUIInstance.gameObject);
                    _streakUIInstance = null;
                }
            });
        }
    }

    /// <summary>
    /// Does nothing when the rainbow path is disabled. The streak covers the levels after
    /// MaxLevelCompleted + 1 - streak up to MaxLevelCompleted + 1. Example: 10 completed and a
    /// streak of 3 gives levels 9, 10 and 11 segments, drawn from 8, 9 and 10. Only level 11
    /// animates in.
    /// </summary>
    private void UpdateWinStreakPath(bool animateIn = false)
    {
        if (WinStreakUtils.CanShowRainbowPath)
        {
            int currentWinStreak = PlayerState.GetWinStreak();
            if (currentWinStreak > 0)
            {
                int firstWinStreakLevel = PlayerState.MaxLevelCompleted + 1 - currentWinStreak;
                if (LevelNumber > firstWinStreakLevel && LevelNumber <= PlayerState.MaxLevelCompleted + 1)
                {
                    // won't animate in if this is the current (first new level)
                    bool thisIsTheAnimatingSegment = false;
                    if(LevelNumber == PlayerState.MaxLevelCompleted + 1)
                    {
                        thisIsTheAnimatingSegment = true;
                    }

                    UpdateWinStreakPathSegment(animateIn && thisIsTheAnimatingSegment, 0f);
                }
                else
                {
                    // A node outside the streak range hides its segment, then destroys it once the
                    // returned hide duration has elapsed.
                    if (_winStreakPathSegment != null)
                    {
                        float delay = ShowWinStreakPathSegment(false); // we will remove this node after the animation has finished
                        LeanTween.delayedCall(gameObject, delay, () => {
                            if (_winStreakPathSegment != null)
                            {
                                Destroy(_winStreakPathSegment.gameObject);
                                _winStreakPathSegment = null;
                            }
                        });
                    }
                }
            }
            else
            {
                if (_winStreakPathSegment != null)
                {
                    float delay = ShowWinStreakPathSegment(false); // we will remove this node after the animation has finished
                    LeanTween.delayedCall(gameObject, delay, () => {
                        if (_winStreakPathSegment != null)
                        {
                            Destroy(_winStreakPathSegment.gameObject);
                            _winStreakPathSegment = null;
                        }
                    });
                }
            }
        }
    }

    // returns duration of the animation
    private float ShowWinStreakPathSegment(bool show)
    {
        // The fixed 0.3 seconds is both the show or hide duration handed to the segment and the
        // value returned. It is returned even when no segment exists.
        float delay = 0.3f;
        if (_winStreakPathSegment != null )
        {
            var pathShow = _winStreakPathSegment.GetComponentInChildren<MapLevelWinStreakSegment>();
            if(pathShow != null)
            {
                pathShow.Show(show, delay);
            }
        }

        return delay;
    }

    /// <summary>
    /// Creates a segment only if none exists, so an existing segment is never restarted and
    /// animateIn matters only on creation. The path is started only when TrackManager returns a
    /// node for the previous level number. Otherwise the effect is created but never linked.
    /// </summary>
    private void UpdateWinStreakPathSegment(bool animateIn, float delay)
    {
        if (this._winStreakPathSegment == null)
        {
            _winStreakPathSegment = ParticleManager.instance.CreateEffect(ParticleManager.instance.MapLevelWinStreakSegmentEffect, transform.position, new Quaternion(), -1f);
            if (_winStreakPathSegment != null)
            {
                var pathSegmentScript = _winStreakPathSegment.GetComponentInChildren<MapLevelWinStreakSegment>();
                if (pathSegmentScript != null)
                {
                    LevelNode nodePrev = TrackManager.GetLevelNode(LevelNumber - 1);
                    if (nodePrev != null)
                    {
                        pathSegmentScript.StartPath(nodePrev.transform, transform, animateIn, delay);
                    }
                }
            }
        }
    }

    /// <summary>
    /// After the delay, it spawns a bubble if none exists. It then parents the bubble to this node
    /// one unit along local x and initialises it with the tier's rewards. Repeated calls reuse and
    /// reinitialise the same instance.
    /// </summary>
    private void UpdateWinStreakCloud(float delay, CountablePregameItem[] rewards, SerializedRedeemableItem[] instantRewards)
    {
        LeanTween.delayedCall(gameObject, delay, () => {

            if(_streakUIInstance == null)
                _streakUIInstance = Util.Spawn<LevelNodeStreakUI>(StreakUIPrefab);

            if(_streakUIInstance != null)
            {
                _streakUIInstance.transform.SetParent(transform);
                _streakUIInstance.transform.localPosition = new Vector3(1f, 0, 0);

                _streakUIInstance.Init(rewards, instantRewards, true);
            }
        });
    }

    /// <summary>
    /// Needs both renderers assigned. It shrinks the icon to 0.8 and maps the level type string to
    /// a tint and an animal icon, with unknown types taking the default branch. Grey then overrides
    /// the tint for any non-playable or hard node, including content-event nodes that are not at
    /// the event's progress.
    /// </summary>
    private void SetMode(int levelNum)
    {
        if (ModeSprite != null && ModeColorOverlay != null)
        {
            ModeSprite.transform.localScale = Vector3.one * 0.8f;

            Color color = Color.grey;
            Sprite image = null;
            string levelType = LevelConfig.GetLevelType(levelNum);
            switch (levelType)
            {
                case "path":
                    color = colorTurtle;
                    image = TurtleIcon;
                    break;
                case "race":
                    color = colorRace;
                    image = HareIcon;
                    break;
                case "gold":
                    color = colorGold;
                    image = PenguinIcon;
                    break;
                case "pop":
                    color = colorPopsicle;
                    image = ParrotIcon;
                    break;
                case "waffle":
                    color = colorWaffle;
                    image = PandaIcon;
                    break;
                case "hippo":
                    color = colorOrder;
                    image = HippoIcon;
                    break;
                default:
                    //default to turtle type
                    color = colorRace;
                    image = TurtleIcon;
                    break;
            }

            if (!Playable || IsHard())
            {
                color = Color.grey;
            }

            ModeColorOverlay.color = color;
            ModeSprite.sprite = image;
        }
    }

    /// <summary>
    /// Animates a hidden level out
    /// </summary>
    public void AnimHide()
    {
        // The scale drops to zero instantly, with no tween.
        if (NodeObject != null)
        {
            NodeObject.transform.localScale = Vector3.zero;
        }

        if (_hardLevelEffect != null)
        {
            Destroy(_hardLevelEffect.gameObject);
            _hardLevelEffect = null;
        }
    }

    /// <summary>
    /// Reveal level via animation
    /// </summary>
    public void AnimReveal(float addedDelay = 0.0f)
    {
        if (NodeObject != null)
        {
            // Staggers the pop-in along the track at 0.1 seconds per level past
            // TrackManager.FirstLevel, capped at 1 second. Example: with first level 20, level 23
            // waits 0.3 seconds and level 35 waits 1.0 second.
            float delay = Mathf.Clamp01((LevelNumber - TrackManager.FirstLevel) * 0.1f);

            NodeObject.transform.localScale = Vector3.zero;
            LeanTween.scale(NodeObject, Vector3.one, 1.0f).setEase(LeanTweenType.easeOutElastic).setDelay(delay + addedDelay);

            // A hard node gets the active hard effect when its scale-in begins, whatever its
            // state, unless another path has created one by then.
            if (IsHard() && _hardLevelEffect == null)
            {
                LeanTween.delayedCall(NodeObject, delay + addedDelay, () => {
                    if (_hardLevelEffect == null)
                    {
                        _hardLevelEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.HardLevelEffect, transform.position, transform.rotation);
                    }
                });
            }
        }
    }

    public void AnimPlayable()
    {
        // With a streak running, the squash waits one path-segment intro so the bounce follows the
        // rainbow reaching this node.
        float initDelay = 0f;
        if (PlayerState.GetWinStreak() > 0)
        {
            initDelay = GameConfig.instance.Environment.WinStreakPathSegmentIntroDuration;
        }

        LeanTween.delayedCall(gameObject, initDelay, ()=>
        {
            if (NodeObject != null)
            {
                // A squash and stretch: x widens to 1.15 and y shrinks to 0.9 over 0.2 seconds,
                // then each springs back to 1 with an elastic ease over 1 second.
                LeanTween.scaleX(NodeObject, 1.15f, 0.2f).setEase(LeanTweenType.easeOutExpo).setOnComplete(delegate ()
                {
                    LeanTween.scaleX(NodeObject, 1f, 1f).setEase(LeanTweenType.easeOutElastic);
                });

                LeanTween.scaleY(NodeObject, 0.9f, 0.2f).setEase(LeanTweenType.easeOutExpo).setOnComplete(delegate ()
                {
                    LeanTween.scaleY(NodeObject, 1f, 1f).setEase(LeanTweenType.easeOutElastic);
                });
            }
        });
    }

    public void UpdateStars(bool animateIn = false, bool fromSafari = false)
    {
        // With no record for the level, the stars are left as they are.
        LevelRecord record = PlayerState.GetLevelRecord(LevelNumber);

        if (record != null)
        {
            int numStars = record.Stars;

            Assert.That(numStars >= 0, "Cannot set stars to a negative number: " + numStars);
            Assert.That(numStars <= 3, "Stars being set too high, max is " + 3 + ": " + numStars);

            // Out-of-range counts are reported by the asserts and then clamped to 0..3.
            numStars = Mathf.Clamp(numStars, 0, 3);

            if (Stars != null && Stars.Length >= 3)
            {
                for (int i = 0; i < 3; ++i)
                {
                    // Star i shows when more than i stars were earned and the node is not Hidden.
                    // Two stars, for example, show stars 0 and 1.
                    var showStar = numStars > i && !Hidden;

                    if (Stars[i] != null)
                    {
                        Stars[i].SetActive(showStar);

                        if (animateIn)
                        {
                            if (showStar)
                            {
                                // Each shown star scales up from zero along the configured curve
                                // after i × cascade. Sound and burst effect are offset by the same
                                // step. With a cascade of 0.2, star 1 starts at 0.2 seconds and
                                // star 2 at 0.4.
                                float cascadeRate = GameConfig.instance.Environment.StarCascadeDelay;
                                float duration = GameConfig.instance.Environment.StarScaleDuration;
                                AnimationCurve curve = GameConfig.instance.Environment.StarScaleCurve;
                                var currentStar = Stars[i];

                                if (i == 0)
                                    SoundManager.PlaySFX("star_levelnode_01", 0, currentStar);
                                if (i == 1)
                                    SoundManager.PlaySFX("star_levelnode_02", cascadeRate, currentStar);
                                if (i == 2)
                                    SoundManager.PlaySFX("star_levelnode_03", cascadeRate*2, currentStar);

                                LeanTween.delayedCall(currentStar, i*cascadeRate, () => {
                                    ParticleManager.instance.CreateEffect(ParticleManager.instance.MapStarActivatedEffect, currentStar.transform.position, new Quaternion());
                                });

                                Stars[i].transform.localScale = Vector3.zero;
                                LeanTween.scale(Stars[i], Vector3.one, duration).setDelay(i * cascadeRate).animationCurve = curve;
                            }
                        }
                        else
                        {
                            if (showStar)
                            {
                                // Coming back from safari without animateIn, sounds and scale
                                // starts use half the cascade spacing. Each star scales over one
                                // full cascade delay with an elastic ease.
                                if (fromSafari)
                                {
                                    float starCascadeRate = GameConfig.instance.Environment.StarCascadeDelay * .5f;    //play sound a little earlier than the cascade rate for each star
                                    float cascadeRate = GameConfig.instance.Environment.StarCascadeDelay;
                                    var currentStar = Stars[i];

                                    if (i == 0)
                                        SoundManager.PlaySFX("star_levelnode_01", 0.01f, currentStar);
                                    if (i == 1)
                                        SoundManager.PlaySFX("star_levelnode_02", starCascadeRate, currentStar);
                                    if (i == 2)
                                        SoundManager.PlaySFX("star_levelnode_03", starCascadeRate*2, currentStar);

                                    Stars[i].transform.localScale = Vector3.zero;
                                    LeanTween.scale(Stars[i], Vector3.one, cascadeRate).setEase(LeanTweenType.easeOutElastic).setDelay(i * starCascadeRate);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// For normal nodes, the booster also counts as unlocked on the unlock level itself before that
    /// level is completed. Content-event nodes need MaxLevelCompleted to reach the unlock level.
    /// </summary>
    public bool IsBoosterUnlocked(int UnlockAtLevel)
    {
        bool retVal = false;

        if (IsContentEvent)
        {
            retVal = PlayerState.MaxLevelCompleted >= UnlockAtLevel;
        }
        else
        {
            retVal = PlayerState.MaxLevelCompleted >= UnlockAtLevel || LevelNumber == UnlockAtLevel;
        }
        

        return retVal;
    }

    /// <summary>
    /// Destroys the hard effect and restores the normal base and center sprites, so a pooled node
    /// starts from the plain look.
    /// </summary>
    private void resetHardEffects()
    {
        if (_hardLevelEffect != null)
        {
            Destroy(_hardLevelEffect.gameObject);
            _hardLevelEffect = null;
        }

        //set sprite of the level
        if (NodeBase != null && NodeParentSprite != null && ModeColorOverlay != null)
        {
            NodeParentSprite.sprite = NodeBase;
            if (ModeColorOverlay != null)
            {
                ModeColorOverlay.sprite = NodeCenter;
            }
        }
    }

    /// <summary>
    /// Routes destruction through OnDespawned so that pooled and destroyed nodes share one
    /// teardown.
    /// </summary>
    private void OnDestroy()
    {
        OnDespawned();
    }

    /// <summary>
    /// Cancels tweens on NodeObject and each star, and destroys the path segment. It also
    /// unregisters all three world events, including PLAYER_ANIMAL_LOADED, which ContentEventInit
    /// never registered.
    /// </summary>
    protected override void OnDespawned()
    {
        base.OnDespawned();

        resetHardEffects();

        if (NodeObject != null)
        {
            LeanTween.cancel(NodeObject);
        }

        if (Stars != null)
        {
            for (int i = 0; i < Stars.Length; ++i)
            {
                if (Stars[i] != null)
                {
                    LeanTween.cancel(Stars[i]);
                }
            }
        }

        if(_winStreakPathSegment != null)
        {
            Destroy(_winStreakPathSegment.gameObject);
        }

        WorldEventManager.UnRegisterForEvent(WorldEventType.WORLD_STATE_CHANGED, OnWorldStateChanged);
        WorldEventManager.UnRegisterForEvent(WorldEventType.LOCAL_PLAYER_MOVING, OnLocalPlayerMoving);
        WorldEventManager.UnRegisterForEvent(WorldEventType.PLAYER_ANIMAL_LOADED, onMapAnimalLoaded);

    }
}
