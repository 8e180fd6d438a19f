/*
 * Shows one tier of reward icons on a level node streak, fills them from either instant rewards or
 * pregame rewards, and flies them to the player's animal when collected. Init stores both reward
 * arrays and calls loadStreak. loadStreak picks the tier at index count minus one and fills it
 * only if that tier's icon count equals the reward count. Collect plays the Collect animation and
 * sends each icon along a wiggling, growing path with staggered starts. It then schedules a
 * rainbow charge effect on the player and hides the player portrait until the effect has run. All
 * tweens are owned by this gameObject, so OnDestroy cancels them.
 */
using UnityEngine;
using System;

public class LevelNodeStreakUI : MonoBehaviour
{
    /// <summary>
    /// One tier of the streak display: an oscillating root and the sprite slots for exactly as many
    /// rewards as this tier is meant to show.
    /// </summary>
    [Serializable]
    public struct RewardIconData
    {
        public OscillateObjects RewardRoot;
        public SpriteRenderer[] RewardIcons;
    }

    /// <summary>
    /// Indexed by reward count minus one; for example, three rewards use RewardIconTiers[2], which
    /// must hold exactly three icons for them to appear.
    /// </summary>
    public RewardIconData[] RewardIconTiers;

    public Transform Cloud;
    public AnimationCurve RampCurve;
    public GameObject TrailTemplate;
    /// <summary>
    /// Radius of the circular wiggle, scaled by RampCurve at each point of the flight.
    /// </summary>
    public float RewardFlyAmp = 2.0f;
    /// <summary>
    /// The angle is PI times this times progress, so 4 gives two full circles over one flight.
    /// </summary>
    public float RewardFlyFrequency = 4.0f;
    public float RewardFlyMaxScale = 1.5f;
    /// <summary>
    /// Seconds for one icon's flight. Collect also uses it to time the rainbow effect.
    /// </summary>
    public float RewardFlyDuration = 1.0f;
    /// <summary>
    /// Extra start delay added for each following icon.
    /// </summary>
    public float RewardCascadeDelay = 0.1f;

    public bool DebugMode = false;
    public Transform DebugDestination;
    public int DebugRewardsIndex = 0;

    private const string COLLECT_ANIM_NAME = "Collect";
    private const string DISMISS_ANIM_NAME = "Dismiss";

    private CountablePregameItem[] _rewards;
    private SerializedRedeemableItem[] _instantRewards; 
    private Animator _animator;

    public void Awake()
    {
        // The Animator is optional; every use checks for null.
        _animator = GetComponent<Animator>();
        // All icons start hidden so only the slots that loadStreak fills become visible.
        HideRewardIcons();
    }

    public void OnEnable()
    {
        if (DebugMode) {
            // The delayed call is tied to this gameObject, so OnDestroy cancels it if the object
            // goes away first.
            LeanTween.delayedCall(this.gameObject, 2.0f, () =>
            {
                DebugAnimateRewards();
            });
        }
    }

    private void DebugAnimateRewards() {

        if (_animator != null) {
            _animator.Play(COLLECT_ANIM_NAME);
        }

        // There is no bounds check, so DebugRewardsIndex must lie within RewardIconTiers.
        var rewardIconTier = RewardIconTiers[DebugRewardsIndex];
        var rewardIcons = rewardIconTier.RewardIcons;
        if (rewardIcons != null && DebugDestination != null) {
            MoveRewardsToPoint(rewardIcons, DebugDestination.position);
        }
    }

    /// <summary>
    /// Deactivates every icon in every tier, skipping null arrays and null entries.
    /// </summary>
    private void HideRewardIcons() {

        if (RewardIconTiers != null) {

            for (int i = 0; i < RewardIconTiers.Length; i++) {

                var rewardIconTier = RewardIconTiers[i];
                var rewardIcons = rewardIconTier.RewardIcons;

                if (rewardIcons != null) {
                    for (int j = 0; j < rewardIcons.Length; j++) {
                        if (rewardIcons[j] != null) {
                            rewardIcons[j].gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    public void Init(CountablePregameItem[] rewards, SerializedRedeemableItem[] instantRewards, bool hidePrevious = false)
    {
        // loadStreak only ever activates icons. Without this, a new Init with a different count
        // leaves the icons of the earlier tier showing.
        if (hidePrevious) {
            HideRewardIcons();
        }

        _rewards = rewards;
        _instantRewards = instantRewards;
        loadStreak();
    }

    private void loadStreak()
    {
        if (RewardIconTiers != null)
        {
            // Instant rewards take precedence: pregame rewards are used only when there are no
            // instant rewards or more than there are tiers.
            if (_instantRewards != null && 
                _instantRewards.Length > 0 && 
                _instantRewards.Length <= RewardIconTiers.Length)
            {
                var iconTierIndex = _instantRewards.Length - 1;
                var rewardIconTier = RewardIconTiers[iconTierIndex];
                var rewardIcons = rewardIconTier.RewardIcons;
                if (rewardIcons != null)
                {
                    // On a count mismatch nothing is shown and only a warning is logged.
                    if (_instantRewards.Length == rewardIcons.Length)
                    {
                        for (int i = 0; i < _instantRewards.Length; i++)
                        {
                            var item = RedeemableItem.Create(_instantRewards[i]);
                            // An item that cannot be created or has no sprite leaves its slot in
                            // whatever state it was already in.
                            var rewardSprite = item != null ? item.GetRewardSprite() : null;
                            if (rewardSprite != null)
                            {
                                // The icon object is renamed to the item's localized text.
                                rewardIcons[i].gameObject.name = item.GetLocalization();
                                rewardIcons[i].gameObject.SetActive(true);
                                rewardIcons[i].sprite = rewardSprite;
                            }
                        }
                    }
                    else
                    {
                        Log.Warning(this, "Invalid number of tier icons " + rewardIcons.Length + " vs reward count " + _instantRewards.Length);
                    }
                }
            }
            else if (_rewards != null && 
                     _rewards.Length > 0 && 
                     _rewards.Length <= RewardIconTiers.Length)
            {
                var iconTierIndex = _rewards.Length - 1;
                var rewardIconTier = RewardIconTiers[iconTierIndex];
                var rewardIcons = rewardIconTier.RewardIcons;
                if (rewardIcons != null)
                {
                    if (_rewards.Length == rewardIcons.Length)
                    {
                        for (int i = 0; i < _rewards.Length; i++)
                        {
                            // The sprite name depends on both item type and count. An empty name
                            // skips the slot.
                            var spriteName = PregameItemUtils.ToSpriteName(_rewards[i].Item, _rewards[i].Count);
                            if (!string.IsNullOrEmpty(spriteName))
                            {
                                rewardIcons[i].gameObject.name = _rewards[i].Item.ToString();
                                rewardIcons[i].gameObject.SetActive(true);
                                rewardIcons[i].sprite = GameResourceManager.instance.LoadSprite(spriteName);
                            }
                        }
                    }
                    else
                    {
                        Log.Warning(this, "Invalid number of tier icons " + rewardIcons.Length + " vs reward count " + _rewards.Length);
                    }
                }
            }
            else
            {
                // Reached when neither array fits a tier. The message reports only the pregame
                // reward count.
                Log.Warning(this, "Number of icon tiers " + RewardIconTiers.Length + " doesn't mach reward count " + (_rewards != null ? _rewards.Length : 0));
            }
        }
    }

    public void Collect()
    {
        if (_animator != null)
        {
            _animator.Play(COLLECT_ANIM_NAME);
        }

        // The destination is taken once, here. Icons fly to this fixed point even if the animal
        // moves later.
        var playerPosition = PlayerManager.LocalPlayer.GetCurrentPlayerAnimalPosition();

        // Equivalent to a count of at most the tier count. Collect picks its tier from _rewards
        // alone, so Init must have been given a non-null pregame array.
        if (RewardIconTiers != null && _rewards.Length > 0 && _rewards.Length - 1 < RewardIconTiers.Length)
        {
            var iconTierIndex = _rewards.Length - 1;
            var rewardIconTier = RewardIconTiers[iconTierIndex];
            var rewardRoot = rewardIconTier.RewardRoot;
            if (rewardRoot != null) {
                rewardRoot.StopOscillation();
            }
            var rewardIcons = rewardIconTier.RewardIcons;
            // Icons fly only when the tier's icon count matches, the same rule loadStreak uses.
            if (rewardIcons != null && _rewards.Length == rewardIcons.Length)
            {
                MoveRewardsToPoint(rewardIcons, playerPosition);
            }

            PlayerManager.LocalPlayer.ShowPlayerPortrait(false);

            //Play bling with a delay so the tween is finished before animation kicks in
            LeanTween.delayedCall(this.gameObject, RewardFlyDuration - 0.25f, () =>
            {
                // The mode follows the reward count: 4 or more gives High, 2 or 3 gives Medium, 1
                // gives Low. For example, three rewards give Medium. With defaults this runs at
                // 0.75 s, while the third icon lands at 0.2 + 1.0 = 1.2 s.
                RainbowChargeMode rainbowChargeMode;
                if (_rewards.Length > 3)
                {
                    rainbowChargeMode = RainbowChargeMode.High;
                }
                else if (_rewards.Length > 1)
                {
                    rainbowChargeMode = RainbowChargeMode.Medium;
                }
                else
                {
                    rainbowChargeMode = RainbowChargeMode.Low;
                }
                PlayerManager.LocalPlayer.PlayPlayerAnimalRainbowChargeEffect(rainbowChargeMode, 1f);

                // The portrait returns one second after the effect starts, about 1.75 s after
                // Collect with default values.
                LeanTween.delayedCall(this.gameObject, 1.0f, () => {
                    PlayerManager.LocalPlayer.ShowPlayerPortrait(true);
                });
            });
        }
    }

    /// <summary>
    /// Plays the Dismiss state only; icons and running tweens are left as they are.
    /// </summary>
    public void Dismiss()
    {
        if (_animator != null)
        {
            _animator.Play(DISMISS_ANIM_NAME);
        }
    }

    /// <summary>
    /// Only non-null icons are launched and use up a delay step. For icons [a, null, b], a starts
    /// at 0 s and b at 0.1 s.
    /// </summary>
    private void MoveRewardsToPoint(SpriteRenderer[] rewardIcons, Vector3 destinationPoint)
    {
        var delay = 0.0f;
        for (int i = 0; i < rewardIcons.Length; i++)
        {
            if (rewardIcons[i] != null)
            {
                var rewardIcon = rewardIcons[i];
                rewardIcon.gameObject.SetActive(true);
                MoveRewardToPoint(rewardIcon, destinationPoint, delay);
                delay += RewardCascadeDelay;
            }
        }
    }

    private void MoveRewardToPoint(SpriteRenderer rewardIcon, Vector3 destinationPoint, float delay)
    {
        // Without a TrailTemplate no tween is started, so the icon is activated but never moves or
        // hides.
        if (TrailTemplate != null)
        {
            // Create swirly trail
            GameObject trail = GameObject.Instantiate(TrailTemplate, rewardIcon.transform.position, Quaternion.identity) as GameObject;
            if (trail != null)
            {
                // The trail is parented at the icon's origin so it follows the icon and is removed
                // along with it.
                trail.transform.SetParent(rewardIcon.transform);
                trail.transform.localPosition = Vector3.zero;

                trail.gameObject.SetActive(true);

                // The start point is read at launch time, before the cascade delay runs.
                var startPosition = rewardIcon.transform.position;
                LeanTween.value(this.gameObject, 0.0f, 1.0f, RewardFlyDuration)
                    .setOnUpdate((float value) =>
                    {
                        // The value goes from 0 to 1 over RewardFlyDuration, giving the
                        // straight-line base path.
                        var currPosition = Vector3.Lerp(startPosition, destinationPoint, value); // sets a vector3 to animate between 2 points

                        // note this part adds a wiggle to it
                        float rampValue = RampCurve.Evaluate(value);
                        float amplitude = RewardFlyAmp * rampValue;
                        // With the default frequency 4 at value 0.5, the angle is 2π, so the
                        // offset is (amplitude, 0).
                        float angle = Mathf.PI * RewardFlyFrequency * value;
                        float x = Mathf.Cos(angle) * amplitude;
                        float y = Mathf.Sin(angle) * amplitude;
                        Vector3 delta = new Vector3(x, y, 0f);
                        currPosition += delta; // add it to Curr position to be traveled over time

                        // Add in the height from the ramp
                        currPosition.y += (rampValue * 2.0f);

                        if (rewardIcon != null)
                        {
                            rewardIcon.transform.position = currPosition;
                            // Scale goes from 1 at ramp 0 to RewardFlyMaxScale at ramp 1. For
                            // example, ramp 0.5 with max 1.5 gives 1.25.
                            rewardIcon.transform.localScale = Vector3.one * (1.0f + (rampValue * (RewardFlyMaxScale - 1.0f)));
                        }
                    })
                    .setOnComplete(() =>
                    {
                        if (rewardIcon != null)
                        {
                            // The icon is hidden on landing, so a later Init must reactivate it
                            // through loadStreak.
                            rewardIcon.gameObject.SetActive(false);
                        }

                        if (trail != null)
                        {
                            GameObject.Destroy(trail.gameObject);
                        }
                    })
                    .setDelay(delay);
            }
        }
    }

    public void OnTouchDown()
    {
        // The chain is queued only when no MultiTaskMenu exists, so repeated touches don't queue
        // it again.
        if (MenuManager.GetMenu("MultiTaskMenu") == null)
        {
            GameManager.ActionFSM.Chain(new ActionMultiTaskMenu(MultiTaskMenu.ContentType.ANIMALS, false));
            GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
            GameManager.ActionFSM.Chain(new ActionMapSale());
            GameManager.ActionFSM.Chain(new ActionMapReady());
            // The four chained actions are queued first and then pushed together.
            GameManager.ActionFSM.PushChain(true);
        }
    }

    public void OnDestroy()
    {
        // This cancels the delayed calls and flight tweens, which all use this gameObject as their
        // owner, plus any tweens on Cloud.
        LeanTween.cancel(gameObject);

        if (Cloud != null)
        {
            LeanTween.cancel(Cloud.gameObject);
        }
    }

}
