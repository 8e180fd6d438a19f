/*
 * Opens the pregame menu for level 1. When that menu has its controller, the game goes into
 * PREGAME with the map UI hidden and the camera locked. The state exits straight away.
 */
using UnityEngine;

public class ActionIntroFirstLevel : FSMBase
{
	public override void OnEnter()
	{
		base.OnEnter();
		LevelNode node = TrackManager.GetLevelNode( 1 ) as LevelNode;
		if ( node != null )
		{
			GameObject mo = MenuManager.PushMenu( "PregameMenuNew", true );
			if ( mo != null &&
			     mo.GetComponent<PregameMenuController>() != null )
			{
				GameManager.State = GameState.PREGAME;
				GameManager.SelectedNode = node;
				
				TrackManager.ShowMapNodeUI( false );
				CameraManager.Lock( true );
				
				mo.GetComponent<PregameMenuController>().Init( node.LevelNumber );	
			}
			ServiceManager.Analytics.TutorialStep( TutorialStep.FirstLevelStarted, "LevelStart" );	
		}
		ExitState();
	}
}
