/*
 * Edits the player's clan motto, badge and join permission through three UI fields, then sends the
 * clan model to the clan service. SubmitPressed asks for confirmation first, and only on confirm
 * are the field values written into ClanInfoController.instance.MyClanModel and Change called.
 * SettingsChangeCallback then closes the settings on success or shows a warning on error.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanSettingsController : MonoBehaviour
{
	[Header("InteralReferences")]
	public Image NewClanIcon;
	public Dropdown IconChangeField;
	public InputField MottoChangeField;
	public Dropdown ChangeTypeField;
	public Button SubmitButton;

    private void Awake()
    {
        if (ChangeTypeField != null)
        {
            // The dropdown is filled from the ClanJoinPermission enum, so each option index
            // matches an enum value; the cast in SubmitPressed relies on that order.
            EnumDropdown.PopulateDropdown(ChangeTypeField, ClanJoinPermissionExtension.GetLocalizedString);
        }
    }

    //Show confirm panel, apply changes on confirm
    public void SubmitPressed()
    {
		if(ClanInfoController.instance != null)
		{
			MenuManager.ShowWarning(Localizer.Key("warning"), Localizer.Key("clan_update_confirm"), WarningController.ButtonCategories.ConfirmCancel, 
				() => {					
					if(MottoChangeField != null)
					{
						ClanInfoController.instance.MyClanModel.Motto = MottoChangeField.text;
					}
					if(IconChangeField != null)
					{
						// The badge is stored as the name of the selected option's sprite, which
						// relies on that option carrying an image.
						ClanInfoController.instance.MyClanModel.Badge = IconChangeField.options[IconChangeField.value].image.name;
					}
					if(ChangeTypeField != null)
					{
						ClanInfoController.instance.MyClanModel.JoinPermissions = (ClanJoinPermission)ChangeTypeField.value;
					}
					
					ServiceManager.ClanService.Change(ClanInfoController.instance.MyClanModel, SettingsChangeCallback); },
				ClanInfoController.instance.CloseClanSettings);
		}
    }

	public void UpdateBadge()
	{
		NewClanIcon.sprite = IconChangeField.options[IconChangeField.value].image;
	}

	private void SettingsChangeCallback(ClanUpdateResult result)
	{
		if( ClanInfoController.instance != null )
		{
			if(result.error == null)
			{
				ClanInfoController.instance.CloseClanSettings();
			}
			else
			{
				// A missing DeviceManager is treated the same as having no network, so the
				// no-connection message is shown.
				if( DeviceManager.instance == null || !DeviceManager.instance.IsConnectedToNetwork )
				{
					MenuManager.ShowWarning(Localizer.Key("warning"), Localizer.Key("popup_no_connection_desc")); //connection error
				}
				else
				{
					MenuManager.ShowWarning(Localizer.Key("warning"), Localizer.Key("clan_warning_connection")); //There was an error changing clan settings. Please try again.
				}
			}
		}
	}
}
