/*
 * Drives one animal card in a Unity UI. It shows the animal's 3D model on the UI layer, a
 * description label that can alternate between two localized texts, a select button, and a
 * vertical win-streak bar with ticks, win-count labels and reward-tier clouds. Init accepts new
 * data only when the animal name changes; it then builds the streak bar through LoadStreak and
 * spawns the model through UpdateState and loadAnimal. Tweens and timed invokes run on the label,
 * the info bubble and the tier objects, and ResetQuoteAnim, LoadStreak and OnDestroy cancel them
 * before rebuilding or teardown. The _ticks, _winsLabels and _tiers lists own the instantiated
 * copies, which are destroyed and rebuilt on every LoadStreak.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class AnimalStreakItem : MonoBehaviour {

    /// <summary>
    /// Init caches this object's Button and ButtonTextPressed components. loadAnimal shows or hides
    /// the object by unlock state, and HideDetails shifts its position.
    /// </summary>
    public GameObject SelectButton;
    private Button _selectButton;
    private ButtonTextPressed _selectButtonText;
    public Transform AnimalLocator;
    public Text AnimalLabel;
    /// <summary>
    /// After the model spawns, the shadow is moved to the model's position and takes the model's
    /// body transform as its caster.
    /// </summary>
    public BlobShadowController AnimalShadow;       
    public GameObject StreakParent;
    public Image[] TierIcons;
    public GameObject TierGroup;
    public GameObject TierActiveGroup;
    public CanvasGroup StreakBarParent;
    public Image ProgressBar;    
    public GameObject Tick;
    public GameObject WinsLabel;
    public GameObject TickGroup;
    /// <summary>
    /// Template instantiated once per tier. Its first child is treated as the cloud that holds the
    /// reward info and sets the cloud width.
    /// </summary>
    public GameObject RewardTier;
    public RectTransform ProgressBarBorder;
    public GameObject QuestionMark;
    public GameObject BubbleParent;
    public Text BubbleText;
    public GameObject CurrentWinsPanel;
    public Text CurrentWinsLabel;
    public GameObject SpecialAnimalPanel;
    public GameObject SpecialAnimalSmallPanel;
    public Image SpecialAnimalBanner;
    public Image SpecialAnimalBackground;
    public Image SpecialAnimalSmallBanner;
    
    /// <summary>
    /// Overwritten in LoadStreak only when this animal is the current favorite. Otherwise it keeps
    /// its previous value, which is 0 by default.
    /// </summary>
    [HideInInspector]
    public int PlayerWins;
    [HideInInspector]
    public int MaxWins;
    
    private AnimalData _data;
    private GameObject _animalObj;
    /// <summary>
    /// Tick copies, destroyed and refilled by clearTicks on each LoadStreak.
    /// </summary>
    private List<GameObject> _ticks;
    private List<GameObject> _winsLabels;
    /// <summary>
    /// Tier objects in the order LoadStreak creates them. showProgress and OnDestroy index into
    /// this list.
    /// </summary>
    private List<GameObject> _tiers;
    /// <summary>
    /// Effect spawned by AnimalSelected. OnDisable deactivates and releases it so it does not
    /// linger after the card is hidden.
    /// </summary>
    private EffectController _favEffect;
    private bool _showProgress;
    /// <summary>
    /// Records which text SwapDescription fades to next. While false the next swap shows
    /// "win_streak_desc"; while true it shows the per-animal streak text. It flips as soon as a
    /// swap starts, not when the fade ends.
    /// </summary>
    private bool _showingNormalDesc;
    
    /// <summary>
    /// Seconds the info bubble stays up after the last ShowItemInfo call.
    /// </summary>
    private const float _bubbleDelayHide = 4.0f;
    /// <summary>
    /// Seconds between the end of one description fade-in and the start of the next swap.
    /// </summary>
    private const float _descSwitchDelay = 6.25f;

    /// <summary>
    /// Static, so the length-mismatch warning in populateRewards is logged once for all cards
    /// together, not once per card.
    /// </summary>
    private static bool _isWarned = false;

    private const string _streakPrefix = "winstreak_desc_";
    private const string ANIM_NAME_INTRO = "Intro";
    private const string ANIM_NAME_CELEBRATEUP = "CelebrateUp";
    private const string ANIM_NAME_CELEBRATEDOWN = "CelebrateDown";

    /// <summary>
    /// Starts the description alternation only when the win-streak test is on and the player has
    /// completed at least the early streak level.
    /// </summary>
    void Start() {
        if (GameConfig.instance.AbTests.WinStreaks && PlayerState.MaxLevelCompleted >= GameConfig.instance.WinStreakEarlyLevel) {
            ResetQuoteAnim(true);
        }
    }
    
    /// <summary>
    /// When called again with the same animal, Init rebuilds nothing; it only re-shows the small
    /// special panel for special-unlock animals. With lockedLayout the streak bar is neither
    /// toggled nor built and the current-wins panel is hidden, but the model still loads.
    /// </summary>
    public void Init(AnimalData data, bool isShowingStreaks, bool animateProgress, bool animateCloudIntro = false, 
        bool showProgress = true, bool lockedLayout = false) {

        if (SelectButton != null) {
            _selectButton = SelectButton.GetComponent<Button>();
            _selectButtonText = SelectButton.GetComponent<ButtonTextPressed>();
        }

        // A null incoming value never replaces existing data. When _data is null the incoming
        // value is stored as is, even when it is also null, and then nothing else runs.
        if (_data == null || (_data != null && data != null && _data.Name != data.Name)) {
            _data = data;
            _showProgress = showProgress;
            
            // Without a StreakBarParent the model is not loaded either, because UpdateState is
            // skipped.
            if (_data != null && StreakBarParent != null) {
                if (!lockedLayout) {
                    StreakBarParent.gameObject.SetActive(isShowingStreaks);
                    LoadStreak(animateProgress, animateCloudIntro);
                }
                else if (CurrentWinsPanel != null) {
                    CurrentWinsPanel.SetActive(false);
                }
                
                UpdateState();
            }
        }
        else if (_data != null && data != null && _data.Name == data.Name && _data.IsSpecialUnlock && 
            SpecialAnimalSmallPanel != null) {
            SpecialAnimalSmallPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Releasing the reference also means a later AnimalSelected creates a fresh effect.
    /// </summary>
    void OnDisable() {
        if (_favEffect != null) {
            _favEffect.gameObject.SetActive(false);
            _favEffect = null;
        }
    }
    
    /// <summary>
    /// Switches to a compact layout. The offsets are added to the current positions, so every call
    /// moves the elements again. With the win-streak test on, the button, model and question mark
    /// drop 30 units. With it off, the label is repositioned, the button rises 13 and the model and
    /// question mark rise 18.
    /// </summary>
    public void HideDetails() {        
        if (StreakParent != null) {
            StreakParent.SetActive(false);
        }
        
        if (AnimalLabel != null) {
            if (GameConfig.instance.AbTests.WinStreaks) {
                AnimalLabel.gameObject.SetActive(false);
            }
            else {
                AnimalLabel.gameObject.SetActive(true);
                RectTransform labelRect = AnimalLabel.GetComponent<RectTransform>();
                if (labelRect != null) {
                    labelRect.anchoredPosition = new Vector2(0f, -8f);
                    labelRect.sizeDelta = new Vector2(labelRect.sizeDelta.x, 50f);
                }
            }
        }

        if (WinsLabel != null) {
            WinsLabel.SetActive(false);
        }

        float offsetY = -30f;
        if (!GameConfig.instance.AbTests.WinStreaks) {
            offsetY = 13f;
        }
        if (SelectButton != null) {
            RectTransform rt = SelectButton.GetComponent<RectTransform>();
            if (rt != null) {
                rt.anchoredPosition = new Vector2(0f, rt.anchoredPosition.y + offsetY);
            }
        }

        // offsetY is reused here, so with the test on the model and question mark get the same -30
        // as the button.
        if (!GameConfig.instance.AbTests.WinStreaks) {
            offsetY = 18f;
        }
        if (AnimalLocator != null) {
            RectTransform rt = AnimalLocator.GetComponent<RectTransform>();
            if (rt != null) {
                rt.anchoredPosition = new Vector2(0f, rt.anchoredPosition.y + offsetY);
            }
        }

        if (QuestionMark != null) {
            RectTransform rt = QuestionMark.GetComponent<RectTransform>();
            if (rt != null) {
                rt.anchoredPosition = new Vector2(0f, rt.anchoredPosition.y + offsetY);
            }
        }
    }

    /// <summary>
    /// Each call fades the label out over 0.7s, replaces its text, fades it back in over 0.7s, and
    /// then schedules itself after _descSwitchDelay. One full cycle per text is therefore 0.7 + 0.7
    /// + 6.25 = 7.65 seconds. The chain continues until ResetQuoteAnim or OnDestroy cancels it.
    /// </summary>
    private void SwapDescription() {
        if (AnimalLabel != null) {
            if (_showingNormalDesc) {
                LeanTween.value(AnimalLabel.gameObject, 1f, 0f, 0.7f).setOnUpdate(TweenDescCallback).setOnComplete(() => {
                    // This is re-checked inside the callback because the label or data may be gone
                    // by the time the 0.7s fade completes.
                    if (AnimalLabel != null && _data != null) {
                        AnimalLabel.text = Localizer.Key(_streakPrefix + _data.Name);
                        LeanTween.value(AnimalLabel.gameObject, 0f, 1f, 0.7f).setOnUpdate(TweenDescCallback).setOnComplete(() => {
                            Util.Invoke(this, SwapDescription, _descSwitchDelay);
                        });
                    }
                });
            }
            else {
                LeanTween.value(AnimalLabel.gameObject, 1f, 0f, 0.7f).setOnUpdate(TweenDescCallback).setOnComplete(() => {
                    if (AnimalLabel != null) {
                        AnimalLabel.text = Localizer.Key("win_streak_desc");
                        LeanTween.value(AnimalLabel.gameObject, 0f, 1f, 0.7f).setOnUpdate(TweenDescCallback).setOnComplete(() => {
                            Util.Invoke(this, SwapDescription, _descSwitchDelay);
                        });
                    }
                });
            }
            // The flag flips before either fade finishes. A ResetQuoteAnim call in between resets
            // it to false and cancels the pending tweens.
            _showingNormalDesc = !_showingNormalDesc;
        }
    }

    /// <summary>
    /// Only alpha animates. The RGB matches the color ResetQuoteAnim restores at full alpha, so a
    /// cancelled fade leaves no tint change.
    /// </summary>
    private void TweenDescCallback(float value) {
        AnimalLabel.color = new Color(0.898f, 0.337f, 0.047f, value);
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so the key is the animal name
    /// followed by "_quote01" through "_quote04".
    /// </summary>
    private string getDescriptionForAnimal() {
        int descriptionNumber = UnityEngine.Random.Range(1, 5);
        string description = Localizer.Key(_data.Name + "_quote0" + descriptionNumber.ToString());
        return description;
    }
    
    /// <summary>
    /// The button is interactable only for an unlocked animal that is not already the favorite. The
    /// streak bar is made fully opaque before the model loads.
    /// </summary>
    private void UpdateState() {
        if (_data != null) {
            if (SelectButton != null) {
                bool interact = PlayerState.GetFavoriteCreature() != _data.Name && 
                    PlayerState.IsAnimalUnlocked(_data.Name);
                setSelectButton(interact);                
            }
            
            if (StreakBarParent != null) {
                StreakBarParent.alpha = 1.0f;
            }
            
            loadAnimal();
        }
    }
    
    /// <summary>
    /// The prefab name comes from the AnimalConfig entry, not from _data. Spawning is asynchronous,
    /// but the label and special-panel part below runs right after the request, before the model
    /// arrives.
    /// </summary>
    private void loadAnimal() {
        AnimalData animal = AnimalConfig.instance.GetAnimal(_data.Name);
        if (animal != null && !string.IsNullOrEmpty(animal.PrefabName)) {
            AssetLoader.Spawn<AssetLoader>(gameObject, animal.PrefabName, (animObj) => {
                // "this != null" uses Unity's destroyed-object check, so a callback arriving after
                // the card is destroyed is ignored. Any previous model is despawned so only one
                // model sits under the locator.
                if (animObj != null && this != null) {
                    if (_animalObj != null) {
                        AssetLoader.Despawn(gameObject, _animalObj);    
                    }
                    
                    _animalObj = animObj;
                    _animalObj.transform.SetParent(AnimalLocator);                        
                    Util.SetLayerAll(_animalObj, LayerMask.NameToLayer("UI"));
                    // Scale 40 and this local offset size and place the model inside the UI card.
                    _animalObj.transform.localScale = new Vector3(40f, 40f, 40f);
                    _animalObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    _animalObj.transform.localPosition = new Vector3(25f, -20f, 48f);

                    AnimalController ac = _animalObj.GetComponent<AnimalController>();
                    if (ac != null) {
                        if (AnimalShadow != null) {
                            AnimalShadow.transform.position = ac.transform.position;
                            Transform tr = ac.GetBodyTransform();
                            if (tr != null) {
                                AnimalShadow.ShadowCaster = tr;
                            }
                        }
                        
                        // Unlocked animals get their normal materials, play an interaction and
                        // show the select button. Locked animals get a silhouette, the question
                        // mark, and no button.
                        if (PlayerState.IsAnimalUnlocked(_data.Name)) {
                            if (QuestionMark != null) {
                                QuestionMark.SetActive(false);
                            }
                            
                            ac.SetOrthographicMaterials();
                            PlayInteract();
                            if (SelectButton != null) {
                                SelectButton.SetActive(true);
                            }                            
                        }
                        else {
                            if (QuestionMark != null) {
                                QuestionMark.SetActive(true);
                            }
                            ac.AssignSilhouetteMaterial();
                            if (SelectButton != null) {
                                SelectButton.SetActive(false);
                            }                             
                        }
                        
                        ac.UpdateAppearance(_data.Name, null, false, false);
                    }
                }
            });            

            // The special or description branch runs only when all five UI references are
            // assigned.
            if (SpecialAnimalPanel != null && SpecialAnimalBanner != null && 
                SpecialAnimalBackground != null && SpecialAnimalSmallBanner != null && 
                AnimalLabel != null) {
                
                // A special unlock with a banner sprite stops the alternation, shows its own
                // description key and loads three sprites. This overrides the label text
                // ResetQuoteAnim just set.
                if (animal.IsSpecialUnlock && !string.IsNullOrEmpty(animal.SpecialUnlockBannerSprite)) {
                    ResetQuoteAnim(false);
                    AnimalLabel.text = Localizer.Key(animal.SpecialUnlockDescriptionKey);

                    SpecialAnimalBanner.sprite = GameResourceManager.instance.LoadSprite(animal.SpecialUnlockBannerSprite);
                    SpecialAnimalSmallBanner.sprite = GameResourceManager.instance.LoadSprite(animal.SpecialUnlockSmallSprite);
                    SpecialAnimalBackground.sprite = GameResourceManager.instance.LoadSprite(animal.SpecialUnlockBackgroundSprite);

                    SpecialAnimalPanel.SetActive(true);
                }
                else {
                    // With the test on, only unlocked animals past the early level alternate; all
                    // others show the fixed "win_streak_desc". With the test off, a random quote
                    // is shown instead.
                    if (GameConfig.instance.AbTests.WinStreaks) {
                        if (PlayerState.IsAnimalUnlocked(_data.Name) && 
                            PlayerState.MaxLevelCompleted >= GameConfig.instance.WinStreakEarlyLevel) {
                            ResetQuoteAnim(true);
                        }
                        else {
                            ResetQuoteAnim(false);
                        }
                    }
                    else {
                        AnimalLabel.text = getDescriptionForAnimal();
                    }
                    SpecialAnimalPanel.SetActive(false);
                }
            }                        
        }
    }

    /// <summary>
    /// Cancels the pending swap and any label fade, then restores full alpha so an interrupted fade
    /// does not leave the label transparent. With startAnim it shows the streak text and schedules
    /// the first swap after 6.25s; otherwise it shows the fixed text.
    /// </summary>
    private void ResetQuoteAnim(bool startAnim) {
        if (AnimalLabel != null) {
            _showingNormalDesc = false;
            Util.CancelInvoke(this, SwapDescription);
            LeanTween.cancel(AnimalLabel.gameObject);
            AnimalLabel.color = new Color(0.898f, 0.337f, 0.047f, 1f);
            if (startAnim) {
                if (_data != null) {
                    AnimalLabel.text = Localizer.Key(_streakPrefix + _data.Name);
                }
                Util.Invoke(this, SwapDescription, _descSwitchDelay);
            }
            else {
                AnimalLabel.text = Localizer.Key("win_streak_desc");
            }
        }
    }
    
    /// <summary>
    /// The lists are created on the first call. On later calls every stored copy is destroyed
    /// before the list is cleared.
    /// </summary>
    private void clearTicks() {
        if (_ticks == null) {
            _ticks = new List<GameObject>();
        }
        else {
            for (int i = _ticks.Count - 1; i >= 0; --i) {    
                GameObject.Destroy(_ticks[i]);
            }
            _ticks.Clear();
        }
        
        if (_winsLabels == null) {
            _winsLabels = new List<GameObject>();
        }
        else {
            for (int i = _winsLabels.Count - 1; i >= 0; --i) {    
                GameObject.Destroy(_winsLabels[i]);
            }
            _winsLabels.Clear();
        }
    }
    
    private void clearTiers() {
        if (_tiers == null) {
            _tiers = new List<GameObject>();
        }
        else {
            for (int i = _tiers.Count - 1; i >= 0; --i) {    
                GameObject.Destroy(_tiers[i]);
            }
            _tiers.Clear();
        }
    }

    /// <summary>
    /// Clearing comes first so copies from an earlier animal do not stack up. A pending bubble hide
    /// is cancelled and the bubble is hidden immediately.
    /// </summary>
    private void LoadStreak(bool animateProgress = false, bool animateCloudIntro = false) {
        clearTicks();            
        clearTiers();
        Util.CancelInvoke(this, HideBubble);
        HideBubble();
        
        if (_data != null && TierIcons != null && _data.WinStreak != null && _data.WinStreak.Tiers != null) {   
            int len = _data.WinStreak.Tiers.Length;
            MaxWins = _data.WinStreak.Tiers[len - 1].WinsToUnlock;
            float height = 0f;
            height = StreakBarParent.GetComponent<RectTransform>().sizeDelta.y;
            
            // This is the height per win. For example, a 200-unit bar with MaxWins 10 gives 20, so
            // a tier unlocked at 5 wins sits at y = 100.
            float heightInc = height / MaxWins;
                        
            if (_data.Name == PlayerState.GetFavoriteCreature()) {
                PlayerWins = PlayerState.GetWinStreak();
            }

            // At one win the singular key is used and above one the plural key. At zero wins the
            // panel is hidden.
            if (CurrentWinsLabel != null && CurrentWinsPanel != null) {
                string winText = Localizer.Key("win_streak_win", PlayerWins.ToString());
                if (PlayerWins > 1) {
                    winText = Localizer.Key("win_streak_wins", PlayerWins.ToString());
                }
                CurrentWinsLabel.text = winText;                          
                CurrentWinsPanel.SetActive(PlayerWins > 0);
            }

            drawTicksAndWinsLabels(heightInc);

            // Each tier's intro starts 0.2s after the previous one. The delay also advances for
            // tiers that were skipped.
            float delay = 0.0f;
            for (int i = 0; i < _data.WinStreak.Tiers.Length; i++) {
                WinStreakTier tier = _data.WinStreak.Tiers[i];
                GameObject go = GameObject.Instantiate(RewardTier) as GameObject;
                if (go != null && tier != null) {
                    go.SetActive(true);
                    go.transform.SetParent(TierGroup.transform, false);
                    _tiers.Add(go);

                    SpriteArrayObject spriteArrayObj = go.GetComponent<SpriteArrayObject>();
                    CountablePregameItem[] rewards = _data.WinStreak.GetRewardsForStreak(tier.WinsToUnlock);
                    SerializedRedeemableItem[] instantRewards = tier.InstantRewards;
                    // The count used is the larger of the two arrays. The cloud width is 10 + 15 ×
                    // count; for example, 3 rewards give 55.
                    float rewardCount = Mathf.Max(rewards.Length, instantRewards.Length);
                    float width = 0.0f;

                    Transform cloudTransform = go.transform.GetChild(0);
                    if (cloudTransform != null) {
                        LevelNodeStreakCloud lnsc = cloudTransform.GetComponent<LevelNodeStreakCloud>();
                        if (lnsc != null) {
                            lnsc.InitRewardInfo(this, rewards, instantRewards);
                        }
                        RectTransform cloudRt = cloudTransform.GetComponent<RectTransform>();
                        if (cloudRt != null) {
                            width = 10 + (rewardCount * 15);
                            cloudRt.sizeDelta = new Vector2(width, cloudRt.sizeDelta.y);
                        }
                    }

                    // The x offset of the tier comes from a table for 1 to 4 rewards: 8, 14, 22 or
                    // 27. For any other count it keeps the cloud width computed above, or 0 when
                    // there is no cloud.
                    RectTransform goRt = go.GetComponent<RectTransform>();
                    if (goRt != null) {
                        if (rewardCount == 1) {
                            width = 8f;
                        }
                        else if (rewardCount == 2) {
                            width = 14f;
                        }
                        else if (rewardCount == 3) {
                            width = 22f;
                        }
                        else if (rewardCount == 4) {
                            width = 27f;
                        }
                        goRt.anchoredPosition = new Vector3(width, heightInc * tier.WinsToUnlock);
                    }

                    // Instant rewards take precedence. Regular rewards fill the icons only when
                    // the tier has no instant rewards.
                    if (spriteArrayObj != null && instantRewards != null && instantRewards.Length > 0) {
                        populateInstantRewards(spriteArrayObj, instantRewards);
                    }
                    else if (spriteArrayObj != null && rewards != null && rewards.Length > 0) {
                        populateRewards(spriteArrayObj, rewards);
                    }                    

                    // The tier is hidden and then re-shown by PlayTierAnimation after its
                    // staggered delay. A cloud-pop effect is parented to each icon that is active
                    // at this point.
                    if (animateCloudIntro && go != null) {
                        go.SetActive(false);
                        PlayTierAnimation(go, ANIM_NAME_INTRO, delay);
                        
                        if (spriteArrayObj != null && spriteArrayObj.Icons != null) {
                            foreach (Image item in spriteArrayObj.Icons) {                              
                                if (item != null && item.gameObject.activeSelf) {
                                    EffectController ec = ParticleManager.instance.CreateEffect(
                                        ParticleManager.instance.CloudPopEffect, new Vector3(0f, 0f), default(Quaternion));
                                    if (ec != null) {
                                        ec.gameObject.transform.SetParent(item.transform);
                                        ec.gameObject.transform.localPosition = Vector3.zero;
                                        ec.gameObject.transform.localRotation = Quaternion.identity;
                                        ec.gameObject.transform.localScale = Vector3.one;
                                    }
                                }
                            }
                        }                        
                    }
                }
                delay += 0.2f;
            }
            
            // The progress bar is updated only when Init stored showProgress as true.
            if (_showProgress) {
                showProgress(animateProgress, PlayerWins, MaxWins);
            }
        }
    }

    /// <summary>
    /// For each win count from 1 to MaxWins, a label is placed at x = -24, y = increment × count. A
    /// tick is placed at the same height for every count except the top one. Counts that match a
    /// tier get a full-size tick at x = 2.5; other counts get a 3×3 tick at x = 4.
    /// </summary>
    private void drawTicksAndWinsLabels(float incrementHeight) {
        for (int i = 0; i < MaxWins; ++i) {
            bool hasTier = false;
            foreach (WinStreakTier tier in _data.WinStreak.Tiers) {
                if (tier.WinsToUnlock == (i + 1)) {
                    hasTier = true;
                    break;
                }
            }

            GameObject goLabelWins = GameObject.Instantiate(WinsLabel) as GameObject;
            if (goLabelWins != null) {
                goLabelWins.SetActive(true);
                goLabelWins.transform.SetParent(TickGroup.transform, false);
                
                RectTransform labelRt = goLabelWins.GetComponent<RectTransform>();
                if (labelRt != null) {
                    labelRt.anchoredPosition = new Vector3(-24f, incrementHeight * (i + 1));
                }
                
                Text tickLabel = goLabelWins.GetComponent<Text>();
                if (tickLabel != null) {
                    tickLabel.text = (i + 1).ToString();
                }
                
                _winsLabels.Add(goLabelWins);
            }
            
            if (i < MaxWins - 1) {
                GameObject goTick = GameObject.Instantiate(Tick) as GameObject;
                if (goTick != null) {
                    goTick.SetActive(true);
                    goTick.transform.SetParent(TickGroup.transform, false);
                    
                    RectTransform tickRt = goTick.GetComponent<RectTransform>();
                    if (tickRt != null) {
                        if (hasTier) {
                            tickRt.anchoredPosition = new Vector3(2.5f, incrementHeight * (i + 1));
                        }
                        else { // non-critical ticks
                            tickRt.anchoredPosition = new Vector3(4f, incrementHeight * (i + 1));
                            tickRt.sizeDelta = new Vector2(3f, 3f);
                        }
                    }
                    
                    _ticks.Add(goTick);
                }
            }
        }
    }

    /// <summary>
    /// Icons are filled up to the shorter of the two arrays and positioned for that count. An item
    /// without a sprite leaves its icon untouched, so its slot position stays empty.
    /// </summary>
    private void populateInstantRewards(SpriteArrayObject spriteArray, SerializedRedeemableItem[] instantRewards) {
        int len = Mathf.Min(instantRewards.Length, spriteArray.Icons.Length);
        for (int i = 0; i < len; i++) {
            RedeemableItem item = RedeemableItem.Create(instantRewards[i]);
            Sprite s = item.GetRewardSprite();            
            if (s != null && i < spriteArray.Icons.Length && i < instantRewards.Length) {
                spriteArray.Icons[i].gameObject.name = item.GetLocalization();
                spriteArray.Icons[i].gameObject.SetActive(true);
                spriteArray.Icons[i].sprite = s;
                positionSprite(spriteArray.Icons[i], i, len);
            }
        }
    }

    /// <summary>
    /// The warning fires on the first mismatch found by any card. After that, extra rewards or
    /// extra icons are ignored without a message.
    /// </summary>
    private void populateRewards(SpriteArrayObject spriteArray, CountablePregameItem[] rewards) {
        if (rewards.Length != spriteArray.Icons.Length && !_isWarned) {
            _isWarned = true;
            Log.Warning(typeof(AnimalStreakItem), "Warning: Rewards length does not match number of sprite icons");
        }
        
        int len = Mathf.Min(rewards.Length, spriteArray.Icons.Length);
        for (int i = 0; i < len; i++) {
            // The sprite name depends on both the item and its count. An empty name skips that
            // icon.
            string s = PregameItemUtils.ToSpriteName(rewards[i].Item, rewards[i].Count);
            if (!string.IsNullOrEmpty(s) && i < spriteArray.Icons.Length && i < rewards.Length) {
                spriteArray.Icons[i].gameObject.name = rewards[i].Item.ToString();
                spriteArray.Icons[i].gameObject.SetActive(true);
                spriteArray.Icons[i].sprite = GameResourceManager.instance.LoadSprite(s);
                positionSprite(spriteArray.Icons[i], i, len);
            }
        }
    }

    /// <summary>
    /// The icons sit on a fixed row at y = -2 with roughly 15-unit spacing, centered for the count.
    /// For example, max 3 gives x = -14, 1 and 16. For max outside 1 to 4 nothing is moved.
    /// </summary>
    private void positionSprite(Image image, int index, int max) {
        if (image != null) {
            if (max == 1) {
                if (index == 0) {
                    image.rectTransform.localPosition = new Vector3(-0.2f, -2f, 0);
                }
            }
            else if (max == 2) {
                if (index == 0) {
                    image.rectTransform.localPosition = new Vector3(-6f, -2f, 0);
                }
                else if (index == 1) {
                    image.rectTransform.localPosition = new Vector3(9f, -2f, 0);
                }
            }
            else if (max == 3) {
                if (index == 0) {
                    image.rectTransform.localPosition = new Vector3(-14f, -2f, 0);
                }
                else if (index == 1) {
                    image.rectTransform.localPosition = new Vector3(1f, -2f, 0);
                }
                else if (index == 2) {
                    image.rectTransform.localPosition = new Vector3(16f, -2f, 0);
                }
            }
            else if (max == 4) {
                if (index == 0) {
                    image.rectTransform.localPosition = new Vector3(-19f, -2f, 0);
                }
                else if (index == 1) {
                    image.rectTransform.localPosition = new Vector3(-4f, -2f, 0);
                }
                else if (index == 2) {
                    image.rectTransform.localPosition = new Vector3(10.5f, -2f, 0);
                }
                else if (index == 3) {
                    image.rectTransform.localPosition = new Vector3(25f, -2f, 0);
                }
            }
        }
    }

    /// <summary>
    /// When animated, the bar starts at the previous win's fill and grows to the current one over
    /// 0.5s after a 0.75s delay. For example, 3 wins out of 10 goes from 0.2 to 0.3. Both values
    /// are clamped to 0..1.
    /// </summary>
    public void showProgress(bool animate, float numPlayerWins, float winsForMaxStreak) {       
        if (animate) {
            float animationTime = 0.5f;
            float animationDelay = 0.75f;

            if (this.ProgressBar != null) {
                float startValue = Mathf.Clamp01((numPlayerWins - 1) / winsForMaxStreak);
                this.ProgressBar.fillAmount = startValue;
            
                SoundManager.PlaySFX("streak_bar_fill", 0.35f, null);
                float endValue = Mathf.Clamp01(numPlayerWins / winsForMaxStreak);
                LeanTween.value(base.gameObject, startValue, endValue, animationTime)
                    .setOnUpdate((float value) => {
                        this.ProgressBar.fillAmount = value;
                    })
                    .setEase(LeanTweenType.easeOutCirc)
                    .setDelay(animationDelay);
            }
            
            // Only a tier whose WinsToUnlock exactly equals the win count is celebrated. Its
            // celebration starts at 1.25s, when the fill ends. _tiers[i] is paired with tier i by
            // position.
            if (_tiers != null && _data != null) {
                for (int i = 0; i < _data.WinStreak.Tiers.Length; ++i) {
                    WinStreakTier tier = _data.WinStreak.Tiers[i];
                    if (numPlayerWins == tier.WinsToUnlock) {
                        GameObject activateTierObj = _tiers[i];
                        if (activateTierObj != null) {
                            ActivateTierObject(activateTierObj, animationTime + animationDelay);
                            break;
                        }
                    }
                }
            }
        }
        else if (this.ProgressBar != null) {
            float result = Mathf.Clamp01(numPlayerWins / winsForMaxStreak);
            this.ProgressBar.fillAmount = result;
        } 
    }

    /// <summary>
    /// Timeline from delay: the tier bobs 0.2 units in a repeating ping-pong and plays CelebrateUp.
    /// The first active icon pops 0.4s later, and each further active icon pops 0.3s after the
    /// previous one. Bobbing stops 0.1s after the last slot. For example, with delay 1.25 and two
    /// icons, the pops come at 1.65 and 1.95 and bobbing stops at 2.35.
    /// </summary>
    private void ActivateTierObject(GameObject tierObj, float delay) {
        tierObj.transform.SetParent(TierActiveGroup.transform);

        float localDelay = delay;
        float originalY = tierObj.transform.position.y;

        LeanTween.moveY(tierObj, originalY + 0.2f, 0.5f).
            setDelay(localDelay).
            setLoopPingPong().
            setRepeat(-1).
            setEase(LeanTweenType.easeInOutQuad);

        PlayTierAnimation(tierObj, ANIM_NAME_CELEBRATEUP, localDelay);

        float localPopDelay = 0.3f;
        localDelay += localPopDelay;

        float iconDelay = 0.1f;
        localDelay += iconDelay;

        float animTime = 0.75f;

        SpriteArrayObject spriteArrayObj = tierObj.GetComponent<SpriteArrayObject>();
        for (int j = 0; j < spriteArrayObj.Icons.Length; j++) {
            // currentIcon is declared inside the loop, so each delayed callback keeps its own
            // icon.
            Image currentIcon = spriteArrayObj.Icons[j];
            if (currentIcon != null && currentIcon.gameObject.activeInHierarchy) {
                LeanTween.delayedCall(base.gameObject, localDelay, () => {
                    Vector3 pos = currentIcon.transform.position;
                    ParticleManager.instance.CreateEffect(ParticleManager.instance.WinStreakTierIconActivateEffect, pos, default(Quaternion));
                });
     
                LeanTween.scale(currentIcon.gameObject, Vector3.one * 0.75f, animTime).
                    setDelay(localDelay).
                    setEase(LeanTweenType.punch);
                
                localDelay += 0.3f;
            }
        }

        float finalDelay = 0.1f;
        localDelay += finalDelay;        

        // Cancelling all tweens on the tier ends the endless ping-pong, and the tier then eases
        // back to its original world Y over 0.3s.
        LeanTween.delayedCall(base.gameObject, localDelay, () => {
            LeanTween.cancel(tierObj);
            LeanTween.moveY(tierObj, originalY, 0.3f).setEase(LeanTweenType.easeInOutQuad);
        });

        tierObj.transform.SetParent(TierGroup.transform);
    }

    /// <summary>
    /// The delayed call is tied to this card's object, so OnDestroy's cancel also stops it. The
    /// tier is re-activated only when it has a child Animator. A missing state on layer 0 logs a
    /// warning instead of playing.
    /// </summary>
    private void PlayTierAnimation(GameObject tierObj, string animName, float delay = 0f) {
        LeanTween.delayedCall(base.gameObject, delay, () => {
            if (tierObj != null) {
                SoundManager.PlaySFX("speech_bubble");
                
                Animator animator = tierObj.GetComponentInChildren<Animator>();
                if (animator != null) {
                    tierObj.SetActive(true);
                    if (animator.HasState(0, Animator.StringToHash(animName))) {
                        animator.Play(animName);
                    }
                    else {
                        Log.Warning(this, "Animator state " + animName + " not found on " + animator.name);
                    }
                }
            }
        });
    }
    
    /// <summary>
    /// Does nothing until the model has loaded. Otherwise it marks the animal as favorite, disables
    /// the button, plays the select animation, and keeps the effect so OnDisable can remove it.
    /// </summary>
    public void AnimalSelected() {
        if (_animalObj != null) {
            favoriteAnimal();
            AnimalController ac = _animalObj.GetComponent<AnimalController>();
            if (ac != null) {
                ac.SelectAnimal();
                _favEffect = ParticleManager.instance.CreateEffect(
                    ParticleManager.instance.WinStreakAnimalSelectEffect, _animalObj.transform.position, default(Quaternion));  
            }
        }
    }
    
    /// <summary>
    /// Runs after an unlocked model spawns. It plays the select animation and shows the small
    /// special panel only for special-unlock animals.
    /// </summary>
    private void PlayInteract() {
        if (_animalObj != null) {
            AnimalController ac = _animalObj.GetComponent<AnimalController>();
            if (ac != null) {
                ac.SelectAnimal();
            }
            
            if (_data != null && _data.IsSpecialUnlock) {
                if (SpecialAnimalSmallPanel != null) {
                    SpecialAnimalSmallPanel.SetActive(true);
                }
            }
            else if (SpecialAnimalSmallPanel != null) {
                SpecialAnimalSmallPanel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// If the bubble is already visible, it pulses to 1.1 and back. If not, it pops in from zero
    /// scale. Every call restarts the 4-second hide timer, so rapid taps keep the bubble open.
    /// </summary>
    public void ShowItemInfo(string info) {
        if (BubbleParent != null && BubbleText != null) {
            SoundManager.PlaySFX("button_press");
            SoundManager.PlaySFX("upgrade_available");
            
            Util.CancelInvoke(this, HideBubble);
            LeanTween.cancel(BubbleParent);

            BubbleText.text = info;

            if (BubbleParent.activeInHierarchy) {
                LeanTween.scale(BubbleParent, Vector3.one * 1.1f, 0.15f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => {
                    if (BubbleParent != null) {
                        LeanTween.scale(BubbleParent, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutQuad);
                    }
                });
            }
            else {
                BubbleParent.SetActive(true);
                BubbleParent.transform.localScale = Vector3.zero;
                LeanTween.scale(BubbleParent, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
            }
            
            Util.Invoke(this, HideBubble, _bubbleDelayHide);
        }
    }

    /// <summary>
    /// Scales the bubble to zero and deactivates it only when that tween completes. LoadStreak
    /// calls this even when the bubble is already hidden.
    /// </summary>
    private void HideBubble() {
        if (BubbleParent != null) {
            LeanTween.scale(BubbleParent, Vector3.zero, 0.15f).setEase(LeanTweenType.easeInBack).setOnComplete(() => {
                if (BubbleParent != null) {
                    BubbleParent.SetActive(false);
                }
            });
        }
    }
    
    /// <summary>
    /// Writes the favorite to PlayerState before disabling the button, so UpdateState would see the
    /// same result on a later load.
    /// </summary>
    private void favoriteAnimal() {
        PlayerState.FavoriteCreature(_data.Name);
        SoundManager.PlaySFX("favorite_animal");
        setSelectButton(false);
    }
    
    /// <summary>
    /// Refresh follows the interactable change so the button text matches the new state.
    /// </summary>
    private void setSelectButton(bool interactable) {
        if (_selectButton != null) {
            _selectButton.interactable = interactable;
            if (_selectButtonText != null) {
                _selectButtonText.Refresh();
            }
        }
    }

    /// <summary>
    /// Cancels every tween and invoke that targets this card, its bubble, its label and each tier
    /// and icon, so no callback runs on destroyed objects. The icons are cancelled one by one
    /// because their scale tweens target the icons themselves.
    /// </summary>
    void OnDestroy() {
        LeanTween.cancel(base.gameObject);
        
        if (BubbleParent != null) {
            LeanTween.cancel(BubbleParent);
        }
        
        if (AnimalLabel != null) {
            LeanTween.cancel(AnimalLabel.gameObject);
        }

        Util.CancelInvoke(this, HideBubble);
        Util.CancelInvoke(this, SwapDescription);
        
        if (_tiers != null) {
            for (int i = 0; i < _tiers.Count; ++i) {
                GameObject go = _tiers[i];
                if (go != null) {
                    LeanTween.cancel(go.gameObject);
                    
                    SpriteArrayObject spriteArrayObj = go.GetComponent<SpriteArrayObject>();
                    if (spriteArrayObj != null && spriteArrayObj.Icons != null) {
                        for (int j = 0; j < spriteArrayObj.Icons.Length; j++) {
                            LeanTween.cancel(spriteArrayObj.Icons[j].gameObject);
                        }
                    }
                }
            }
        }
    }
}
