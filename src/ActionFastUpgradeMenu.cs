/*
 * Shows the fast-upgrading menu for an animal, by one of two paths. When a name is given, the menu
 * opens for that animal with no further checks. Otherwise the animal comes from the safari node of
 * the level just played, and the menu opens only if that node exists and canShow approves. In
 * every other case the state exits without showing anything.
 */
using UnityEngine;

public class ActionFastUpgradeMenu : ActionMenu
{
    string _animalName;
    public ActionFastUpgradeMenu() : base("FastUpgradingMenu", GameStateGroup.WORLD)
    {
    }

    public ActionFastUpgradeMenu(string animalName) : base("FastUpgradingMenu", GameStateGroup.WORLD)
    {
        _animalName = animalName;
    }

    public override void OnEnter()
    {
        // Using new fast unlock/upgrade flow
        if(!string.IsNullOrEmpty(_animalName))
        {
            base.OnEnter();
            if(_menuGO != null)
            {
                FastUpgradingMenuController controller = _menuGO.GetComponent<FastUpgradingMenuController>();
                if(controller != null)
                {
                    controller.Init(_animalName);
                }
            }
            return;
        }

        // Old fast unlock flow
        SafariData data = SafariManager.CurrentData;
        int level1 = 0;
        int level2 = 0;
        int level3 = 0;

        if(data != null)
        {
            level1 = data.FirstLevel + data.GetCloudOffsetForIndex(0) - 1;
            level2 = data.FirstLevel + data.GetCloudOffsetForIndex(1) - 1;
            level3 = data.FirstLevel + data.GetCloudOffsetForIndex(2) - 1;

            // Found from the last played level; its animal name is what the menu is initialised
            // with.
            SafariNodeData nodeData = SafariConfig.GetNodeForLevel(GameManager.PostGameInfo.level);
            if(nodeData != null && canShow(level1, level2, level3))
            {
                // Is a safari level
                base.OnEnter();
                if(_menuGO != null)
                {
                    FastUpgradingMenuController controller = _menuGO.GetComponent<FastUpgradingMenuController>();
                    if(controller != null)
                    {
                        controller.Init(nodeData.AnimalName);
                    }
                }
            }
            else
            {
                ExitState();
            }
        }
        else
        {
            ExitState();
        }
    }

    /// <summary>
    /// Every condition must hold for the menu to show. For example, with MinLevel 20 and a max
    /// completed level of 19, the menu is skipped even when the other checks pass.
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
