/*
 * Base state for menus. Entry pushes the named menu and keeps the state active until that menu is
 * popped; exit restores the previous state group and swap input.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionMenu : FSMBase
{
    protected GameStateGroup _stateGroup;
    /// <summary>
    /// Saved on entry and restored on exit, whatever group the menu set.
    /// </summary>
    protected GameStateGroup _prevGroup;
    protected string _menuName;
    protected GameObject _menuGO;

    public ActionMenu(string menuName, GameStateGroup menuGroup = GameStateGroup.NONE)
    {
        _stateGroup = menuGroup;
        _menuName = menuName;
    }
    public override void OnEnter()
    {
        _prevGroup = GameManager.StateGroup;
        // Board menus block tile swaps until OnExit allows them again.
        if (_stateGroup == GameStateGroup.BOARD){ SwapController.CanSwap = false; }

        if (!string.IsNullOrEmpty(_menuName))
        {
            _menuGO = MenuManager.GetMenu(_menuName);
            // Only a newly pushed menu keeps the state open. If the menu is already open, or no
            // name was given, the state ends at once, though _menuGO still points at the found
            // menu.
            if (_menuGO == null)
            {
                // we need to create the object...
                _menuGO = MenuManager.PushMenu(_menuName);
                if (_menuGO != null)
                {
                    GameManager.StateGroup = _stateGroup;
                    MenuManager.MenuPoppedEvent.Register(menuPopped);
                }
                else
                {
                    this.ExitState();
                }

                return;
            }
        }

        this.ExitState();
    }
    public override void OnExit()
    {
        if (_stateGroup == GameStateGroup.BOARD){ SwapController.CanSwap = true; }
        GameManager.StateGroup = _prevGroup;

        MenuManager.MenuPoppedEvent.UnRegister(menuPopped);
        WorldEventManager.TriggerEvent(WorldEventType.MENU_STATE_EXITED);
    }

    protected void menuPopped(string menuName)
    {
        // Pop events for other menus are ignored.
        if (menuName == _menuName)
        {
            this.ExitState();
        }
    }
}
