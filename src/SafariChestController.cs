/*
 * Drives one reward chest in the safari park. Init builds a ParkReward from the SafariData, picks
 * a starting animation and subscribes OnTick to the world TICK event; each tick then either
 * readies the chest or shows a countdown. A touch sends the reward's Validate result through a
 * switch, and a Valid result leads to redeemChestReward, either directly or after a lives warning.
 * redeemChestReward redeems the reward, plays the open animation and effects, and tells the safari
 * panel. The flags _isOpened, _animatingState and _playingIntro keep the open, close, wiggle and
 * intro animations from overlapping. OnDestroy removes the tick subscription, the pending
 * ClearAnim call and the scale tweens.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SafariChestController : MonoBehaviour
{
    public Animation AnimController;
    public Text TimerLabel;

    public GameObject OpenEffect;
    public GameObject IdleEffect;

    public Transform RewardSpawnPoint;                  // The main contact point of the chest that gives rewards

    private ParkReward _parkReward;
    private SafariData _thisData;

    // Animation handling
    private bool _isOpened;
    /// <summary>
    /// True while an open or close sequence owns the chest. ChestReady and redeemChestReward skip
    /// their animation while it is set, and ClearAnim resets it one second after it was set.
    /// </summary>
    private bool _animatingState;
    /// <summary>
    /// While true, OnTick changes nothing and Init shows the still pose instead of the wiggle.
    /// IntroDone or a redeem clears it.
    /// </summary>
    private bool _playingIntro;

    public void Init(SafariData data, bool introAnim = false)
    {
        _thisData = data;
        // With null data the chest is left as it was and never subscribes to TICK, so its label
        // and animation are never updated.
        if (_thisData != null)
        {
            _isOpened = false;
            _animatingState = false;
            _playingIntro = introAnim;
            if (_playingIntro)
            {
                SoundManager.PlaySFX("upgrade_appears_02");
            }

            _parkReward = new ParkReward(_thisData.RewardName);

            if (AnimController != null)
            {
                // The chest wiggles only when the reward can already be collected and no intro is
                // playing; in every other case it holds still.
                if (_parkReward != null && _parkReward.IsAvailable && !_playingIntro)
                {
                    AnimController.Play("Chest Wiggle Anim");
                }
                else
                {
                    AnimController.Play("Chest Still");
                }
            }

            // Taken off first, so an Init on a reused chest keeps one handler.
            WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, OnTick);
            WorldEventManager.RegisterForEvent(WorldEventType.TICK, OnTick);
            // Filling the label now means it does not stay blank until the first TICK arrives.
            OnTick();
        }
    }

    private void OnTick(object param = null)
    {
        if (_parkReward != null && !_playingIntro)
        {
            if (_parkReward.IsAvailable)
            {
                ChestReady();
                TimerLabel.text = Localizer.Key("tap_collect");
            }
            else if (TimerLabel != null)
            {
                // The remaining time is the reward's UTC timestamp minus the current UTC time, in
                // seconds. For example, 3725 seconds left prints as 01:02:05.
                TimeSpan time = TimeSpan.FromSeconds(_parkReward.GetRewardTimeUtc - Util.GetUTCSeconds());
                TimerLabel.text = time.ToString();
            }
        }
    }

    private void ChestReady()
    {
        if (AnimController != null && !_animatingState)
        {
            // An opened chest first closes with the wiggle queued behind it. The state stays
            // locked for one second so that a redeem cannot start the open animation in the middle
            // of the close.
            if (_isOpened)
            {
                _isOpened = false;
                AnimController.Play("Chest Close Anim");
                AnimController.PlayQueued("Chest Wiggle Anim");
                _animatingState = true;
                Util.Invoke(this, ClearAnim, 1f);
            }
            else
            {
                AnimController.Play("Chest Wiggle Anim");
            }
        }

        // This swaps the particles: the open effect stops and the idle effect plays.
        if (OpenEffect != null)
        {
            SetEffectPlaying(OpenEffect, false);
        }

        if (IdleEffect != null)
        {
            SetEffectPlaying(IdleEffect);
        }
    }

    private void ClearAnim()
    {
        _animatingState = false;
    }

    private void redeemChestReward()
    {
        // Start the animation
        _parkReward.Redeem();
        // The reward is redeemed before this check. Only the open visuals and the ChestOpen notice
        // depend on _animatingState being clear.
        if (!_animatingState)
        {
            AnimController.Play("Chest Open Anim");

            _isOpened = true;
            _animatingState = true;
            // Opening ends any intro, so later ticks update the chest again.
            _playingIntro = false;

            if (IdleEffect != null)
            {
                SetEffectPlaying(IdleEffect, false);
            }

            if (OpenEffect != null)
            {
                SetEffectPlaying(OpenEffect);
            }

            ChestOpen();

            Util.Invoke(this, ClearAnim, 1f);
        }
    }

    public void OnTouchDown()
    {
        // Taps that land on a UI element are ignored. The squash widens x by 0.15 and shrinks y by
        // 0.2 over 0.1 s, then springs back elastically to the scale captured before the tap.
        if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject() && AnimController != null)
        {
            Vector3 curScale = AnimController.transform.localScale;
            LeanTween.scale(AnimController.gameObject, new Vector3(curScale.x + 0.15f, curScale.y - 0.2f, 1), 0.1f).setOnComplete(delegate()
            {
                LeanTween.scale(AnimController.gameObject, curScale, 0.5f).setEase(LeanTweenType.easeOutElastic);
            });

            if (_parkReward != null)
            {
                ParkReward.Validation chestVal = _parkReward.Validate();
                switch (chestVal)
                {
                case ParkReward.Validation.Valid:
                    // If the reward contains hearts and the player still has lives, the player
                    // must accept a warning first, and redeemChestReward runs as the accept
                    // callback.
                    if (_parkReward.HasHearts() && DeviceState.GetLives() > 0)
                    {
                        MenuManager.ShowWarning(Localizer.Key("park_reward_lives_title"), Localizer.Key("park_reward_lives_warning"), WarningController.ButtonCategories.AcceptDecline, redeemChestReward);
                    }
                    else
                    {
                        redeemChestReward();
                    }
                    break;
                case ParkReward.Validation.NotConnected:
                    MenuManager.ShowWarning(Localizer.Key("popup_error_title"), Localizer.Key("popup_no_connection_desc"));
                    break;
                case ParkReward.Validation.Error:
                    // An Error on a reward that is not yet available opens the detailed error
                    // popup for this reward. On an available reward it shows only the generic
                    // rewards error.
                    if (!_parkReward.IsAvailable)
                    {
                        GameObject errorPopup = MenuManager.PushMenu("SafariChestRewardErrorPopup");
                        if (errorPopup != null && errorPopup.GetComponent<SafariChestRewardErrorMenu>() != null)
                        {
                            errorPopup.GetComponent<SafariChestRewardErrorMenu>().Init(_parkReward);
                        }
                    }
                    else
                    {
                        MenuManager.ShowWarning(Localizer.Key("popup_error_title"), Localizer.Key("popup_rewards_error_desc"));
                    }
                    break;
                default:
                    Log.Warning(this, "Unknown validation result: " + chestVal);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// NOTE: Used when the chest is within another widget, such as the Safari panel
    /// </summary>
    public void OnTouchDown_NonInteractive()
    {
        // Touches are ignored while the asset manager reports that it is busy.
        if (!ServiceManager.AssetManager.IsBusy())
        {
            OnTouchDown();
        }
    }

    /// <summary>
    /// Called at the end of the intro animation
    /// </summary>
    public void IntroDone()
    {
        _playingIntro = false;
    }

    public Vector3 GetRewardSpawnPosition()
    {
        // When no RewardSpawnPoint is assigned, the returned position is Vector3.zero.
        Vector3 pos = new Vector3();

        if (RewardSpawnPoint != null)
        {
            pos = RewardSpawnPoint.position;
        }

        return pos;
    }

    // Alerts the park manager that the chest has been opened
    private void ChestOpen()
    {
        if (_thisData != null)
        {
            if (SafariPanelController.instance != null)
            {
                // This sends the chest's own world position, not RewardSpawnPoint's, to the panel.
                SafariPanelController.instance.ChestOpened(transform.position);
            }
        }
    }

    private void SetEffectPlaying(GameObject effect, bool value = true)
    {
        if (effect != null)
        {
            // This includes a ParticleSystem on the effect object itself as well as those on
            // active children. Calling with no second argument plays them.
            ParticleSystem[] particles = effect.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in particles)
            {
                if (value)
                {
                    ps.Play();
                }
                else
                {
                    ps.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Stops the pending ClearAnim call, the tick handler and any scale tweens so none act on a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        Util.CancelInvoke(this, ClearAnim);
        LeanTween.cancel(gameObject);
        WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, OnTick);

        if (AnimController != null)
        {
            LeanTween.cancel(AnimController.gameObject);
        }
    }
}
