/*
 * Shows the piggy bank opening menu in the state group given at construction. Once entering yields
 * a menu with that component, it hands the menu the fixed amount.
 */
using UnityEngine;

public class ActionOpenPiggyMenu : ActionMenu {
    private int _amount;

    public ActionOpenPiggyMenu(int amount, GameStateGroup stateGroup) : base ("OpenPiggyBankMenu", stateGroup) {
        _amount = amount;
    }

    public override void OnEnter() {
        base.OnEnter();
        if (_menuGO != null) {
            var menu = _menuGO.GetComponent<OpenPiggyBankController>();
            if (menu != null) {
                menu.Init(_amount);
            }
        }
    }

    public override void OnExit() {
        base.OnExit();
    }
}
