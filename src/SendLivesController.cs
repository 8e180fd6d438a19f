/*
 * Popup that sends a configured gift to friends the player selects. On enable it fills one or two
 * selectable friend lists, depending on whether social is connected, and sets up the toggle
 * between them. It then listens for friend-selection updates to switch the send button on or off.
 * Sending takes the list chosen by the toggle, shows a waiting menu and holds the back button
 * until the mail service calls back. Ok closes the popup, Cancelled leaves it open, and any other
 * result pops with an error message.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SendLivesController : BaseMenuController {
  public SelectableFriendList AllFriendList;
  public SelectableFriendList GameFriendList;
  public Toggle GameFriendToggle;
  public Button SendButton;

  private void OnEnable() {
    if (ServiceManager.SocialService.IsSocialConnected) {
      // Initialize lists
      if (ServiceManager.SocialService.IsSocialConnected) {
        FriendList<SocialFriend> friendList = ServiceManager.SocialService.GetInviteableAndAppFriendMix(RequestLogType.SendGift);
        if (AllFriendList != null) {
          AllFriendList.Init(friendList);
        }

        FriendList<SocialFriend> gameFriendList = ServiceManager.SocialService.GetRequestableAppFriends(RequestLogType.SendGift);
        if (GameFriendList != null) {
          GameFriendList.Init(gameFriendList);
        }
      }

      if (GameFriendToggle != null) {
        GameFriendToggle.isOn = false;
        GameFriendToggle.gameObject.SetActive(true);
        // With the toggle present, the all-friends list is the one shown first, which matches the
        // toggle being reset to off.
        AllFriendList.gameObject.SetActive(true);
        GameFriendList.gameObject.SetActive(false);
      }
    }
    else { // Not connected
      if (GameFriendToggle != null) {
        // Remove game/invite friends toggle
        GameFriendToggle.isOn = false;
        GameFriendToggle.gameObject.SetActive(false);
        // When not connected, the single visible list is filled with requestable app friends and
        // the game-friends tab is hidden.
        FriendList<SocialFriend> inviteList = ServiceManager.SocialService.GetRequestableAppFriends(RequestLogType.SendGift);
        if (AllFriendList != null) {
          AllFriendList.Init(inviteList);
        }
        AllFriendList.gameObject.SetActive(true);
        GameFriendList.gameObject.SetActive(false);
      }
    }

    // OnDisable unregisters this same handler, so each enable pairs with one disable.
    WorldEventManager.RegisterForEvent(WorldEventType.FRIEND_SELECTION_UPDATED, UpdateSendButton);

    if (AllFriendList != null) {
      // Sets the button's starting state from the current selection, since no selection event may
      // arrive before the player acts.
      this.UpdateSendButton(AllFriendList.SelectedFriends.Count() > 0);
    }

    ServiceManager.Analytics.AppItemShowed("SendLivesPopup");
  }

  private void OnDisable() {
    // Clears the back-button hold in case the popup is disabled while a send is still pending.
    PhysicalBackButton.IsOverridden = false;
    WorldEventManager.UnRegisterForEvent(WorldEventType.FRIEND_SELECTION_UPDATED, UpdateSendButton);
  }

  public void OnSendPressed() {
    if (GameFriendToggle != null) {
      RedeemableItem gift = RedeemableItem.Create(GameConfig.instance.SendLivesGift);

      // Toggle on means the game-friends tab is active, so its selection is sent; off sends the
      // all-friends selection.
      if (GameFriendToggle.isOn) {
        if (GameFriendList != null) {
          sendToFriends(GameFriendList.SelectedFriends, gift);
        }
      }
      else {
        if (AllFriendList != null) {
          sendToFriends(AllFriendList.SelectedFriends, gift);
        }
      }
    }
  }

  private void sendToFriends(System.Collections.Generic.IEnumerable<SocialFriend> friends, RedeemableItem gift) {
    // An empty selection shows a warning and never opens the waiting menu or calls the mail
    // service.
    if (friends.Any()) {
      // Held until OnSendCompleted or OnDisable resets it, so the player cannot back out
      // mid-request.
      PhysicalBackButton.IsOverridden = true;

      PushMenu("WaitingMenu");
      ServiceManager.Mail.SendGift(friends, gift, OnSendCompleted);
    }
    else {
      showNoFriendSelectionWarning();
    }
  }

  private void OnSendCompleted(ResponseCode result) {
    PhysicalBackButton.IsOverridden = false;

    // Hidden for every result code, before branching on the result.
    MenuManager.HideWaitingMenu();
    if (result == ResponseCode.Ok) {
      ClosePressed();
    }
    else if (result == ResponseCode.Cancelled) {
      // Don't do anything because the user pressed to exit.
    }
    else {
      PopAndMessageIfError(result);
    }
  }

  public void OnTabToggled() {
    if (GameFriendToggle != null && AllFriendList != null && GameFriendList != null) {
      SoundManager.PlaySFX("button_press");
      if (GameFriendToggle.isOn) {
        AllFriendList.gameObject.SetActive(false);
        GameFriendList.gameObject.SetActive(true);
        if (GameFriendList.SelectAllToggle != null) {
          // Switching to the game-friends tab turns on its select-all toggle.
          GameFriendList.SelectAllToggle.isOn = true;
        }
      }
      else {
        AllFriendList.gameObject.SetActive(true);
        GameFriendList.gameObject.SetActive(false);
      }
    }
  }

  private void UpdateSendButton(System.Object param) {
    // A null argument counts as having a selection, so the button is enabled. A non-null argument
    // must be a boxed bool, or the cast throws.
    bool hasSelection = true;

    if (param != null) {
      hasSelection = (bool)param;
    }
    if (SendButton != null) {
      SendButton.interactable = hasSelection;
    }
  }

  public void ClosePressed() {
    SoundManager.PlaySFX("popup_close");
    // Fades out over the configured quick fade time.
    MenuManager.PopMenu(this.gameObject, GameConfig.instance.UI.FadeOutQuicklyAnimTime);
  }
}
