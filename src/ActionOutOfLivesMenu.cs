/*
 * Opens the out-of-lives menu with the HUD hidden. It gives the controller the optional success
 * and close callbacks and the ignore-effect flag, and plays a sting only once that controller is
 * found. On exit it clears the selected node.
 */
using System;

public class ActionOutOfLivesMenu : ActionMenu
{
	private Action _success;

	private Action _close;

	private bool _ignoreEffect;

	public ActionOutOfLivesMenu(Action success = null, Action close = null, bool ignoreEffect = false)
		: base("OutOfLivesMenuNew", GameStateGroup.WORLD)
	{
		_success = success;
		_close = close;
		_ignoreEffect = ignoreEffect;
	}

	public override void OnEnter()
	{
		// The HUD is cleared before base.OnEnter opens the menu.
		GameManager.HUDState = HUDState.NONE;
		base.OnEnter();
		if (_menuGO != null)
		{
			OutOfLivesMenuController component = _menuGO.GetComponent<OutOfLivesMenuController>();
			if (component != null)
			{
				component.SetCallbacks(_success, _close);
				component.SetIgnoreEffect(_ignoreEffect);
				SoundManager.PlaySting("outoflives_stg", false, 0f);
			}
		}
	}

	public override void OnExit()
	{
		base.OnExit();
		GameManager.SelectNode(null);
	}
}
