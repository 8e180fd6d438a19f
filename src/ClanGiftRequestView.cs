/*
 * Chat row for a clan gift request. For other players' requests it tints the backer and shows a
 * donate button, and it shows the requested gift's sprite. Donating calls the gifting service,
 * which hides the button on success. Donated rewrites the message, marks the row fulfilled and,
 * when the local player made the request, redeems the gift.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ClanGiftRequestView : ClanChatMessageView
{
	public Image RequestIcon;
	public GameObject DonateButton;
	public Color RequestedColor;
	public Color FulfilledColor;

	public void InitWithModel(ClanChatMessageModel cm, ClanChatController controller)
	{
		// A sender matching neither the client ID nor the social ID means another player's
		// request, which this player may donate to.
		if(ServiceManager.M3AClient.ClientId != cm.SenderPlayerID && ServiceManager.M3AClient.SocialId != cm.SenderPlayerID)
		{
			if(BackerImage != null)
			{
				BackerImage.color = RequestedColor;
			}
			if(DonateButton != null)
			{
				DonateButton.SetActive(true);
			}
		}
		InitFromChatModel(cm, controller);
		ShowRequestIcon();
	}

	public void DonateItemPressed()
	{
		ServiceManager.ClanGiftingService.FulfillRequest(MyChatModel.RequestID, MyChatModel.Data, (bool success) => 
		{
			//it failed and we should try again
			DonateButton.SetActive(!success);
		});
	}

	public void Donated(string fulfilledBy, string displayName)
	{
		MyChatModel.Message = Localizer.Key("clan_got_item", displayName);
		GiftGiven();
		if(ServiceManager.M3AClient.ClientId.Equals(MyChatModel.SenderPlayerID) || ServiceManager.M3AClient.SocialId.Equals(MyChatModel.SenderPlayerID))
		{
			ServiceManager.ClanGiftingService.RedeemGift(fulfilledBy, MyChatModel.RequestID, MyChatModel.Data, (bool s) =>{});
		}
	}

	private void GiftGiven()
	{
		// Passing true makes the layout refresh add only the height change of the rewritten
		// message, not the whole row again.
		UpdateMessageLabels(true);
		if(DonateButton != null)
		{
			DonateButton.SetActive(false);
		}
		if(BackerImage != null)
		{
			BackerImage.color = FulfilledColor;
			// With fillCenter off, a sliced image draws only its border.
			BackerImage.fillCenter = false;
		}
	}

	private void ShowRequestIcon()
	{
		if(MyChatModel.Gift != null && RequestIcon != null)
		{
			RequestIcon.sprite = MyChatModel.Gift.GetRewardSprite();
			RequestIcon.enabled = true;
		}
		else if(RequestIcon != null)
		{
			RequestIcon.enabled = false;
		}
	}
}
