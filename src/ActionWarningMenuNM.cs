/*
 * Shows the warning popup with a title, a message, a button set and optional accept and decline
 * callbacks. These are handed to the popup's WarningController after the base menu has been
 * pushed, if both the menu and the controller are found.
 */
using System;
using UnityEngine;

public class ActionWarningMenuNM : ActionMenu
{
	protected string _title;
	protected string _message;
	/// <summary>
	/// Defaults to a single Okay button; both callbacks default to null.
	/// </summary>
	protected WarningController.ButtonCategories _buttonTypes;
	protected Action _accept;
	protected Action _decline;
	
	public ActionWarningMenuNM(string title, string message, WarningController.ButtonCategories buttonTypes = WarningController.ButtonCategories.Okay, Action acceptCallback = null, Action declineCallback = null) : base("WarningPopupNM", GameStateGroup.WARNING)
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
		if(_menuGO != null)
		{
			WarningController warning = _menuGO.GetComponent<WarningController>();
			if(warning != null)
			{
				warning.Show(_title, _message, _buttonTypes, _accept, _decline);
			}
		}
	}
	
	public override void OnExit()
	{
        base.OnExit();
	}
}
