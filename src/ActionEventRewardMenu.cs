/*
 * Opens the event complete popup in the world state group. It passes the popup the reward list
 * plus title and info text, which default to empty strings when the caller gives none.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionEventRewardMenu : ActionMenu
{
    private List<RedeemableItem> _rewards;
    private string _info;
    private string _title;

    public ActionEventRewardMenu(List<RedeemableItem> rewards, string title = "", string info = "") : base("EventCompletePopup", GameStateGroup.WORLD)
    {
        _rewards = rewards;
        _title = title;
        _info = info;
    }

    public override void OnEnter()
    {
        base.OnEnter();

        if (_menuGO != null)
        {
            EventCompleteMenu eventCompleteMenu = _menuGO.GetComponent<EventCompleteMenu>();
            if (eventCompleteMenu != null)
            {
                // Runs only if the base class found or pushed the menu and that menu has an
                // EventCompleteMenu component.
                eventCompleteMenu.InitRewards(_rewards, _title, _info);
            }
        }
    }
}
