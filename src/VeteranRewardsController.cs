/*
 * Shows the reset gifts and any hard-currency refund on a rewards popup, and grants the gifts once
 * when the player collects them.
 */
using UnityEngine;
using UnityEngine.UI;

public class VeteranRewardsController : MonoBehaviour
{
    public IconAndLabelObject[] RewardObjects;
    public Text RefundLabel;

    private bool _collected;

    private void Start()
    {
        var hardCurrency = LANVANIA.Currency.HardCurrency.Get(true);
        if (RefundLabel != null)
        {
            // The refund line appears only when the balance is positive.
            if (hardCurrency > 0)
            {
                RefundLabel.gameObject.SetActive(true);
                RefundLabel.text = Localizer.Key("refund_desc", hardCurrency.ToString());
            }
            else
            {
                RefundLabel.gameObject.SetActive(false);
            }
        }

        // Gift slots are filled only when every gift has a slot; with more gifts than slots, none
        // are shown.
        if (RewardObjects != null && GameConfig.instance.ResetGifts != null && GameConfig.instance.ResetGifts.Count <= RewardObjects.Length)
        {
            for (int i = 0; i < GameConfig.instance.ResetGifts.Count; i++)
            {
                var reward = RedeemableItem.Create(GameConfig.instance.ResetGifts[i]);

                if (RewardObjects[i].Icon != null && RewardObjects[i].Label != null)
                {
                    RewardObjects[i].Icon.sprite = reward.GetRewardSprite();

                    string amount = string.Empty;
                    // Unlimited-lives amounts are in minutes: 120 shows as "2 hr" and 90 as "90
                    // m".
                    if (reward is UnlimitedLivesItem)
                    {
                        if (reward.Amount % 60 == 0)
                        {
                            var hours = reward.Amount / 60;
                            amount = hours + " hr";
                        }
                        else
                        {
                            amount = reward.Amount + " m";
                        }
                    }
                    else
                    {
                        amount = reward.Amount.ToString();
                    }

                    RewardObjects[i].Label.text = amount;
                }
            }
        }
    }

    public void CollectPressed()
    {
        // The flag stops repeat presses from granting the gifts twice; every press still closes
        // the popup.
        if (!_collected)
        {
            _collected = true;

            var rewards = RedeemableItem.Create(GameConfig.instance.ResetGifts);
            PlayerState.AddGameBonus(rewards, "SL_Reset_Gift", false);
        }

        MenuManager.PopMenu(gameObject, 0.1f, false);
    }
}
