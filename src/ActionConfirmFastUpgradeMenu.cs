/*
 * Shows the confirmation menu for fast-upgrading one animal and passes the animal name to it. A
 * null or empty name skips the menu and exits the state immediately.
 */
using UnityEngine;

public class ActionConfirmFastUpgradeMenu : ActionMenu
{
    string _animalName;
    public ActionConfirmFastUpgradeMenu(string animalName) : base("ConfirmFastUpgradeMenu", GameStateGroup.WORLD)
    {
        _animalName = animalName;
    }

    public override void OnEnter()
    {
        if(string.IsNullOrEmpty(_animalName)){
            ExitState();
        } else {
            base.OnEnter();
            if(_menuGO != null)
            {
                ConfirmFastUpgradeMenu menu = _menuGO.GetComponent<ConfirmFastUpgradeMenu>();
                if(menu != null)
                {
                    menu.Init(_animalName);
                }
            }
        }
    }
        
    /// <summary>
    /// Returns true only when all of these hold: fast upgrade is enabled, the last level was
    /// completed for the first time, that level equals one of the three given levels,
    /// MaxLevelCompleted is at least MinLevel, and the leaves balance is at least ExcessLeaves.
    /// </summary>
    private bool canShow(int level1, int level2, int level3) {
        bool result = GameConfig.instance.FastUpgrade.Enabled;
        result = result && GameManager.PostGameInfo.firstTimeLevelCompleted;
        result = result && (GameManager.PostGameInfo.level == level1 || GameManager.PostGameInfo.level == level2 || GameManager.PostGameInfo.level == level3);
        result = result && PlayerState.MaxLevelCompleted >= GameConfig.instance.FastUpgrade.MinLevel;
        result = result && PlayerState.GetLeavesBalance() >= GameConfig.instance.FastUpgrade.ExcessLeaves;
        
        return result;
    }
}
