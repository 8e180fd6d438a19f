/*
 * Shows a friend-invite menu that switches between a signed-in and a signed-out panel depending on
 * the social connection, and fills a selectable list with inviteable friends when connected.
 * Enabling the menu rebuilds the layout and subscribes to connection and non-app-friend updates,
 * both of which rebuild it again. Disabling it unsubscribes. Sending pushes a waiting menu and
 * hands the selected friends to the mail service. Its callback hides the waiting menu and either
 * reloads the list or pops with an error message.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialFriendInviteController : BaseMenuController
{
    public GameObject SignedInPanel;
    public GameObject SignedOutPanel;
    public SelectableFriendList FriendList;

    private void OnEnable()
    {
        // The layout is built before subscribing, so the panels match the current connection state
        // even if no update event arrives while the menu is open.
        RefreshLayout();
        ServiceManager.SocialService.SocialConnectionUpdatedEvent.Register(OnSocialConnectionUpdated);
        ServiceManager.SocialService.NonAppFriendsUpdatedEvent.Register(OnNonAppFriendsUpdated);
    }

    private void OnDisable()
    {
        // These calls mirror the registrations in OnEnable, so a disabled menu does not rebuild
        // itself on social updates.
        ServiceManager.SocialService.SocialConnectionUpdatedEvent.UnRegister(OnSocialConnectionUpdated);
        ServiceManager.SocialService.NonAppFriendsUpdatedEvent.UnRegister(OnNonAppFriendsUpdated);
    }

    public void RefreshLayout()
    {
        // Old rows are removed in both branches, so a signed-out layout leaves the list empty.
        ClearFriends();
        if (ServiceManager.SocialService.IsSocialConnected)
        {
            LoadFriends();
            SignedInPanel.SetActive(true);
            SignedOutPanel.SetActive(false);
        }
        else
        {
            SignedInPanel.SetActive(false);
            SignedOutPanel.SetActive(true);
        }
    }

    public void SendButtonPressed()
    {
        PushMenu("WaitingMenu");
        if (FriendList != null)
        {
            ServiceManager.Mail.InviteFriends(FriendList.SelectedFriends, OnSendCompleted);
        }
    }

    private void OnSendCompleted(ResponseCode result)
    {
        MenuManager.HideWaitingMenu();
        // Cancelled is handled like Ok: the list is cleared and reloaded and the menu stays open,
        // while every other code goes through PopAndMessageIfError.
        if (result == ResponseCode.Ok || result == ResponseCode.Cancelled)
        {
            ClearFriends();
            LoadFriends();
        }
        else
        {
            PopAndMessageIfError(result);
        }
    }

    private void LoadFriends()
    {
        // The connection is checked again because OnSendCompleted calls this directly, without
        // RefreshLayout's check.
        if (ServiceManager.SocialService.IsSocialConnected)
        {
            FriendList<SocialFriend> friends = ServiceManager.SocialService.GetInviteableFriends();

            if (FriendList != null)
            {
                FriendList.Init(friends);
            }
        }
    }

    private void ClearFriends()
    {
        if (FriendList != null && FriendList.ScrollContent != null)
        {
            foreach (Transform child in FriendList.ScrollContent.transform)
            {
                // Destroy takes effect after the current frame update, so the children stay in
                // place while the loop walks them.
                Destroy(child.gameObject);
            }
        }
    }

    private void OnSocialConnectionUpdated()
    {
        RefreshLayout();
    }

    private void OnNonAppFriendsUpdated()
    {
        RefreshLayout();
    }
}
