/*
 * Opens the generic warning popup in the warning group. The controller gets the title, message,
 * button set and callbacks as given. Buttons default to Okay, and both callbacks default to null.
 * The fields are protected, so subclasses can read or set them before OnEnter.
 */
using System;
public class ActionWarningMenu : ActionMenu
{
	protected string _title;

	protected string _message;

	protected WarningController.ButtonCategories _buttonTypes;

	/// <summary>
	/// Both callbacks may be null and are forwarded to the controller unchanged.
	/// </summary>
	protected Action _accept;

	protected Action _decline;

	public ActionWarningMenu(string title, string message, WarningController.ButtonCategories buttonTypes = WarningController.ButtonCategories.Okay, Action acceptCallback = null, Action declineCallback = null)
		: base("WarningPopup", GameStateGroup.WARNING)
	{
		_title = title;
		_message = message;
		_buttonTypes = buttonTypes;
		_accept = acceptCallback;
		_decline = declineCallback;
	}

	public override void OnEnter()
	{
		base.OnEnter();
		if (_menuGO != null)
		{
			WarningController component = _menuGO.GetComponent<WarningController>();
			if (component != null)
			{
				component.Show(_title, _message, _buttonTypes, _accept, _decline);
			}
		}
	}

	public override void OnExit()
	{
		base.OnExit();
	}
}
