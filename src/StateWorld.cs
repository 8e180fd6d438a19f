/*
 * World-map state of the game FSM. OnEnter queues a chain of actions on the action FSM. On a first
 * run or soft-launch reset, the chain plays the intro and leads to the first level's pre-game
 * menu. Otherwise it loads the player's world and queues startup menus and checks. OnSuspend and
 * OnResume hide and restore map UI around other states. OnExit shuts down the track and camera and
 * removes handlers, and a game-state listener queues world actions again when the map is idle.
 */
using UnityEngine;

public class StateWorld : FSMBase
{ 
	private bool _fromTitleScreen = false;
	private bool _hasEntered = false;
	
    public override void OnEnter()
	{
		Resources.UnloadUnusedAssets();
		
		// Paired with the unregister in OnExit, as is the orientation handler below.
		WorldEventManager.RegisterForEvent(WorldEventType.GAME_STATE_CHANGED, OnWorldStateChanged);

		if(DeviceManager.instance != null)
		{
			DeviceManager.instance.DeviceOrientationChangedEvent.Register(SetOrientation);
		}

		if(GameManager.IsFirstRun() || GameManager.IsSoftLaunchReset())
		{
			GameManager.State = GameState.STARTER;
			ServiceManager.Analytics.TutorialStep(TutorialStep.Intro1, "TitleIntro");
			GameManager.ActionFSM.Chain(new ActionSoftLaunchRestart());
			GameManager.ActionFSM.Chain(new ActionStartingCurrency());
			if(QualityConfig.CanPlayVideo())
			{
				GameManager.ActionFSM.Chain(new ActionIntroStory());
			}
			else
			{
				// Fallback for no video
				GameManager.ActionFSM.Chain(new ActionLeavesIn());
				GameManager.ActionFSM.Chain(new ActionExitTitle());
			}
			GameManager.ActionFSM.Chain(new ActionLoadWorld(1));
			GameManager.ActionFSM.Chain(new ActionInitGame());
			// When play happens only from the park, the intro hide and the node camera steps are
			// skipped.
			if(!GameConfig.instance.Board.PlayFromParkOnly)
			{
				GameManager.ActionFSM.Chain(new ActionIntroHide());
			}
			GameManager.ActionFSM.Chain(new ActionLeavesOut());
			GameManager.ActionFSM.Chain(new ActionEnableProgressBar());
			GameManager.ActionFSM.Chain(new ActionIntroSafari());
			GameManager.ActionFSM.Chain(new ActionWaitFTUE("GameIntro-1"));
			if(!GameConfig.instance.Board.PlayFromParkOnly)
			{
				GameManager.ActionFSM.Chain(new ActionCameraToLevelNode(1, CameraManager.MovementType.SLOW, true));
				GameManager.ActionFSM.Chain(new ActionIntroNodes());
				GameManager.ActionFSM.Chain(new ActionShowAppFriends());
			}
			GameManager.ActionFSM.Chain(new ActionPreGameMenu(1, false));
		}
		else
		{
			PiggyBankManager.ResetNotify();
			GameManager.State = GameState.WORLD;
			GameManager.HUDState = HUDState.NONE;
			GameManager.ActionFSM.Chain(new ActionPatchProgression());
			GameManager.ActionFSM.Chain(new ActionLoadWorld(GameManager.GetPlayerWorldIndex()));
			GameManager.ActionFSM.Chain(new ActionInitGame());
			GameManager.ActionFSM.Chain(new ActionLeavesOut());
			GameManager.ActionFSM.Chain(new ActionEnableProgressBar());
			GameManager.ActionFSM.Chain(new ActionGameLaunch());
			GameManager.ActionFSM.Chain(new ActionCalendarRewardsMenu());
			GameManager.ActionFSM.Chain(new ActionConnectBenefitsMenu());
			GameManager.ActionFSM.Chain(new ActionOutOfLivesEngage());
			GameManager.ActionFSM.Chain(new ActionPrecache());
			GameManager.ActionFSM.Chain(new ActionQueueSafariDialogs(true));
			GameManager.ActionFSM.Chain(new ActionResumeTutorialCheck());
			
			ServiceManager.SocialEventsManager.ChainEventDialogs();
			
			if(PiggyBankManager.ShouldNotify())
			{
				GameManager.ActionFSM.Chain(new ActionMenu("PiggyBankMenu", GameStateGroup.WORLD));
			}
			GameManager.ActionFSM.Chain(new ActionMapReady());
			GameManager.ActionFSM.Chain(new ActionMapSale());
			GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
			GameManager.ActionFSM.Chain(new ActionParkNotifyCheck());
		}
		// Nothing queued above runs until the chain is pushed. _hasEntered is set afterwards, and
		// the state-change handler queues nothing before it is true.
		GameManager.ActionFSM.PushChain();
		_hasEntered = true;
	}
    
    public override void OnSuspend()
    {
    	// Suspending from the title state only records that fact, so that OnResume can announce
    	// the world state change; in every other state the map node UI is hidden.
    	if(GameManager.State != GameState.TITLE)
    	{
    		TrackManager.ShowMapNodeUI(false);
    	}
    	else
    	{
    		_fromTitleScreen = true;
    	}
	}
	
    public override void OnResume()
    {
		Resources.UnloadUnusedAssets();
	
		// Back from a level of the content event: its map stays in its state; the event done, the map closes.
		ContentEvent contentEvent = ServiceManager.SocialEventsManager.GetActiveContentEvent();
		bool onEventMap = ContentEventMenuController.instance != null && contentEvent != null && !contentEvent.IsComplete();
		if (ContentEventMenuController.instance != null && !onEventMap)
		{
			ContentEventMenuController.instance.CloseButtonPressed();
			MenuManager.ShowWarning("Content Event", "Congrats, you have completed this event!");
		}
    	// Game state follows that choice: CONTENT_EVENT while the event map stays open, WORLD
    	// otherwise.
    	GameManager.State = onEventMap ? GameState.CONTENT_EVENT : GameState.WORLD;
        SoundManager.PlayWorldMusic();
        CameraEffects.ShowWorld(true);
        CameraManager.Lock(false);
        CameraEffects.ShowBlur(false);

		TrackManager.ShowMapNodeUI(true);
		
		ServiceManager.SocialService.CheckJamSocial();
		
		// Sent only once after a title-screen suspension; the flag is cleared before the
		// notification.
		if(_fromTitleScreen)
		{
			_fromTitleScreen = false;
		    GameManager.NotifyWorldStateChanged();
		}
    }
    
    public override void OnExit()
    {
    	TrackManager.Shutdown();
    	CameraManager.Shutdown();
		
		WorldEventManager.UnRegisterForEvent(WorldEventType.GAME_STATE_CHANGED, OnWorldStateChanged);
		
        if(DeviceManager.instance != null)
		{
			DeviceManager.instance.DeviceOrientationChangedEvent.UnRegister(SetOrientation);
		}
    }
    
    /// <summary>
    /// Recomputes the camera field of view whenever the device orientation changes.
    /// </summary>
    private void SetOrientation(bool isPortrait)
    {
        CameraManager.UpdateFOV();
    }
    
    public override void OnUpdate()
    {
        GameManager.CheckIdle();
        GameManager.CheckReload();
        CameraManager.UpdateMovement();
    }

    public override void OnAlwaysUpdate()
    {
        GameManager.CheckCleanup();
    }

	private void OnWorldStateChanged(object param)
	{
		GameState state = GameManager.State;
		// Leaving the world state hides the CRM badge if it is shown.
		if(state != GameState.WORLD)
		{
			if(ServiceManager.CRM.IsBadgeShown)
			{
				ServiceManager.CRM.HideBadge();
			}
		}
		else if(state == GameState.WORLD)
		{
			// Queues follow-up world actions only when the action FSM has no current state and
			// OnEnter has run, so they don't interleave with a running chain.
			if(GameManager.ActionFSM != null && GameManager.ActionFSM.GetState() == null && _hasEntered)
			{
				GameManager.ActionFSM.Chain(new ActionOutOfLivesEngage());
				GameManager.ActionFSM.Chain(new ActionMapSale());
				GameManager.ActionFSM.Chain(new ActionMapReady());
				GameManager.ActionFSM.PushChain();
			}
			
			ServiceManager.Mail.UpdateMail(null);
		}
	}
}
