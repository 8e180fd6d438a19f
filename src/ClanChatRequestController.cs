/*
 * Keeps a clan gift request display in sync. Up to three labels show how many of each of the first
 * three configured clan gifts remain, three images show each gift's reward sprite, and a timer
 * label counts down to the gifting service's reset time. Init must be called to fill the labels
 * and icons once, to subscribe RefreshText to gift updates and to subscribe OnTick to the world
 * tick. OnDestroy removes both subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanChatRequestController : MonoBehaviour
{
    public Text Label1;
    public Text Label2;
    public Text Label3;
    public Image Icon1;
    public Image Icon2;
    public Image Icon3;
    public Text RefillTimerLabel;

    public void Init()
    {
        RefreshText();
        SetupIcons();
        ServiceManager.ClanGiftingService.OnGiftUpdateEvent.Register(RefreshText);
        WorldEventManager.RegisterForEvent(WorldEventType.TICK, OnTick);
    }

    /// <summary>
    /// Slot n reads ClanGifts[n-1], so with only two configured gifts Label3 keeps its previous
    /// text. A null label or a null gift list skips that slot.
    /// </summary>
    public void RefreshText()
    {
        if (GameConfig.instance.ClanGifts != null)
        {
            if (Label1 != null && GameConfig.instance.ClanGifts.Count > 0)
            {
                Label1.text = ServiceManager.ClanGiftingService
                    .RemainingGifts(GameConfig.instance.ClanGifts[0].Id).ToString();
            }

            if (Label2 != null && GameConfig.instance.ClanGifts.Count > 1)
            {
                Label2.text = ServiceManager.ClanGiftingService
                    .RemainingGifts(GameConfig.instance.ClanGifts[1].Id).ToString();
            }

            if (Label3 != null && GameConfig.instance.ClanGifts.Count > 2)
            {
                Label3.text = ServiceManager.ClanGiftingService
                    .RemainingGifts(GameConfig.instance.ClanGifts[2].Id).ToString();
            }
        }
    }

    /// <summary>
    /// Builds a RedeemableItem from each config gift only to get its sprite. It uses the same index
    /// mapping and count checks as RefreshText.
    /// </summary>
    public void SetupIcons()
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

    void OnDestroy()
    {
        ServiceManager.ClanGiftingService.OnGiftUpdateEvent.UnRegister(RefreshText);
        WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, OnTick);
    }

    /// <summary>
    /// Runs on every world tick, so the countdown text is rebuilt from ResetTime each time rather
    /// than counted down locally.
    /// </summary>
    void OnTick(object obj)
    {
        if (RefillTimerLabel != null)
        {
            RefillTimerLabel.text = TimeFormatting.CountdownDisplayTime(ServiceManager.ClanGiftingService.ResetTime);
        }
    }
}
