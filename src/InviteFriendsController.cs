/*
 * Popup where the player picks social friends and sends them invites. Start fills the friend list
 * when the social service is connected and subscribes to selection updates, which toggle the send
 * button; OnDisable drops that subscription. Sending locks the physical back button and shows a
 * waiting menu until OnSendCompleted restores it. The popup then closes unless the send was
 * cancelled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class InviteFriendsController : BaseMenuController
{
	public SelectableFriendList FriendList;
    public Button SendButton;

	protected override void Start ()
	{
        if (ServiceManager.SocialService.IsSocialConnected)
        {
            var friends = ServiceManager.SocialService.GetInviteableFriends();
            if(FriendList != null)
            {
                FriendList.Init( friends );
            }
        }

        WorldEventManager.RegisterForEvent(WorldEventType.FRIEND_SELECTION_UPDATED, UpdateSendButton);
        if (FriendList != null)
        {
            // The initial button state comes from the current selection, since no update event may
            // have fired yet.
            UpdateSendButton(FriendList.SelectedFriends.Count() > 0);
        }

        ServiceManager.Analytics.AppItemShowed("InviteFriendsPopup");
	}

    private void OnDisable()
    {
        PhysicalBackButton.IsOverridden = false;
        WorldEventManager.UnRegisterForEvent(WorldEventType.FRIEND_SELECTION_UPDATED, UpdateSendButton);
    }

    public void OnSendPressed()
    {
        if(FriendList != null)
        {
            IEnumerable<SocialFriend> selectedFriends = FriendList.SelectedFriends;
            if (selectedFriends.Any())
            {
                // The override is cleared again in OnSendCompleted, or in OnDisable if the popup
                // goes away first.
                PhysicalBackButton.IsOverridden = true;
                MenuManager.PushMenu("WaitingMenu", true);
                ServiceManager.Mail.InviteFriends(selectedFriends, OnSendCompleted);
            }
            else
            {
                showNoFriendSelectionWarning();
            }
        }
    }

    public void OnClosePressed()
    {
        SoundManager.PlaySFX("popup_close");
        ClosePopup(); 
    }

    private void ClosePopup()
    {
        MenuManager.PopMenu(gameObject, GameConfig.instance.UI.FadeOutQuicklyAnimTime, false);
    }

    private void UpdateSendButton(object param)
    {
        // A null payload counts as enabled; any other payload must be a boxed bool or the cast
        // throws.
        bool isEnabled = true;
        if (param != null)
        {
            isEnabled = (bool)param;
        }

        if (SendButton != null)
        {
            SendButton.interactable = isEnabled;
        }
    }

    private void OnSendCompleted(ResponseCode result)
    {
        PhysicalBackButton.IsOverridden = false;
        MenuManager.HideWaitingMenu();
        if (result == ResponseCode.Ok)
        {
            ClosePopup();
        }
        else if(result != ResponseCode.Cancelled)
        {
            ClosePopup();
            PopAndMessageIfError(result);
        }
    }
}
