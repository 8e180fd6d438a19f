/*
 * Opens the board's win-streak-in-progress popup. It passes the required accept callback, an
 * optional decline callback and optional text, empty by default, to its controller when the menu
 * object and component exist.
 */
using System;
public class ActionWinStreakInProgressMenu : ActionMenu
{
	private Action _acceptCallback;

	private Action _declineCallback;

	private string _text;

	public ActionWinStreakInProgressMenu(Action acceptCallback, Action declineCallback = null, string txt = "")
		: base("WinStreakInProgressPopup", GameStateGroup.BOARD)
	{
		_acceptCallback = acceptCallback;
		_declineCallback = declineCallback;
		_text = txt;
	}

	public override void OnEnter()
	{
		base.OnEnter();
		if (_menuGO != null)
		{
			WinStreakInProgressMenu component = _menuGO.GetComponent<WinStreakInProgressMenu>();
			if (component != null)
			{
				component.Init(_acceptCallback, _declineCallback, _text);
			}
		}
	}
}
