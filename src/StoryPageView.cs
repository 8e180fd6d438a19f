/*
 * Renders one page of an animal's story inside a paged scroller: either a photo with text, or a
 * crown shown as a dark silhouette, plus an optional meter toward the next rank and an optional
 * reward chest. Init reads the player's rank, builds the page and subscribes Selected to the
 * scroller's selection event. When the scroller selects this page's index, an unseen page plays a
 * one-time reveal, marks itself seen and turns scrolling off until a tap handler or the tutorial
 * turns it back on. Chest and crown prefabs load asynchronously, so their callbacks finish the
 * setup, and OnDestroy cancels the tweens, audio and spawned objects the page started.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryPageView : MonoBehaviour
{
    [Header("StoryPhoto")]
    public RawImage Photo;
    public GameObject Lock;
    public RawImage CrownLock;
    public Image PhotoBackground;
    public Image PoloroidImage;
    public Text Description;
    public Transform BackgroundRT;
    public GameObject SpecialItemMedal;
    public Text TitleText;
    
    [Header("StoryProgress")] 
    public GameObject CurrentProgress;
    public Image MeterFill;
    public Text ProgressText;
    public RawImage ProgressToken;
    public GameObject PagingObject;
    public Text PageNumberText;

    [Header("Tap")] 
    public GameObject TapSpecialProp;
    public GameObject TapChest;
    public GameObject TapCrown;
    public GameObject TapInfo;
    public GameObject InfoBubble;
    public Text InfoBubbleText;
    public GameObject TapBoosterUpgrade;

    [Header("Effects")] 
    public SpriteRenderer WhiteOut;
    public Transform CrownLocator;
    public Material PoloroidDevelopMaterial;
    /// <summary>
    /// Per-page copy made in Awake, so changing its saturation and tint never alters the shared
    /// material asset or other pages.
    /// </summary>
    private Material _poloroidDevelopMaterial;
    public Material SilhouetteMaterial;
    private Material _silhouetteMaterial;
    /// <summary>
    /// Holds the crown's own material while the silhouette copy is shown on it; AnimateCrownUnlock
    /// puts it back.
    /// </summary>
    private Material _crownMaterial;

    [HideInInspector]
    public StoryPageModel Model;

    private ScrollPagingSnappy _scrollPage;
    private bool _selected;
    /// <summary>
    /// Set only inside the asynchronous spawn callback, so it stays null until the chest prefab has
    /// loaded or when no chest applies.
    /// </summary>
    private GameObject _chestObject;
    private GameObject _crown;
    /// <summary>
    /// Set once the crown is tapped; OnDestroy then leaves the crown's tweens running instead of
    /// cancelling them.
    /// </summary>
    private bool _persistCrown;
    private const string UNLOCK_ANIM_NAME = "Unlock";
    /// <summary>
    /// Besides scaling the glow effect, this value is also used as the chest's local x position.
    /// </summary>
    private const float GLOW_EFFECT_SCALE = 60f;
    private Animator _animator;
    /// <summary>
    /// Overwritten from PlayerState in Init before any method reads it.
    /// </summary>
    private int _rank = 1;
    private int _currentCards;
    /// <summary>
    /// Card count needed for the next rank; stays 0 when showProgressBar's threshold guard fails.
    /// </summary>
    private int _currentNextCards;
    /// <summary>
    /// Makes the meter animation play at most once per page instance, even if the page is selected
    /// again.
    /// </summary>
    private bool _animatedBar;
    /// <summary>
    /// Created on demand by playVO; null until a voice-over has been started.
    /// </summary>
    private AudioSource _audioSource;
    private const float _tutorialDelay = 0.5f;
    
    /// <summary>
    /// Hides the flash and tap prompts so each page starts without them, and makes the material
    /// copies that SetupPhoto and spawnCrown assign later.
    /// </summary>
    public void Awake()
    {
        if (WhiteOut != null)
        {
            WhiteOut.gameObject.SetActive(false);
        }

        if (PoloroidDevelopMaterial != null)
        {
            _poloroidDevelopMaterial = Instantiate(PoloroidDevelopMaterial);
        }
        
        if (SilhouetteMaterial != null)
        {
            _silhouetteMaterial = Instantiate(SilhouetteMaterial);
        }

        if (TapSpecialProp != null)
        {
            TapSpecialProp.SetActive(false);
        }

        if (TapChest != null)
        {
            TapChest.SetActive(false);
        }

        if (TapCrown != null)
        {
            TapCrown.SetActive(false);
        }

        _animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Order matters: the model and _rank must be set first, because setText and showProgressBar
    /// compare against _rank and all the setup methods read Model.
    /// </summary>
    public void Init(StoryPageModel page, ScrollPagingSnappy scrollPage)
    {
        Model = page;
        _scrollPage = scrollPage;
        _rank = PlayerState.GetAnimalRank(Model.AnimalName);
        setContent();
        setText();
        showProgressBar();
        spawnChest();
        //hookup into the events system, so we know when this page has been selected to animate
        if (_scrollPage != null && _scrollPage.ItemSelected != null)
        {
            //subscribe to the events
            _scrollPage.ItemSelected.Register(Selected);
        }
    }
    
    /// <summary>
    /// CrownLock is hidden first and only re-shown by the crown spawn callback once the crown has
    /// loaded. The medal for Special_Prop_01 shows while the page is locked or still unseen, but
    /// its info prompt only while locked.
    /// </summary>
    private void setContent()
    {
        if (CrownLock != null)
        {
            CrownLock.gameObject.SetActive(false);
        }

        // is this a silhouette
        if (Model.HasCrown())
        {
            SetupCrown();
        }
        else
        {
            SetupPhoto();
        }
        
        if (Model.CrownName == "Special_Prop_01" && SpecialItemMedal != null)
        {
            if (Model.IsLocked() || Model.IsUnSeen())
            {
                SpecialItemMedal.SetActive(true);
            }

            if (TapInfo != null && Model.IsLocked())
            {
                TapInfo.SetActive(true);
            }
        }
        if (TitleText != null)
        {
            TitleText.text = Localizer.Key("rank_up_banner", new[] { Model.RequiredRank.ToString() });
        }
    }
    
    /// <summary>
    /// Everything beyond starting the load happens in spawnCrown's callback once the prefab exists.
    /// </summary>
    private void SetupCrown()
    {
        spawnCrown();
    }

    private void CreateCrownGlowEffect()
    {
        var effectData = GetCrownGlowEffectData();
        // The effect is placed at the background's world position, then parented and scaled so it
        // moves and sizes with the page.
        EffectController effect = ParticleManager.instance.CreateEffect(effectData, BackgroundRT.position, default(Quaternion), -1f);
        if (effect != null)
        {
            effect.transform.SetParent(BackgroundRT);
            effect.transform.localScale = Vector3.one * GLOW_EFFECT_SCALE;
        }
    }

    private EffectData GetCrownGlowEffectData()
    {
        // Crown names other than the silver and gold ones get a default EffectData.
        EffectData val = new EffectData();

        if (Model.CrownName == "crownSilver")
        {
            val = ParticleManager.instance.StoryCrownSilverGlowEffect;
        }
        else if (Model.CrownName == "crownGold")
        {
            val = ParticleManager.instance.StoryCrownGoldGlowEffect;
        }
        return val;
    }

    /// <summary>
    /// Unlocked pages show the model's texture over a transparent background; unseen ones also get
    /// the develop material starting at saturation 0 and tint 1, which AnimatePhotoDevelop later
    /// runs to 1 and 0. Locked pages hide the photo, show the lock and turn the background grey.
    /// </summary>
    private void SetupPhoto()
    {
        bool locked = Model.IsLocked();

        if (!locked)
        {
            if (Photo != null)
            {
                Photo.texture = Model.MyTexture;
            }

            if (PhotoBackground != null)
            {
                PhotoBackground.color = new Color(1f, 1f, 1f, 0f);
            }

            if (Model.IsUnSeen())
            {
                if (Photo != null && _poloroidDevelopMaterial != null)
                {
                    Photo.material = _poloroidDevelopMaterial;
                    _poloroidDevelopMaterial.SetFloat("_Saturation", 0f);
                    _poloroidDevelopMaterial.SetFloat("_TintValue", 1f);
                }
            }

            if (Lock != null)
            {
                Lock.SetActive(false);
            }
        }
        else
        {
            if (Lock != null)
            {
                Lock.SetActive(true);
            }

            if (Photo != null)
            {
                Photo.gameObject.SetActive(false);
            }

            if (PhotoBackground != null)
            {
                PhotoBackground.color = Color.gray;
            }
        }

    }

    private void setText()
    {
        if (Description != null)
        {
            // An unseen page starts with a fully transparent description, which FadeInDescription
            // reveals during the unlock.
            Description.text = Model.MyText;

            if (Model.IsUnSeen())
            {
                var color = Description.color;
                color.a = 0f;
                Description.color = color;
            }
        }

        if (PageNumberText != null)
        {
            if (Model.HasCrown())
            {
                PageNumberText.text = Localizer.Key("story_reach_crown", new[] { Model.RequiredRank.ToString() });
            }
            else
            {
                PageNumberText.text = Localizer.Key("story_reach_rank", new[] { Model.RequiredRank.ToString() });
            }

            // The requirement label is hidden once the player reaches it: at rank 3 a page
            // requiring 3 hides it, while a page requiring 4 keeps it.
            if (_rank >= Model.RequiredRank)
            {
                PageNumberText.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only the single locked page whose RequiredRank is exactly one above the current rank gets a
    /// meter, e.g. rank 2 shows it on the rank 3 page. The threshold is read at index _rank - 1, so
    /// rank 2 uses LevelThresholds[1]; the guard keeps that index inside the array and skips it at
    /// the animal's max rank. The meter starts empty and is filled by AnimateProgress.
    /// </summary>
    private void showProgressBar()
    {
        if (Model != null && Model.IsLocked() && Model.RequiredRank == _rank + 1)
        {
            if (CurrentProgress != null)
            {
                CurrentProgress.SetActive(true);
            }
            _currentCards = PlayerState.GetAnimalCardCount(Model.AnimalName);
            int numRanks = AnimalConfig.instance.GetAnimalMaxRank(Model.AnimalName);
            if (_rank > 0 && GameConfig.instance.AnimalLevel.LevelThresholds != null &&
                _rank <= GameConfig.instance.AnimalLevel.LevelThresholds.Length && _rank < numRanks)
            {
                _currentNextCards = GameConfig.instance.AnimalLevel.LevelThresholds[_rank - 1];
            }

            if (MeterFill != null)
            {
                MeterFill.fillAmount = 0f;
            }

            if (ProgressText != null)
            {
                ProgressText.text = "0 / " + _currentNextCards;
            }
        }
    }

    /// <summary>
    /// Uses the same condition as showProgressBar plus the one-time flag. With 6 cards and a
    /// threshold of 10, the fill tweens from 0 to 0.6 and the label counts 0 to 6 over 1.5 seconds
    /// while the panel pulses to 105% size six times.
    /// </summary>
    private void AnimateProgress()
    {
        if (!_animatedBar && Model.IsLocked() && Model.RequiredRank == _rank + 1)
        {
            _animatedBar = true;
            SoundManager.PlaySFX("safari_park_sign_appear");

            if (MeterFill != null)
            {
                var finalValue = (float)_currentCards / _currentNextCards;
                LeanTween.value(MeterFill.gameObject, 0f, finalValue, 1.5f).setEase(LeanTweenType.easeOutQuad)
                    .setOnUpdate(OnBarProgress); // Animate fill 
            }

            if (ProgressText != null)
            {
                LeanTween.value(ProgressText.gameObject, 0f, _currentCards, 1.5f).setEase(LeanTweenType.easeOutQuad)
                    .setOnUpdate(OnTextProgress); //Animate text
            }

            if (CurrentProgress != null)
            {
                LeanTween.scale(CurrentProgress, Vector3.one * 1.05f, 0.15f).setLoopPingPong().setRepeat(6);
            }
        }
    }

    private void OnBarProgress(float value)
    {
        MeterFill.fillAmount = value;
    }

    private void OnTextProgress(float value)
    {
        // Rounds the tweened value so the label shows whole card counts.
        ProgressText.text = Mathf.RoundToInt(value) + " / " + _currentNextCards;
    }

    /// <summary>
    /// The chest appears only while the page is unseen or locked, since an unlocked page that has
    /// been seen has already given its reward. The info prompt is enabled only after the chest
    /// exists, which TapInfoPressed relies on; if BackgroundRT is missing the loaded chest is never
    /// stored.
    /// </summary>
    private void spawnChest()
    {
        if (Model != null && Model.HasChest())
        {
            if (Model.IsUnSeen() || Model.IsLocked())
            {
                AssetLoader.Spawn<SafariLoader>(gameObject, ChestConfig.GetPrefabForType(ChestType.ChestStoryReward),
                    chest =>
                    {
                        if (chest != null && BackgroundRT != null)
                        {
                            _chestObject = chest;
                            _chestObject.transform.SetParent(BackgroundRT);
                            _chestObject.transform.localScale = new Vector3(40f, 40f, 40f);
                            _chestObject.transform.localPosition = new Vector3(GLOW_EFFECT_SCALE, -135f, -50f);
                            _chestObject.transform.localRotation =
                                Quaternion.Euler(new Vector3(5f, 200f, 1f));

                            var chestController = _chestObject.GetComponent<MeshMaterialController>();
                            if (chestController)
                            {
                                // Swaps the chest onto its orthographic material when the chest
                                // prefab has that controller.
                                chestController.AssignOrthographicMaterial();
                            }

                            if (TapInfo != null && Model.IsLocked())
                            {
                                TapInfo.SetActive(true);
                            }
                        }
                    });
            }
        }
    }


    /// <summary>
    /// The crown loads under the shared loader object and is then reparented to CrownLocator, with
    /// the silver crown sitting at -0.175 and any other at -0.225 on y. The photo elements are
    /// hidden and the silhouette shown only when all five of them are assigned.
    /// </summary>
    private void spawnCrown()
    {
        if (Model != null)
        {
            var crownData = ServiceManager.GachaService.GetHat(Model.CrownName);
            if (crownData != null)
            {
                AssetLoader.Spawn<SafariLoader>(SafariManager.LoaderObject, crownData.PrefabName,
                    obj =>
                    {
                        if (obj != null)
                        {
                            _crown = obj;
                            _crown.transform.SetParent(CrownLocator);
                            _crown.transform.localScale = Vector3.one;
                            
                            if (Model.CrownName == "crownSilver")
                            {
                                _crown.transform.localPosition = new Vector3(0f, -0.175f, 0f);
                            }
                            else
                            {
                                _crown.transform.localPosition = new Vector3(0f, -0.225f, 0f);
                            }
                            
                            _crown.transform.localRotation = Quaternion.identity;
                            
                            if (BackgroundRT != null && BackgroundRT.GetComponent<Image>() != null)
                            {
                                BackgroundRT.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.35f);
                            }
                            if (Photo != null && PoloroidImage != null && Lock != null && PhotoBackground != null && Description != null)
                            {
                                Photo.enabled = false;
                                PoloroidImage.enabled = false;
                                Lock.SetActive(false);
                                PhotoBackground.enabled = false;
                                Description.enabled = false;
                                
                                if (CrownLock != null)
                                {
                                    CrownLock.gameObject.SetActive(true);
                                }
                                // The crown's own material must be captured before the silhouette
                                // replaces it, or the unlock would restore the silhouette.
                                _crownMaterial = GetMaterial(); 
                                AssignMaterial(_silhouetteMaterial);   
                                CreateCrownGlowEffect();                                
                            }
                        }
                    });
            }
        }
    }

    /// <summary>
    /// Sets the shared material on the first MeshRenderer found under the crown; does nothing when
    /// there is no crown or the material is null.
    /// </summary>
    private void AssignMaterial(Material material)
    {
         if (_crown != null && material != null)
        {
            var crownMesh = _crown.GetComponentInChildren<MeshRenderer>();
            if (crownMesh != null)
            {
                crownMesh.sharedMaterial = material;
            }
        }
    }

    /// <summary>
    /// Returns null when the crown is not loaded or has no MeshRenderer.
    /// </summary>
    private Material GetMaterial()
    {
        Material mat = null;
        if (_crown != null)
        {
            var crownMesh = _crown.GetComponentInChildren<MeshRenderer>();
            if (crownMesh != null)
            {
                mat = crownMesh.sharedMaterial;
            }
        }
        
        return mat;
    }

    /// <summary>
    /// Runs on every page for each selection, with the selected index. The matching page plays its
    /// reveal first if unseen, then the meter; every other page stops its voice-over, so paging
    /// away silences it.
    /// </summary>
    void Selected(int index)
    {
        if (index == Model.MyIndex)
        {
            _selected = true;

            if (Model.IsUnSeen())
            {
                FirstTimeSeenAnim();
            }

            AnimateProgress();
        }
        else
        {
            if (_selected)
            {
                _selected = false;
            }
            
            stopVO();
        }
    }

    /// <summary>
    /// Restores the music volume that playVO lowered.
    /// </summary>
    private void stopVO()
    {
        if (_audioSource != null)
        {
            _audioSource.Stop();
            _audioSource.enabled = false;
            DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume = 1f;
        }
    }

    /// <summary>
    /// The optional parameter lets this also be registered as a world event callback. While the
    /// clip plays the music playlist is lowered to 10%, and a delayed call restores it after the
    /// clip's length.
    /// </summary>
    private void playVO(object param = null)
    {
        if (gameObject != null)
        {
            _audioSource = gameObject.AddComponent<AudioSource>();
            _audioSource.clip = Model.MyVO;
            if (_audioSource.clip != null)
            {
                _audioSource.Play();
                DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume = 0.1f;

                LeanTween.delayedCall(gameObject, _audioSource.clip.length,
                    () => { DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume = 1f; });
            }
        }
    }

    /// <summary>
    /// Scrolling is disabled here and re-enabled only by a tap handler, the tutorial step, or the
    /// final branch below. The page is saved as seen by storing RequiredRank - 1, so a page
    /// requiring rank 3 records 2.
    /// </summary>
    public void FirstTimeSeenAnim()
    {
        if (_scrollPage != null)
        {
            _scrollPage.SetScrollingActive(false);
        }

        if (Model != null)
        {
            Model.MyStoryState = StoryPageModel.StoryState.SEEN;
            PlayerState.SetStoriesSeen(Model.AnimalName, Model.RequiredRank - 1);
            // Crown pages unlock at once and show the tap prompt after one second; scrolling only
            // resumes through TapCrownPressed.
            if (Model.HasCrown())
            {
                if (CrownLock != null)
                {
                    CrownLock.gameObject.SetActive(false);
                }

                AnimateCrownUnlock(0f);
                LeanTween.delayedCall(gameObject, 1f, () =>
                {
                    if (TapCrown != null)
                    {
                        TapCrown.SetActive(true);
                    }
                });
                PlayerState.UnlockAnimalSpecificHat(Model.AnimalName, Model.CrownName);
            }
            else
            {
                var timeToWait = 0f;
                // AnimatePhotoUnlock returns 3 seconds, so the follow-up runs once the reveal
                // finishes.
                timeToWait += AnimatePhotoUnlock();
                LeanTween.delayedCall(gameObject, timeToWait, () =>
                {
                    if (Model.MyVO != null && PlayerState.GetCardTutorialStep() > 2)
                    {
                        playVO();
                    }
                    // While the card tutorial is at step 2 or below, this branch wins: the
                    // voice-over waits for the tutorial completion event, the tutorial is started
                    // after half a second and scrolling resumes, and the special prop and chest
                    // branches below are skipped.
                    if (PlayerState.GetCardTutorialStep() <= 2)
                    {
                        WorldEventManager.RegisterForEvent(WorldEventType.STORY_FTUE_COMPLETE, playVO);
                        PlayerState.ProgressCardTutorial(1);
                        LeanTween.delayedCall(gameObject, _tutorialDelay, () =>
                        {
                            TutorialManager.instance.PlayTutorial("StoryPanelFtue", false, true);
                            if (_scrollPage != null)
                            {
                                _scrollPage.SetScrollingActive(true);
                            }
                        });
                    }
                    else if (Model.CrownName == "Special_Prop_01")
                    {
                        if (TapSpecialProp != null)
                        {
                            TapSpecialProp.SetActive(true);
                        }

                        PlayerState.UnlockAnimalSpecificHat(Model.AnimalName, "Special_Prop_01"); 
                    }
                    else if (Model.HasChest())
                    {
                        if (TapChest != null)
                        {
                            TapChest.SetActive(true);
                        }

                        var chestController = _chestObject != null ? _chestObject.GetComponent<CardChestController>() : null;
                        if (chestController != null)
                        {
                            chestController.PlayChestIdleEffect();
                        }
                        
                        var chestAnimator = _chestObject != null ? _chestObject.GetComponentInChildren<Animator>() : null;
                        if (chestAnimator != null &&
                            chestAnimator.HasState(0, Animator.StringToHash("Chest_Idle")))
                        {
                            chestAnimator.Play("Chest_Idle");
                        }

                        // The chest reward is granted when the page is revealed, not when the
                        // chest is tapped.
                        PlayerState.EarnedCardChest(Model.ChestType, ChestSource.park, 1);
                    }
                    else if (_scrollPage != null)
                    {
                        //no tapping needed - allow scrolling
                        _scrollPage.SetScrollingActive(true);
                    }
                    
                });
            }
        }
    }
    
    //Bg Flash! & Touch Developing 
    private float AnimatePhotoUnlock()
    {
        // The fixed 3 seconds matches the timeline below: the flash runs 0 to 1 s, the develop 1
        // to 3 s and the text fade 2 to 3 s. Change it together with those timings.
        var totalAnimationTime = 3f;

        // *** play flash audio***
        SoundManager.PlaySFX("develop_photo");

        // Background Flash
        AnimateWhiteOutFlash(0f, 0.75f, 1f, 0f);

        AnimatePhotoDevelop(2f, 1f);

        FadeInDescription(1f, 2f);

        return totalAnimationTime;
    }

    /// <summary>
    /// The curve from the game config replaces the tween's easing. Only the alpha of white is
    /// driven, from startValue to endValue. The flash object is left active afterwards.
    /// </summary>
    private void AnimateWhiteOutFlash(float startValue, float endValue, float duration, float delay)
    {
        if (WhiteOut != null)
        {
            WhiteOut.gameObject.SetActive(true);
            LeanTween.value(gameObject, startValue, endValue, duration).setOnUpdate(
                (float value) =>
                {
                    if (WhiteOut != null)
                    {
                        var color = Color.white;
                        color.a = value;
                        WhiteOut.color = color;
                    }
                }
            ).setDelay(delay).animationCurve = GameConfig.instance.UI.SafariParkAnimalStoryFlash;
        }
    }

    /// <summary>
    /// Runs saturation from 0 to 1 and tint from 1 to 0, the reverse of the start values set in
    /// SetupPhoto.
    /// </summary>
    private void AnimatePhotoDevelop(float duration, float delay)
    {
        if (_poloroidDevelopMaterial != null)
        {
            LeanTween.value(gameObject, 0f, 1f, duration).setOnUpdate(
                (float value) =>
                {
                    if (_poloroidDevelopMaterial != null)
                    {
                        _poloroidDevelopMaterial.SetFloat("_Saturation", value);
                        _poloroidDevelopMaterial.SetFloat("_TintValue", 1f - value);
                    }
                }
            ).setDelay(delay);

        }
    }

    /// <summary>
    /// Tweens on this page's gameObject, so OnDestroy's final cancel stops it too.
    /// </summary>
    private void FadeInDescription(float duration, float delay)
    {
        LeanTween.value(gameObject, 0f, 1f, duration).setOnUpdate(
                (float value) =>
                {
                    if (Description != null)
                    {
                        var color = Description.color;
                        color.a = value;
                        Description.color = color;
                    }
                }
            ).setDelay(delay);
    }

    /// <summary>
    /// Plays the Unlock state on layer 0 when the animator has it, otherwise logs a warning, then
    /// restores the crown's own material over the silhouette. If the crown has not loaded yet,
    /// AssignMaterial does nothing.
    /// </summary>
    private void AnimateCrownUnlock(float delay)
    {
        LeanTween.delayedCall(gameObject, delay, () =>
        {
            if (_animator != null)
            {
                if (_animator.HasState(0,
                    Animator.StringToHash(UNLOCK_ANIM_NAME)))
                {
                    _animator.Play(UNLOCK_ANIM_NAME);
                }
                else
                {
                    Log.Warning(this, $"Could not find animation state {UNLOCK_ANIM_NAME}");
                }
            }

            SoundManager.PlaySFX("crown_unlock");                    
            AssignMaterial(_crownMaterial);           
        });
    }

    /// <summary>
    /// No motion happens here; it only keeps the crown's tweens alive on destroy and resumes
    /// scrolling.
    /// </summary>
    private void FlyCrownOutOfPanel()
    {
        _persistCrown = true;
        //turn in back on for scrolling!
        _scrollPage.SetScrollingActive(true);
    }

    /// <summary>
    /// Acts only on booster upgrade pages: stops the voice-over and hides the prompt.
    /// </summary>
    public void TapBoosterUpgradePressed()
    {
        if (Model.BoosterUpgrade)
        {
            stopVO();
            if (TapBoosterUpgrade != null)
            {
                TapBoosterUpgrade.SetActive(false);
            }
        }
        
    }
    
    /// <summary>
    /// Hides the prompt and resumes scrolling before the chest flies out; the chest menu opens at
    /// the end of that animation.
    /// </summary>
    public void TapChestPressed()
    {
        if (Model.HasChest())
        {
            stopVO();

            if (TapChest != null)
            {
                TapChest.SetActive(false);
            }
            //turn in back on for scrolling!
            _scrollPage.SetScrollingActive(true);

            //chest cleanup
            AnimateChestOut(0f);
        }
    }

    /// <summary>
    /// Acts only on crown pages; the crown prompt is hidden and scrolling resumes.
    /// </summary>
    public void TapCrownPressed()
    {
        // is this a silhouette
        if (Model.HasCrown())
        {
            if (TapCrown != null)
            {
                TapCrown.SetActive(false);
            }
            FlyCrownOutOfPanel();
        }
    }

    /// <summary>
    /// Acts only on the Special_Prop_01 page, whose hat was already unlocked during the reveal.
    /// </summary>
    public void TapSpecialPropPressed()
    {
        if (Model.CrownName == "Special_Prop_01")
        {
            stopVO();

            if (TapSpecialProp != null)
            {
                TapSpecialProp.SetActive(false);
            }
            
            //turn in back on for scrolling!
            _scrollPage.SetScrollingActive(true);
        }
    }

    /// <summary>
    /// A loaded chest takes precedence over the special prop. For the prop, the localized animal
    /// name and the required rank fill the message, and the medal bounces.
    /// </summary>
    public void TapInfoPressed()
    {
        // note: the info gameobject is inactive by default so its visbility can be kept in sync with the chest
        if (_chestObject != null)
        {
            if (InfoBubbleText != null)
            {
                InfoBubbleText.text = Localizer.Key("story_chest_tap", new[] { Model.RequiredRank.ToString() });
            }
            animateReward(_chestObject);
        }
        else if (Model.CrownName == "Special_Prop_01")
        {
            if (InfoBubbleText != null)
            {
                var description = Localizer.Key(AnimalConfig.instance.GetLocKey(Model.AnimalName), new string[0]);
                InfoBubbleText.text = Localizer.Key("story_reach_vanity", new[] { Model.RequiredRank.ToString(), description });
                animateReward(SpecialItemMedal);
            }
        }
    }

    /// <summary>
    /// Ignored while the bubble is still tweening, so repeated taps during its roughly 2.5 second
    /// life do nothing. The bubble grows over 0.25 s, shrinks after 2 s over 0.5 s and is then
    /// deactivated. The object squashes in three 0.1 s steps: a 40 scale chest goes to 46 wide by
    /// 34 high, then 34 by 46, then back to 40.
    /// </summary>
    private void animateReward(GameObject obj)
    {
        var startScale = obj.transform.localScale;
        const float animDuration = 0.3f;
        const float squashScale = 0.15f;
        var squashDuration = animDuration / 3;

        if (!LeanTween.isTweening(InfoBubble))
        {
            //cancel any existing tweens on this object
            LeanTween.cancel(InfoBubble);
            LeanTween.cancel(obj);
            
            if (InfoBubble != null)
            {
                SoundManager.PlaySFX("upgrade_available");
                InfoBubble.SetActive(true);
                LeanTween.scale(InfoBubble, Vector3.one, 0.25f).setEase(LeanTweenType.easeOutQuad);
                LeanTween.scale(InfoBubble, Vector3.zero, 0.5f).setEase(LeanTweenType.easeInBack).setDelay(2f).
                    setOnComplete(() =>
                    {
                        if (InfoBubble != null)
                        {
                            InfoBubble.SetActive(false);
                        }
                    });
            }

            // squash down
            LeanTween.scaleX(obj, startScale.x * (1 + squashScale), squashDuration).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.scaleZ(obj, startScale.z * (1 + squashScale), squashDuration).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.scaleY(obj, startScale.y * (1 - squashScale), squashDuration).setEase(LeanTweenType.easeInOutQuad);

            // squash up
            LeanTween.scaleX(obj, startScale.x * (1 - squashScale), squashDuration).setDelay(squashDuration).setEase(LeanTweenType.easeInQuad);
            LeanTween.scaleZ(obj, startScale.z * (1 - squashScale), squashDuration).setDelay(squashDuration).setEase(LeanTweenType.easeInQuad);
            LeanTween.scaleY(obj, startScale.y * (1 + squashScale), squashDuration).setDelay(squashDuration).setEase(LeanTweenType.easeInQuad);

            // return to normal
            LeanTween.scaleX(obj, startScale.x, squashDuration).setDelay(squashDuration * 2).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.scaleZ(obj, startScale.z, squashDuration).setDelay(squashDuration * 2).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.scaleY(obj, startScale.y, squashDuration).setDelay(squashDuration * 2).setEase(LeanTweenType.easeInOutQuad);
        }
    }    

    /// <summary>
    /// The start scale is read before the delay, so the squash is based on the scale at the moment
    /// of the tap. Each squash step lasts 0.15 s with a 30% change, e.g. 40 becomes 52 wide and 28
    /// high. After 0.3 s the chest rises to 3 units above this page's world y over 0.3 s, then the
    /// chest menu opens if cards are enabled. The result is 0.3 + 0.3 = 0.6 seconds.
    /// </summary>
    private float AnimateChestOut(float delay)
    {
        var startScale = _chestObject.transform.localScale;
        var squashDuration = 0.3f;
        var animDuration = 0.3f;
        var squashAmount = 0.3f;

        LeanTween.delayedCall(gameObject, delay, () =>
        {
            // squash
            LeanTween.scaleX(_chestObject, startScale.x * (1 + squashAmount), squashDuration * .5f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.scaleZ(_chestObject, startScale.z * (1 + squashAmount), squashDuration * .5f).setEase(LeanTweenType.easeInOutQuad);
            LeanTween.scaleY(_chestObject, startScale.y * (1 - squashAmount), squashDuration * .5f).setEase(LeanTweenType.easeInOutQuad);

            // unsquash
            LeanTween.scaleX(_chestObject, startScale.x * (1 - squashAmount), squashDuration * .5f).setDelay(squashDuration * .5f).setEase(LeanTweenType.easeInQuad);
            LeanTween.scaleZ(_chestObject, startScale.z * (1 - squashAmount), squashDuration * .5f).setDelay(squashDuration * .5f).setEase(LeanTweenType.easeInQuad);
            LeanTween.scaleY(_chestObject, startScale.y * (1 + squashAmount), squashDuration * .5f).setDelay(squashDuration * .5f).setEase(LeanTweenType.easeInQuad);

            SoundManager.PlaySFX("chest_flies_up", squashDuration);

            LeanTween.moveY(_chestObject, transform.position.y + 3f, 0.3f).setOnComplete(() =>
            {
                if (GameConfig.instance.Mode.CardsEnabled)
                {
                    MenuManager.PushMenu("CardChestOpenMenu", true);
                }
            }).setDelay(squashDuration);
        });

        return squashDuration + animDuration;
    }

    /// <summary>
    /// Unregisters the voice-over callback even if only the tutorial path registered it. The chest
    /// is despawned through AssetLoader, which spawned it, and the develop material copy is
    /// destroyed. stopVO restores the music volume, and the final cancel stops every tween and
    /// delayed call tied to this page so none fire after it is gone.
    /// </summary>
    void OnDestroy()
    {
        //unhook from the event system
        WorldEventManager.UnRegisterForEvent(WorldEventType.STORY_FTUE_COMPLETE, playVO);

        if (_crown != null && !_persistCrown)
        {
            LeanTween.cancel(_crown);
        }
        
        if (_chestObject != null)
        {
            LeanTween.cancel(_chestObject);
            AssetLoader.Despawn(gameObject, _chestObject);
        }

        if (_poloroidDevelopMaterial != null)
        {
            Destroy(_poloroidDevelopMaterial);
        }

        if (MeterFill != null)
        {
            LeanTween.cancel(MeterFill.gameObject);
        }
        if (ProgressText != null)
        {
            LeanTween.cancel(ProgressText.gameObject);
        }

        if (InfoBubble != null)
        {
            LeanTween.cancel(InfoBubble);
        }

        if (CurrentProgress != null)
        {
            LeanTween.cancel(CurrentProgress);
        }

        stopVO();
        LeanTween.cancel(gameObject);

    }
}
