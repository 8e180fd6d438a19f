/*
 * Runs the world map state. OnEnter shows the map and status banner and sets WORLD unless the game
 * is in STARTER. It subscribes to menu-state, CRM and orientation events, then either offers the
 * safari park reminder or checks the login incentive. While the state is suspended the CRM handler
 * and map node UI are off, and OnResume turns them back on unless an unfinished content event is
 * active. OnUpdate and OnLateUpdate drive idle checks, tracks, camera and cleanup each frame, and
 * OnExit unregisters the handlers and shuts down tracks and camera.
 */
using UnityEngine;

public class StateGameWorld : FSMBase
{
	public override void OnEnter()
	{
		base.OnEnter();

		Resources.UnloadUnusedAssets();

		// Setup map
		MenuManager.PushMenu( "StatusBanner", true );
		TrackManager.ShowMapNodeUI( true );
		CameraManager.EnableWorldRendering( true );
		if(GameManager.State != GameState.STARTER)
		{
			GameManager.State = GameState.WORLD;
			ServiceManager.SocialEventsManager.DisplayDialog();
		}
		// The menu-state handler stays registered while suspended; OnExit unregisters it.
		WorldEventManager.RegisterForEvent( WorldEventType.MENU_STATE_CHANGED, onWorldStateChanged );
		ServiceManager.CRM.GuiEvent.Register( OnCrmGuiEvent );
		ServiceManager.CRM.CheckTrigger( "back_to_map", null );

		if (DeviceManager.instance != null)
			DeviceManager.instance.DeviceOrientationChangedEvent.Register(SetOrientation);

		ServiceManager.Mail.UpdateMail( null );
		
		string spc = SafariManager.GetParkWithAvailablePurchase();

		// The reminder needs a park with a purchase available, the config switch and a completed
		// tutorial step. When all three hold but the state is STARTER, neither the popup nor the
		// login incentive appears.
		if( !string.IsNullOrEmpty( spc ) && GameConfig.instance.SafariParkReminder && PlayerState.IsTutorialCompleted( "GameIntro-18Before" ) )
		{
			if ( GameManager.State == GameState.WORLD )
			{
				// Show the "visit your park popup"
				PlayerState.SetLastSafariParkLoaded( spc );
				MenuManager.PushMenu( "VisitYourParkPopup", true );
			}
		}
		else
		{
			MenuManager.CheckLoginIncentive();
		}
		
	}

	public override void OnSuspend()
	{
		base.OnSuspend();
		ServiceManager.CRM.GuiEvent.UnRegister( OnCrmGuiEvent );
		TrackManager.ShowMapNodeUI( false );
	}

	public override void OnResume()
	{
		base.OnResume();

		Resources.UnloadUnusedAssets();

		// Resume map
		var activeContentEvent = ServiceManager.SocialEventsManager.GetActiveContentEvent();
		// A content event stays open while its menu exists and the event is unfinished. Otherwise
		// an open menu is closed with a completion message.
		if ( ContentEventMenuController.instance != null && activeContentEvent != null && !activeContentEvent.IsComplete() )
		{
			GameManager.State = GameState.CONTENT_EVENT;
			SoundManager.PlayWorldMusic();
		}
		else
		{
			if( ContentEventMenuController.instance != null )
			{
				ContentEventMenuController.instance.CloseButtonPressed();
				MenuManager.ShowWarning("Content Event", "Congrats, you have completed this event!");
			}

			ServiceManager.CRM.GuiEvent.Register( OnCrmGuiEvent );

			// Safari keeps its own state and rendering; only other states are reset to WORLD.
			if ( GameManager.State != GameState.SAFARI )
			{
				GameManager.State = GameState.WORLD;
				SoundManager.PlayWorldMusic();
				CameraManager.EnableWorldRendering( true );
			}
			
			TrackManager.ShowMapNodeUI( true );
			ServiceManager.Mail.UpdateMail( null );
		}
	}

	public override void OnExit()
	{
		base.OnExit();
		ServiceManager.CRM.GuiEvent.UnRegister( OnCrmGuiEvent );
		WorldEventManager.UnRegisterForEvent( WorldEventType.MENU_STATE_CHANGED, onWorldStateChanged );
		TrackManager.Shutdown();
		CameraManager.Shutdown();
		if (DeviceManager.instance != null)
			DeviceManager.instance.DeviceOrientationChangedEvent.UnRegister(SetOrientation);
	}
	
	private void SetOrientation(bool isPortrait)
	{
		CameraManager.UpdateFOV();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		GameManager.CheckIdle();
		TrackManager.UpdateTracks();
		CameraManager.UpdateMovement();
		CameraManager.UpdateFX();
	}

	public override void OnLateUpdate()
	{
		base.OnLateUpdate();
		GameManager.CheckCleanup();
	}

	// Event Handlers
	private void OnCrmGuiEvent( CrmEventArgs arg )
	{
		if ( arg == CrmEventArgs.PopupDismissed )
		{
			ServiceManager.CRM.CheckTrigger( "back_to_map", null );
		}
	}

	private void onWorldStateChanged(object param)
	{
		GameState curState = GameManager.State;

		// Leaving the world state hides a shown CRM badge. Returning to it rechecks the trigger,
		// then prompts for a name or shows the social dialog.
		if (curState != GameState.WORLD && ServiceManager.CRM.IsBadgeShown)
		{
			ServiceManager.CRM.HideBadge();
		}
		else if (curState == GameState.WORLD)
		{
			ServiceManager.CRM.CheckTrigger( "back_to_map", null );
			if (!PlayerState.IsPlayersNameSet() 
			    && !GameManager.SoakActive 
			    && GameManager.CanJoinClan
			    && ModeConfig.Current.ClansEnabled)
			{
				MenuManager.PushMenu("NameEnterMenu", true);
			}
			else if (!PlayerManager.LocalPlayer.ClanTutorialCheck())
			{
				ServiceManager.SocialEventsManager.DisplayDialog();
			}
		}
	}
}
