/*
 * Opens the chest-open menu through the base menu action, then passes the chest type, rewards and
 * intro flag to the menu's controller.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// Action that opens the chest open menu for a reward chest.
/// </summary>
public class ActionRewardChestOpen : ActionMenu 
{
    List<RedeemableItem> _rewards;
    ChestType _chestType;
    bool _hasIntro;
    public ActionRewardChestOpen(List<RedeemableItem> rewards, ChestType chestType, bool hasIntro) : base("ChestOpenMenu", GameStateGroup.WORLD)
    {
        _rewards = rewards;
        _chestType = chestType;
        _hasIntro = hasIntro;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Init runs only when the base action produced a menu object carrying a
        // RewardChestOpenController; otherwise the menu opens without rewards set.
        if (_menuGO != null)
        {
            RewardChestOpenController controller = _menuGO.GetComponent<RewardChestOpenController>();
            if (controller != null)
            {
                controller.Init(_chestType, _rewards, _hasIntro);
            }
        }
    }

    public override void OnExit()
    {
        base.OnExit();
    }
}
