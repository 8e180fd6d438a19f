/*
 * Menu for an end-of-content event that shows one of three layouts: pregame, info or leaderboard.
 * InitPregame, InitInfo and InitLeaderboard fetch the event into _evt and pick a layout through
 * ShowContent. The pregame and info layouts also load a dialog scene, whose animal-loaded callback
 * reveals it and pops up the speech bubble. Leaderboard rows are built whenever the event raises
 * LeaderboardUpdated. A world tick closes the menu once the event completes, or switches to the
 * leaderboard once its start time has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EndOfContentPregame : MonoBehaviour {

	public enum ContentType {
		INFO,
		PREGAME,
		LEADERBOARD
	}

	#region Properties - Leaderboard
	[Header("Leaderboard Content")]
	public GameObject LeaderboardContent;
	public GameObject LeaderboardBottomContent;
	public Text LeaderboardRewardText;
	public BasicLeaderboard Leaderboard;
	#endregion

	#region Properties - Info
	[Header("Info Content")]
	public GameObject InfoContent;
	public GameObject InfoBottomContent;
	public GameObject EndingBottomContent;
	#endregion

	#region Properties - Pregame
	[Header("Pregame Content")]
	public GameObject PregameContent;
	public GameObject PregameBottomContent;
	#endregion

	public EnvDialogSceneController DialogSceneController;
	
	public Text TitleText;
	public GameObject SpeechBubble;
	public Text SpeechBubbleText;

	public Canvas MyCanvas;

	/// <summary>
	/// Only read inside InitLeaderboard, where a true value allows registering for updates.
	/// </summary>
	private bool _replay;
	/// <summary>
	/// Null until an Init method runs; each use checks for null first, so an uninitialized menu
	/// skips all event-dependent steps.
	/// </summary>
	private EndOfContentEvent _evt;
	

	#region MonoBehavior
	void Start () {
		WorldEventManager.RegisterForEvent( WorldEventType.TICK, onTick );
		if ( MyCanvas != null ) {
			MyCanvas.worldCamera = CameraManager.GetUICamera();
		}
	}

	/// <summary>
	/// Hides all seven panels first so only the chosen layout's content and bottom bar remain; the
	/// leaderboard uses the ending bar once the start time is over, otherwise its normal bar.
	/// </summary>
	public void ShowContent( ContentType type ) {
		InfoContent.SetActive( false );
		LeaderboardContent.SetActive( false );
		PregameContent.SetActive( false );
		PregameBottomContent.SetActive( false );
		LeaderboardBottomContent.SetActive( false );
		InfoBottomContent.SetActive( false );
		EndingBottomContent.SetActive( false );

		if ( type == ContentType.INFO ) {
			InfoContent.SetActive( true );
			InfoBottomContent.SetActive( true );
			TitleText.text = Localizer.Key("congratulations");
			setRewardsText();
		}
		else if ( type == ContentType.LEADERBOARD ) {
			LeaderboardContent.SetActive( true );
			if ( _evt != null && _evt.IsStartTimeOver() ) {
				EndingBottomContent.SetActive( true );
			} else {
				LeaderboardBottomContent.SetActive( true );
			}
			TitleText.text = Localizer.Key ( "turtle_tracks_event_name" );
		}
		else if ( type == ContentType.PREGAME ) {
			PregameContent.SetActive( true );
			PregameBottomContent.SetActive( true );
			TitleText.text = Localizer.Key ( "turtle_tracks_event_name" );
			setRewardsText();
		}
	}

	/// <summary>
	/// Fills the text from a localized format with the reward count, for example 3 rewards gives
	/// "3" as the argument; with no event or reward list it is emptied.
	/// </summary>
	private void setRewardsText() {
		if ( LeaderboardRewardText != null ) {
			if ( _evt != null && _evt.PVPRewards != null ) {
				LeaderboardRewardText.text = Localizer.Key("leaderboard_reward_desc", _evt.PVPRewards.Count.ToString());
			} else {
				LeaderboardRewardText.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Subscribes to updates before picking a layout, so rows still arrive when it goes straight to
	/// the leaderboard because the start time has already passed.
	/// </summary>
	public void InitPregame() {
		_evt = EndOfContentEvent.Get();
		if ( _evt != null ) {
			_evt.FetchGroup(null);
			_evt.LeaderboardUpdated.Register(updateLeaderboard);
		}
		if ( _evt != null && _evt.IsStartTimeOver() ) {
			InitLeaderboard();
		} else {
			SpeechBubbleText.text = Localizer.Key ( "turtle_tracks_tip" );
			ShowContent( ContentType.PREGAME );
			initScene();
		}
	}

	private void updateLeaderboard() {
		if (_evt != null) {
			initLeaderboard(_evt.CachedLeaderboard);
		}
	}
	
	/// <summary>
	/// Unregisters itself before revealing, so the scene is revealed once per load; the bubble then
	/// scales to (-1, 1, 1) over 0.3 s after a 0.5 s delay.
	/// </summary>
	private void onLevelTypeAnimalLoaded(GameObject animal) {
		if (DialogSceneController != null) {
			DialogSceneController.LevelTypeAnimalLoadedEvent.UnRegister(onLevelTypeAnimalLoaded);
			DialogSceneController.RevealScene();
		}
		if (SpeechBubble != null) {
			SoundManager.PlaySFX("animal_footsteps");
			SoundManager.PlaySFX("animal_slide", 1f, null);
			
			LeanTween.delayedCall(SpeechBubble, 0.5f, () =>
			                      {
				SoundManager.PlaySFX("speech_bubble");
				LeanTween.scale(SpeechBubble, new Vector3(-1.0f, 1.0f, 1.0f), 0.3f).setEase(LeanTweenType.easeInOutCirc);
			});
		}
	}
	
	public void InitInfo() {
		_evt = EndOfContentEvent.Get();
		if ( _evt != null ) {
			_evt.FetchGroup(null);
			_evt.LeaderboardUpdated.Register(updateLeaderboard);
		}
		SpeechBubbleText.text = Localizer.Key ( "turtle_tracks_info_bubble" );
		ShowContent( ContentType.INFO );
		initScene();
	}

	/// <summary>
	/// Registers the callback before InitScene so it is already listening when the scene load
	/// begins.
	/// </summary>
	void initScene() {
		SoundManager.PlaySFX("pregame_turtle", 2.5f, gameObject);
		string theme = "marathon";
		
		if (DialogSceneController != null) {
			DialogSceneController.LevelTypeAnimalLoadedEvent.Register(onLevelTypeAnimalLoaded);
			DialogSceneController.InitScene(theme);
		}
	}

	/// <summary>
	/// With replay true it registers only when the event has no listeners at all, so an earlier
	/// InitPregame or InitInfo registration is not duplicated.
	/// </summary>
	public void InitLeaderboard( bool replay=false ) {
		_evt = EndOfContentEvent.Get();
		if ( _evt != null ) {
			_replay = replay;
			if ( _replay && _evt.LeaderboardUpdated.Count == 0 ) {
				_evt.LeaderboardUpdated.Register(updateLeaderboard);
			}
		}
		SpeechBubble.gameObject.SetActive(false);
		ShowContent( ContentType.LEADERBOARD );
	}

	/// <summary>
	/// Instantiates one row per model from the leaderboard's item prefab, in model order, and
	/// passes the rows to Leaderboard.Init.
	/// </summary>
	private void initLeaderboard( List<BasicLeaderboardModel> leaderboardModels ) {
		if ( _evt != null && Leaderboard != null && leaderboardModels != null ) {
			List<BasicLeaderboardItem> items = new List<BasicLeaderboardItem>();
			for ( int i = 0; i < leaderboardModels.Count; i++ ) {
				GameObject pregameLeaderboardItem = Object.Instantiate( Leaderboard.LeaderboardItem );
				if ( pregameLeaderboardItem != null ) {
					PVPLeaderboardItem leaderboardItem = pregameLeaderboardItem.GetComponent<PVPLeaderboardItem>();
					if ( leaderboardItem != null ) {
						leaderboardItem.InitWithEvent( leaderboardModels[i], _evt );
						items.Add(leaderboardItem);
					}
				}
			}
			Leaderboard.Init( items );
		}
	}

	/// <summary>
	/// Closes first in both cases; the level comes from the active event, not from _evt.
	/// </summary>
	public void Play() {
		Close();
		if ( GameManager.HasLivesToPlay() ) {
			EndOfContentEvent evt = ServiceManager.SocialEventsManager.GetActiveEvent<EndOfContentEvent>();
			if ( evt != null ) {
				ServiceManager.Analytics.MatchMarathonRoundStart();
				GameManager.EnterBoardState( evt.GetLevelName() );
			}
		} else {
			GameManager.ActionFSM.PushNext( new ActionOutOfLivesMenu(outOfLivesCb, outOfLivesCb, false) );
		}
	}

	/// <summary>
	/// Used for both outcomes of the out-of-lives menu; it queues a full HUD and map-ready step as
	/// one chain.
	/// </summary>
	void outOfLivesCb() {
		GameManager.ActionFSM.Chain( new ActionSetHUDState(HUDState.ALL) );
		GameManager.ActionFSM.Chain( new ActionMapReady() );
		GameManager.ActionFSM.PushChainLast();
	}
	
	public void Close() {
		MenuManager.PopNow("EndOfContentPreGameMenu");
	}

	private void onTick(object param) {
		if ( _evt != null ) {
			if ( _evt.IsComplete() ) {
				Close();
			} else if ( _evt.IsStartTimeOver() && EndingBottomContent != null && !EndingBottomContent.activeSelf ) {
				InitLeaderboard();
			}
		}
	}
	
	/// <summary>
	/// Removes the tick handler, pending tweens and update listener so none of them reaches a
	/// destroyed menu.
	/// </summary>
	void OnDestroy() {
		WorldEventManager.UnRegisterForEvent( WorldEventType.TICK, onTick );
		LeanTween.cancel(gameObject);
		if ( SpeechBubble != null ) {
			LeanTween.cancel(SpeechBubble);
		}
		if ( _evt != null ) {
			_evt.LeaderboardUpdated.UnRegister(updateLeaderboard);
		}
	}
	#endregion
}
