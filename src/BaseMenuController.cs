using UnityEngine;

// parent class for menu controllers to do the most common stuff:
// tracks device orientation and hides landscape/portrait panels, watches for login return and moves to app world state instead of popping dialog
// good at implementing social requests from a menu and popping them and giving a message if login fails

public class BaseMenuController : MonoBehaviour {
	[Header("Basic")]
	public GameObject 		PortraitPanel;			// main portrait UI panel
	public GameObject 		LandscapePanel;			// main landscape UI panel

	/// <summary>
	/// Set when a login starts and read when it completes.
	/// </summary>
	protected bool			_shouldLoginReturnToWorldState = false;

	//-------------------------------------------------------------------------/
	// MonoBehaviour Messages
	//-------------------------------------------------------------------------/
	protected virtual void Start() {
		// Orientation is tracked only when both panels are assigned. OnDestroy unregisters either
		// way.
		if(PortraitPanel != null && LandscapePanel != null && DeviceManager.instance != null) {
			DeviceManager.instance.DeviceOrientationChangedEvent.Register(SetOrientation);
			// Applies the current orientation right away, so the panels are correct before any
			// change event arrives.
			SetOrientation (DeviceManager.instance.IsOnPortrait ());
		}
	}

	//-------------------------------------------------------------------------/
	protected virtual void OnDestroy() {
		LeanTween.cancel(gameObject);
		if(DeviceManager.instance != null) {
			DeviceManager.instance.DeviceOrientationChangedEvent.UnRegister(SetOrientation);
		}
	}

	//-------------------------------------------------------------------------/
	// Orientation
	//-------------------------------------------------------------------------/
	// sets device orientation
	protected virtual void SetOrientation(bool portrait) {
		if(PortraitPanel != null && LandscapePanel != null) {
			// Exactly one of the two panels is active at a time.
			PortraitPanel.gameObject.SetActive(portrait);
			LandscapePanel.gameObject.SetActive(!portrait);
		}
	}

	//-------------------------------------------------------------------------/
	// Click Events
	//-------------------------------------------------------------------------/
	// generic on close, plays the button sound and pops the menu
	public void OnClosePressed(GameObject MenuRoot) {
		SoundManager.PlaySFX("button_press");
		MenuManager.PopMenu(MenuRoot.name);
	}

	// pushes a menu
	protected void PushMenu(string menuName) {
		SoundManager.PlaySFX("button_press");
		MenuManager.PushMenu(menuName);
	}

	// pops a menu
	protected void PopMenu(string menuName) {
		// Unlike PushMenu and OnClosePressed, this plays no button sound.
		MenuManager.PopMenu(menuName);
	}

	// pops the menu if modal and tells user if there was an error
	protected void PopAndMessageIfError(ResponseCode status)
	{
		var menuProperty = GetComponent<LANVANIAMenuProperty>();

		// Only a modal menu pops itself; the error message is shown either way.
		if ((menuProperty != null) && menuProperty.Modal)
		{
			MenuManager.PopMenu(gameObject);
		}

		MenuManager.MessageUserIfError(status);
	}

	//-------------------------------------------------------------------------/
	// Social
	//-------------------------------------------------------------------------/
	protected void socialLogin(SocialReferenceType reference, bool shouldReturnToWorldState = false) {
		_shouldLoginReturnToWorldState = shouldReturnToWorldState;
		switch (SocialNetworkConfig.Network) {
		case SocialNetwork.Facebook:
	        // An open WaitingMenu means a login is pending, so no second request is sent.
	        if (MenuManager.GetMenu("WaitingMenu") == null) {
	            MenuManager.PushMenu("WaitingMenu");
	            ServiceManager.SocialService.Login(reference, OnLoginCompleted);
	        }
			break;

		case SocialNetwork.Weibo:
			// Weibo only opens a page and logs the click. OnLoginCompleted never runs for it.
			Util.OpenUrl(GameConfig.instance.WeiboUrl);

			var analytics = ServiceManager.Analytics;
			analytics.AppPopupClicked(reference.ToString(), ClickType.weibo);
			break;

		default:
			Log.Warning(this,"Unknown social network: " + SocialNetworkConfig.Network);
			break;
		}
	}

	public void OnLogoutPressed() {
		MenuManager.ShowWarning(Localizer.Key("social_logout"), Localizer.Key("social_logout_desc"), WarningController.ButtonCategories.ConfirmCancel, () => {
			PushMenu ("WaitingMenu");
			ServiceManager.SocialService.Logout(OnLogoutCompleted);
		});
	}

	// hides waiting menu, gives message if there was a network error, and does post-login social stuff
	protected virtual void OnLoginCompleted(LoginResult result) {
		// The waiting menu is hidden before the result is handled. A null result is treated as
		// Failed.
		MenuManager.HideWaitingMenu();
		ServiceManager.SocialService.HandleResult(result, _shouldLoginReturnToWorldState);

		if(result != null) {
			PopAndMessageIfError(result.Status);
		}
		else {
			PopAndMessageIfError(ResponseCode.Failed);
		}
	}

	// hides waiting menu and gives message if there was a network error
	protected virtual void OnLogoutCompleted(ResponseCode status) {
		MenuManager.HideWaitingMenu();

		// A successful logout leaves the menu open; only an error pops it and shows a message.
		if(status != ResponseCode.Ok) {
			PopAndMessageIfError(status);
		}
	}

	//-------------------------------------------------------------------------/
	// Friends and Prizes
	//-------------------------------------------------------------------------/
	protected void showNoFriendSelectionWarning() {
		MenuManager.ShowWarning(Localizer.Key("popup_error_title"), Localizer.Key("lives_selection_error"));
	}
}
