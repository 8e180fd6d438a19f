/*
 * Switches a clan gift request area between three exclusive states. The request panel shows the
 * configured gift icons. The fulfilled panel names the clan member who granted the request, with
 * their picture and the reward. The cooldown panel shows a countdown. Only the cooldown state
 * subscribes to world ticks, and when the countdown reaches the reset time it returns to the
 * request state and unsubscribes. Showing the fulfilled state or disabling the object also removes
 * the tick handler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ClanGiftRequestPanel : MonoBehaviour
{
    public GameObject RequestPanel;
    public GameObject HasItemPanel;
    public GameObject TimerPanel;
    public Image Icon1;
    public Image Icon2;
    public Image Icon3;
    public Text TimerLabel;
    public Image PendingRewardIcon;
    public Text GiftGivenLabel;
    public ImageUpdater GifterProfileIcon;
    public AnimalIcon GifterAnimalIcon;

    /// <summary>
    /// UTC time at which the cooldown ends, compared with DateTime.UtcNow on each tick.
    /// </summary>
    private DateTime _nextReset;

    void OnDisable()
    {
        WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
    }

    private void UpdateGiftIcons()
    {
        if (GameConfig.instance.ClanGifts != null)
        {
            if (Icon1 != null && GameConfig.instance.ClanGifts.Count > 0)
            {
                RedeemableItem item = RedeemableItem.Create(GameConfig.instance.ClanGifts[0]);
                Icon1.sprite = item.GetRewardSprite();
            }

            if (Icon2 != null && GameConfig.instance.ClanGifts.Count > 1)
            {
                RedeemableItem item = RedeemableItem.Create(GameConfig.instance.ClanGifts[1]);
                Icon2.sprite = item.GetRewardSprite();
            }

            if (Icon3 != null && GameConfig.instance.ClanGifts.Count > 2)
            {
                RedeemableItem item = RedeemableItem.Create(GameConfig.instance.ClanGifts[2]);
                Icon3.sprite = item.GetRewardSprite();
            }
        }
    }

    public void ShowRequestPanel()
    {
        if (RequestPanel != null)
        {
            RequestPanel.SetActive(true);
        }

        if (HasItemPanel != null)
        {
            HasItemPanel.SetActive(false);
        }

        if (TimerPanel != null)
        {
            TimerPanel.SetActive(false);
        }

        UpdateGiftIcons();
    }

    public void ShowHasItemPanel(RedeemableItem item, string playerId)
    {
        if (RequestPanel != null)
        {
            RequestPanel.SetActive(false);
        }

        if (HasItemPanel != null)
        {
            HasItemPanel.SetActive(true);
        }
        
        if (TimerPanel != null)
        {
            TimerPanel.SetActive(false);
        }

        // Stops a running cooldown so that its expiry cannot switch the view back to the request
        // panel.
        WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);

        if (GiftGivenLabel != null)
        {
            GiftGivenLabel.text = Localizer.Key(
                "clan_request_fulfilled", 
                ServiceManager.PlayerDisplayDataTracker.GetDisplayName(playerId)
            );
        }

        if (GifterProfileIcon != null)
        {
            GifterProfileIcon.SetImageFromLoader(ServiceManager.PlayerDisplayDataTracker
                .GetProfilePictureLoader(playerId));
        }

        // The animal icon is set only when the tracker already holds display data for this player.
        if (GifterAnimalIcon != null && ServiceManager.PlayerDisplayDataTracker.Players.ContainsKey(playerId))
        {
            GifterAnimalIcon.Init(ServiceManager.PlayerDisplayDataTracker.Players[playerId], false);
        }

        if (PendingRewardIcon != null && item != null)
        {
            PendingRewardIcon.sprite = item.GetRewardSprite();
        }
    }

    /// <summary>
    /// Without a TimerPanel, the reset time is not stored and no countdown starts. Calling onTick
    /// right away fills the label before the first tick arrives.
    /// </summary>
    public void ShowCooldown(DateTime nextReset)
    {
        if (RequestPanel != null)
        {
            RequestPanel.SetActive(false);
        }

        if (HasItemPanel != null)
        {
            HasItemPanel.SetActive(false);
        }

        if (TimerPanel != null)
        {
            TimerPanel.SetActive(true);
            _nextReset = nextReset;
            WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
            onTick();
        }
    }

    /// <summary>
    /// Hours appear only when above zero. For example, 1 h 5 min 9 s gives 01:05:09, and 4 min 3 s
    /// gives 04:03.
    /// </summary>
    private void onTick(object param = null)
    {
        if (TimerLabel != null)
        {
            if (_nextReset > DateTime.UtcNow)
            {
                TimeSpan time = _nextReset - DateTime.UtcNow;
                string timer = string.Empty;
                if (time.Hours > 0)
                {
                    timer += string.Format("{0:00}", time.Hours) + ":";
                }

                timer += string.Format("{0:00}", time.Minutes) + ":";
                timer += string.Format("{0:00}", time.Seconds);
                TimerLabel.text = timer;
            }
            else
            {
                // Once the reset time has passed, the request panel is shown again and ticking
                // stops. With no TimerLabel, neither happens.
                ShowRequestPanel();
                WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
            }
        }
    }
}
