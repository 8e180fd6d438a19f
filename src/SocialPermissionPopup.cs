/*
 * A popup that asks for social permissions. It shows a waiting menu while the request runs, then
 * closes itself whether or not permission was granted, and reports a failure when it was refused.
 */
using UnityEngine;

public class SocialPermissionPopup : BaseMenuController 
{
	private void OnEnable() {
		SoundManager.PlaySFX("popup_open");	
	}

	public void ShowFriendsPressed() {
		// Acts only when the player is connected and no WaitingMenu exists, so repeated presses
		// cannot start a second request.
		if (ServiceManager.SocialService.IsSocialConnected && MenuManager.GetMenu("WaitingMenu") == null) {
			MenuManager.PushMenu("WaitingMenu");
			ServiceManager.SocialService.RequestPermissions(OnPermissionsCompleted);
		}
	}

	public void ClosePressed() {
		SoundManager.PlaySFX("popup_close");
		ClosePopup();	
		ServiceManager.Analytics.AppPopupClicked("SocialPermissionPopup", ClickType.close);
	}

	private void ClosePopup() {
		MenuManager.PopMenu(gameObject, GameConfig.instance.UI.FadeOutQuicklyAnimTime);
	}
	
	private void OnPermissionsCompleted(bool hasPermission)
	{
		MenuManager.HideWaitingMenu();
		
        if (!hasPermission) {
            // Reports a Failed response before the popup closes.
            PopAndMessageIfError (ResponseCode.Failed);
			ClosePopup(); 
        } else {              
			ClosePopup(); 
        }
    }
}
