using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Popup that flies a spawned chest from a world position to the UI, opens it, fans out one to
/// three rewards, and later dismisses them and raises the dismissed event.
/// </summary>
public class OpenProgressionChestPopupController : MonoBehaviour
{
    public Canvas MainCanvas;
    public Animator UIAnimator;             // Animator responsible for popup UI animation.
    public GameObject ChestRoot;            // Chest object animator is looking for animations
    public GameObject ChestOffset;          // Parent for offet chest from center of screen
    public GameObject RewardPrefab;         // prefab to create individual rewards from
    public GameObject RewardGroup;          // parent object for all created rewards
    public Transform[] Rewards1Locators;    // Reward locator list for (1) rewards
    public Transform[] Rewards2Locators;    // Reward locator list for (2) rewards
    public Transform[] Rewards3Locators;    // Reward locator list for (3) rewards
    public GameObject BlockerObject;        // Blocker to be disabled when user is awarded rewards

    private const string ANIM_UI_INTRO = "OpenProgressionChestUIIntro";
    private const string ANIM_UI_EXIT = "OpenProgressionChestUIExit";
    private const string ANIM_CHEST_INTRO = "RewardChest_Intro";
    private const string ANIM_CHEST_JUMP = "RewardChest_Jump";

    private GameObject _chestObject;                                // Object that holds the spawned chest
    private Animator _chestAnimator;                                // Animator responsible for the chest animation
    private List<SafariParkRewardController> _rewardItems = new List<SafariParkRewardController>();

    void Awake()
    {
        if (MainCanvas != null)
        {
            // The general camera is used here rather than a dedicated UI camera; if it is null,
            // the canvas keeps whatever camera it had.
            Camera uiCamera = CameraManager.GetCamera();

            if (uiCamera != null)
            {
                MainCanvas.worldCamera = uiCamera;
            }
        }
    }

    // Supplies the popup with reward data and slides the popup onto the screen displaying it.
    public void OpenRewardForProgressionEvent(List<SerializedRedeemableItem> rewards, Vector3 position, Quaternion rotation, string chestName)
    {
        // start showing the UI
        WorldEventManager.TriggerEvent(WorldEventType.SAFARI_REWARDS_OPEN);

        // start the chest intro
        if ( UIAnimator != null )
        {
            UIAnimator.Play(ANIM_UI_INTRO);
        }
        SoundManager.PlaySFX("present_animal");
        SpawnChest(chestName, rewards, position, rotation);
    }

    private void SpawnChest(string chestName, List<SerializedRedeemableItem> rewards, Vector3 position, Quaternion rotation)
    {
        AssetLoader.Spawn <AssetLoader>(this.gameObject, chestName, 
                    delegate(GameObject chestObj) {
                    if (chestObj != null && this != null && ChestRoot != null && ChestOffset != null)
                    {
                        _chestObject = chestObj;

                        // setup chest animator
                        _chestAnimator = chestObj.GetComponentInChildren<Animator>();
                        if (_chestAnimator != null)
                        {
                            // The chest animator stays off during the flight and is only enabled
                            // in OpenChest, so the prefab's own animation cannot fight the tweens
                            // on ChestRoot.
                            _chestAnimator.enabled = false;
                        }

                        // setup the chest parent transform
                        _chestObject.transform.SetParent(ChestOffset.transform);
                        _chestObject.transform.localPosition = Vector3.zero;
                        _chestObject.transform.localRotation = Quaternion.identity;
                        // The prefab's own scale is kept before the overrides below. It later
                        // multiplies ChestRoot's start scale, so the chest grows from its world
                        // size to the UI size.
                        float startScale = _chestObject.transform.localScale.x;
                        // Per-prefab display scale is picked by asset name. Any name other than
                        // these two gets 1.1.
                        if(chestName == "PfChestHigh.prefab")
                        {
                            _chestObject.transform.localScale = Vector3.one * 0.8f;
                        }
                        else if(chestName == "PfChestMedium.prefab")
                        {
                            _chestObject.transform.localScale = Vector3.one * 0.9f;
                        }
                        else
                        {
                            _chestObject.transform.localScale = Vector3.one * 1.1f;
                        }

                        // setup chest layer
                        Util.SetLayerAll(_chestObject, LayerMask.NameToLayer("World"));

                        // Activate the main root object
                        ChestRoot.gameObject.SetActive(true);

                        // Animate the chest from wherever it is now to the UI's chest location
                        AnimateChestFromWorldToUI(rewards, ANIM_CHEST_INTRO, position, rotation, startScale);
                    }
                });
    }

    private void AnimateChestFromWorldToUI(List<SerializedRedeemableItem> rewards, string animationName, Vector3 startPosition, Quaternion startRotation, float startScale)
    {
        // Moves the chest from it's starting position to it's final position
        // while it's playing the animation of it jumping and spinning
        if (ChestRoot != null && rewards != null)
        {
            ChestRoot.gameObject.SetActive(true);

            // The final pose is read from ChestRoot's layout pose before it is moved to the world
            // start point. This must happen before the next assignments.
            Vector3 endPos = ChestRoot.transform.position;
            float endScale = ChestRoot.transform.localScale.x;
            Quaternion endRotation = ChestRoot.transform.rotation;

            ChestRoot.transform.position = startPosition;
            ChestRoot.transform.rotation = startRotation;
            ChestRoot.transform.localScale = ChestRoot.transform.localScale * startScale;

            Animator animator = ChestRoot.GetComponent<Animator>();
            float chestIntroTime = 0.0f;
            float chestJumpTime = 0.0f;

            AnimationClip clip;
            if ( animator != null )
            {
                // check how long the intro is so we can delay it
                clip = Util.GetAnimationClipFromAnimator(animator, ANIM_CHEST_INTRO);
                if ( clip != null )
                {
                    chestIntroTime = clip.length;
                }

                // check how long the jump is
                clip = Util.GetAnimationClipFromAnimator(animator, ANIM_CHEST_JUMP);
                if ( clip != null )
                {
                    chestJumpTime = clip.length;
                }
            }

            // begin particle trail stuff
            EffectController chestTrail = null;

            // try to get a chest tier from our chest object
            if ( _chestObject != null )
            {
                CardChestController chest = _chestObject.GetComponent<CardChestController>();
                if ( chest != null )
                {
                    switch ( chest.ChestType )
                    {
                    case ChestType.ChestLowTier:
                        // Trail tier comes from the chest component. Unknown types fall back to
                        // the low trail, and if there is no CardChestController there is no trail
                        // at all.
                        chestTrail = ParticleManager.instance.CreateEffect(ParticleManager.instance.TreasureChestLowTrailEffect, _chestObject.transform.position, default(Quaternion));
                        break;

                    case ChestType.ChestMediumTier:
                        chestTrail = ParticleManager.instance.CreateEffect(ParticleManager.instance.TreasureChestMediumTrailEffect, _chestObject.transform.position, default(Quaternion));
                        break;

                    case ChestType.ChestHighTier:
                        chestTrail = ParticleManager.instance.CreateEffect(ParticleManager.instance.TreasureChestHighTrailEffect, _chestObject.transform.position, default(Quaternion));
                        break;

                    default:
                        chestTrail = ParticleManager.instance.CreateEffect(ParticleManager.instance.TreasureChestLowTrailEffect, _chestObject.transform.position, default(Quaternion));
                        break;
                    }
                }

                // parent chest trail to chest to move
                if ( chestTrail != null )
                {
                    // Parented so the trail follows the chest as it moves.
                    chestTrail.transform.SetParent(_chestObject.transform);
                }
            }

            // kick off chest jumping (this happens right away)
            if ( animator != null )
            {
                animator.Play(animationName);
            }

            float tweenTime = 1.0f;

            // now tween over to the rotation we need
            LeanTween.rotate(ChestRoot, endRotation.eulerAngles, tweenTime).setDelay(chestIntroTime);

            // Scale, rotation and move all use the same delay and duration, so they finish
            // together when the intro clip ends.
            LeanTween.scale(ChestRoot, Vector3.one * endScale, tweenTime).setDelay(chestIntroTime);

            // set final position to begin open
            LeanTween.move(ChestRoot, endPos, tweenTime).setOnComplete(
                () =>
                {
                    EffectController chestDustCloud = ParticleManager.instance.CreateEffect(ParticleManager.instance.SafariGiftBoxDustEffect, endPos, default(Quaternion));
                    if ( chestDustCloud != null )
                    {
                        chestDustCloud.transform.localScale *= 0.5f;
                    }

                    if ( chestTrail != null )
                    {
                        chestTrail.StopEffect();
                    }

                    // Opening only starts once the move is done, and the trail is stopped first so
                    // it does not keep emitting at the landing spot.
                    OpenChest(rewards);
                }).setDelay(chestIntroTime).setEase(LeanTweenType.easeOutSine);

        }
    }

    // plays the animation for the bouncing chest
    private void OpenChest(List<SerializedRedeemableItem> rewards)
    {
        if (ChestRoot != null)
        {
            LeanTween.delayedCall(this.gameObject, 0.2f,
                delegate()
                {
                        if (ChestRoot != null)
                        {
                            // kick off chest bouncing
                            if ( _chestAnimator != null )
                            {
                                _chestAnimator.enabled = true;
                                _chestAnimator.Play("Chest_Open");
                            }

                            // The 0.7 s after Chest_Open starts is when rewards appear. Together
                            // with the 0.2 s above, that is 0.9 s after landing.
                            LeanTween.delayedCall(this.gameObject, 0.7f, () =>
                                {
                                    if (rewards != null)
                                    {
                                        ShowChestRewards(rewards);
                                    }
                                });
                        }
                });
        }
    }

    // spawns the items coming out of the chest and plays their animation
    private void ShowChestRewards(List<SerializedRedeemableItem> rewards)
    {
        if (RewardGroup != null && RewardPrefab != null) 
        {
            // Defaults to empty, so an unsupported count logs an error and then reaches the length
            // check below for each reward.
            Transform[] locators = new Transform[0];

            // determine which locator set to use
            int rewardCount = rewards.Count;
            switch (rewardCount)
            {
                case 1:
                    locators = Rewards1Locators;
                    break;
                case 2:
                    locators = Rewards2Locators;
                    break;
                case 3:
                    locators = Rewards3Locators;
                    break;
                default:
                    Log.Error(this, "Invalid number of rewards");
                    break;
            }

            // spawn each reward
            for (int i = 0; i < rewards.Count; ++i)
            {
                GameObject rewardObj = Instantiate(RewardPrefab) as GameObject;

                if (rewardObj != null)
                {
                    SafariParkRewardController rewardController = rewardObj.GetComponent<SafariParkRewardController>();

                    if (rewardController != null)
                    {
                        rewardController.gameObject.transform.SetParent(RewardGroup.transform); 

                        RedeemableItem item = RedeemableItem.Create(rewards[i]);

                        if (item != null)
                        {
                            Sprite rewardSprite = item.GetRewardSprite();
                            string displayAmount = item.Amount.ToString();

                            // check if it is an unlimited item so we can pretty up the time displayed
                            if (item is UnlimitedLivesItem )
                            {
                                // The amount is treated as whole units of SECONDS_IN_MINUTE and
                                // shown with an hour/hours label. Any other amount keeps the raw
                                // number plus the item's own localization.
                                if ( (item.Amount % UnlimitedLivesItem.SECONDS_IN_MINUTE) == 0 )
                                {
                                    int minutes = item.Amount / UnlimitedLivesItem.SECONDS_IN_MINUTE;
                                    if ( minutes > 1 )
                                    {
                                        displayAmount = minutes + " " + Localizer.Key("hours");
                                    }
                                    else
                                    {
                                        displayAmount = minutes + " " + Localizer.Key("hour");
                                    }
                                }
                                else
                                {
                                    displayAmount += item.GetLocalization();
                                }
                            }

                            // Staggers the fan-out. Example: three rewards start at 1.0, 1.4 and
                            // 1.8 s.
                            float delay = 1.0f + i * 0.4f;

                            if (i < locators.Length)
                            {
                                if (locators[i] != null)
                                {
                                    Vector3 rewardStartPosition = Vector3.zero;
                                    if ( _chestObject != null )
                                    {
                                        rewardStartPosition = _chestObject.transform.position;
                                    }
                                    rewardController.transform.localRotation = Quaternion.identity;
                                    Vector3 scale = locators[i].localScale;
                                    Vector3 endPosition = locators[i].position;
                                    // Starts at zero scale; AnimateReward grows it to the
                                    // locator's scale.
                                    rewardController.transform.localScale = Vector3.zero;
                                    
                                    rewardController.AnimateReward(rewardSprite, displayAmount, rewardStartPosition, endPosition, scale, delay);

                                    
                                }
                            }
                            else
                            {
                                Log.Error(this, "Locator array length doesn't match rewards count");
                            }

                            // Added even when no locator was used, so DismissRewards still
                            // dismisses and destroys it.
                            _rewardItems.Add(rewardController);
                        }
                    }
                }
            }
        }
    }

    // Animates the dismissing of a reward popup.
    public void DismissRewards()
    {
        if (UIAnimator != null)
        {
            UIAnimator.Play(ANIM_UI_EXIT);
        }

        SoundManager.PlaySFX("main_menu_play");

        if (BlockerObject != null)
        {
            // Turned off right away so the screen accepts input while the exit plays.
            BlockerObject.SetActive(false);
        }

        float delayTime = 0.0f;
        if (_rewardItems != null)
        {
            foreach (SafariParkRewardController reward in _rewardItems)
            {
                reward.DismissReward(delayTime, 0.3f);
                // Each reward starts its 0.3 s dismiss 0.1 s after the previous one. The final
                // delayTime is used below to wait for the last one.
                delayTime += 0.1f;
            }
        }

        // despawn the chest
        if ( _chestObject != null )
        {
            // The chest goes immediately; only the reward cards animate out.
            AssetLoader.Despawn(this.gameObject, _chestObject);
            _chestObject = null;
        }

        // delay the finishing of the dismiss
        LeanTween.delayedCall(this.gameObject, delayTime + 0.5f, () =>
            {
                // show the map node UI again
                TrackManager.ShowMapNodeUI(true);

                // destroy all reward items
                if (_rewardItems != null)
                {
                    foreach (SafariParkRewardController item in _rewardItems)
                    {
                        Object.Destroy(item.gameObject); 
                    }
                    _rewardItems.Clear();
                }

                // turn off the popup
                if (RewardGroup != null)
                {
                    RewardGroup.SetActive(false);

                    // If we happen to be playing tutorial at the moment, and completed the safari untill the end, push a transition state to Safari
                    // after the cards has been dismissed (so basicly after the popup window is closed)
                    if ( TutorialManager.IsPlayingTutorial() )
                    {
                        // The tutorial path only runs when RewardGroup is set, because it sits
                        // inside that null check.
                        GameManager.ActionFSM.PushState(new ActionSetGameState(GameState.SAFARI), true);
                    }
                }

                // Give safari manager a notification that rewards finished animating and can be grabbed
                WorldEventManager.TriggerEvent(WorldEventType.SAFARI_REWARDS_DISMISSED);
            });
    }
}
