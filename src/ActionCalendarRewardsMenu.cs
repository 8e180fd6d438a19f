/*
 * Opens the calendar rewards menu only when a day reward can be collected; otherwise the state
 * exits without showing anything.
 */
using UnityEngine;

public class ActionCalendarRewardsMenu : ActionMenu
{
    public ActionCalendarRewardsMenu() : base("CalendarMenu", GameStateGroup.WORLD)
    {

    }

    public override void OnEnter()
    {
        if (CalendarDayReward.CanCollect())
        {
            base.OnEnter();
        }
        else
        {
            ExitState();
        }
    }
}
