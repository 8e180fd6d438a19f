/*
 * Popup that asks selected friends for lives by sending a gift request. OnEnable fills the friend
 * lists, picks the visible tab and subscribes to selection updates so the send button follows the
 * selection. Sending shows a waiting menu and overrides the physical back button until
 * OnSendCompleted clears both. OnDisable also clears the override and drops the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AskForLivesController : BaseMenuController
{
	public SelectableFriendList AllFriendList;
	public SelectableFriendList GameFriendList;
	public UnityEngine.UI.Toggle GameFriendToggle;
	public Button SendButton;
	
	private void OnEnable()
	{
		// When connected, the all-friends list gets inviteable and in-app friends mixed, the game
		// list gets in-app friends only, and the all-friends tab starts visible.
		if (ServiceManager.SocialService.IsSocialConnected)
		{
			var allFriends = ServiceManager.SocialService.GetInviteableAndAppFriendMix(RequestLogType.RequestGift);
			if (AllFriendList != null)
			{
				AllFriendList.Init(allFriends);
			}

			var gameFriends = ServiceManager.SocialService.GetRequestableAppFriends(RequestLogType.RequestGift);
			if (GameFriendList != null)
			{
				GameFriendList.Init(gameFriends);
			}

			if (GameFriendToggle != null)
			{
				GameFriendToggle.isOn = false;
				AllFriendList.gameObject.SetActive(true);
				GameFriendList.gameObject.SetActive(false);
			}
		}
		else if (GameManager.CanJam)
		{
			// if social service isn't connected, still show facebook friend list
			var gameFriends = ServiceManager.SocialService.GetRequestableAppFriends(RequestLogType.RequestGift);
			if (AllFriendList != null)
			{
				AllFriendList.Init(gameFriends);
			}

			// conditionally deactivate the toggle, since there is no external tab
			if (GameFriendToggle != null && gameFriends != null && gameFriends.Count > 0)
			{
				GameFriendToggle.isOn = false;

				AllFriendList.gameObject.SetActive(true);
				GameFriendList.gameObject.SetActive(false);

				GameFriendToggle.gameObject.SetActive(false);
			}
		}

		WorldEventManager.RegisterForEvent(WorldEventType.FRIEND_SELECTION_UPDATED, UpdateSendButton);
		if (AllFriendList != null)
		{
			// Sets the initial button state from the current selection before any selection event
			// arrives.
			UpdateSendButton(AllFriendList.SelectedFriends.Count() > 0);
		}

		ServiceManager.Analytics.AppItemShowed("AskForLivesPopup");
	}

	private void OnDisable()
	{
		PhysicalBackButton.IsOverridden = false;
		WorldEventManager.UnRegisterForEvent(WorldEventType.FRIEND_SELECTION_UPDATED, UpdateSendButton);
	}

	public void OnSendPressed()
	{
		// Nothing is sent unless the toggle is assigned; its state chooses which list's selection
		// gets the request.
		if (GameFriendToggle != null)
		{
			var gift = RedeemableItem.Create(GameConfig.instance.AskForLivesGift);

			if (GameFriendToggle.isOn)
			{
				if (GameFriendList != null)
				{
					var friends = GameFriendList.SelectedFriends;
					askFriends(friends, gift);
				}
			}
			else if (AllFriendList != null)
			{
				var friends = AllFriendList.SelectedFriends;
				askFriends(friends, gift);
			}
		}
	}

	private void askFriends(IEnumerable<SocialFriend> friends, RedeemableItem gift)
	{
		// An empty selection shows a warning instead of sending a request.
		if (friends.Any())
		{
			PhysicalBackButton.IsOverridden = true;

			PushMenu("WaitingMenu");
			ServiceManager.Mail.RequestGift(friends, gift, OnSendCompleted);
		}
		else
		{
			showNoFriendSelectionWarning();
		}
	}

	private void OnSendCompleted(ResponseCode result)
	{
		PhysicalBackButton.IsOverridden = false;
		MenuManager.HideWaitingMenu();

		// Ok closes the popup, Cancelled only removes the waiting menu, and any other code goes to
		// PopAndMessageIfError.
		if (result == ResponseCode.Ok)
		{
			ClosePressed();
		}
		else if (result != ResponseCode.Cancelled)
		{
			PopAndMessageIfError(result);
		}
	}

	public void OnTabToggled()
	{
		if (GameFriendToggle != null && AllFriendList != null && GameFriendList != null)
		{
			SoundManager.PlaySFX("button_press");
			if (GameFriendToggle.isOn)
			{
				AllFriendList.gameObject.SetActive(false);
				GameFriendList.gameObject.SetActive(true);
				// Opening the game tab turns its select-all toggle on.
				if (GameFriendList.SelectAllToggle != null)
				{
					GameFriendList.SelectAllToggle.isOn = true;
				}
			}
			else
			{
				AllFriendList.gameObject.SetActive(true);
				GameFriendList.gameObject.SetActive(false);
			}
		}
	}

	private void UpdateSendButton(System.Object param)
	{
		// A null parameter enables the button; otherwise the event payload must be a bool, or the
		// cast throws.
		bool allowed = true;
		
		if (param != null)
		{
			allowed = (bool)param;
		}
		
		if (SendButton != null)
		{
            SendButton.interactable = allowed;
		}
	}

	public void ClosePressed()
	{
		SoundManager.PlaySFX("popup_close");
		MenuManager.PopMenu(gameObject, GameConfig.instance.UI.FadeOutQuicklyAnimTime, false);
	}
}
