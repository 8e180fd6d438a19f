/*
 * Shows the end-of-content popup only after a shown, won game at or beyond the maximum playable
 * level, outside a soak run. It then initialises any active end-of-content event; otherwise the
 * state exits.
 */
using UnityEngine;

public class ActionEndOfContentMenu : ActionMenu
{
	public ActionEndOfContentMenu() : base("EndOfContentPopup", GameStateGroup.WORLD)
	{

	}

    public override void OnEnter()
    {
        if (GameManager.PostGameInfo.showPost
			&& GameManager.PostGameInfo.wonGame
			&& !GameManager.SoakActive
			&& GameManager.PostGameInfo.level >= GameManager.MaxPlayableLevel)
        {
        	base.OnEnter();

			EndOfContentEvent endOfContentEvent = ServiceManager.SocialEventsManager.GetActiveEvent<EndOfContentEvent>();
			if( endOfContentEvent != null )
			{
				endOfContentEvent.Init();
			}
        }
        else
        {
            ExitState();
        }
    }
}
