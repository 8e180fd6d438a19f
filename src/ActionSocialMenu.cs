/// <summary>
/// Opens the given social menu based on connection state. Connected with network and friend
/// permission opens it. Without that permission the permission popup opens instead. Connected but
/// offline exits and pushes a no-connection warning. Not connected opens only when app friends
/// exist and jamming is allowed.
/// </summary>
public class ActionSocialMenu : ActionMenu
{
	public ActionSocialMenu(string menuName, GameStateGroup menuGroup = GameStateGroup.NONE)
		: base(menuName, menuGroup)
	{
	}

	public override void OnEnter()
	{
		if (ServiceManager.SocialService.IsSocialConnected)
		{
			if (DeviceManager.IsDeviceConnectedToNetwork)
			{
				if (ServiceManager.SocialService.HasFriendPermission)
				{
					base.OnEnter();
					return;
				}
				_menuName = "SocialPermissionPopup";
				base.OnEnter();
			}
			else
			{
				ExitState();
				// The state exits before the warning is pushed, so the warning replaces this menu.
				MenuManager.PushMenuState(new ActionWarningMenu(Localizer.Key("popup_error_title"), Localizer.Key("popup_no_connection_desc"), WarningController.ButtonCategories.Okay), false);
			}
		}
		else if (ServiceManager.SocialService.AppFriends != null && GameManager.CanJam)
		{
			base.OnEnter();
		}
		else
		{
			ExitState();
		}
	}
}
