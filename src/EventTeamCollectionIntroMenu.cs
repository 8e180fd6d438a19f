/*
 * Intro popup for a team collection event that shows the goal sprite, placement rewards, the top
 * clan standings and one extra standing row. Start sets the game state to WARNING and subscribes
 * to ticks. Init stores the event, fills the goal and placement views, and requests the clan
 * leaderboard, whose callback fills the rows. The timer reads the stored event, so onTick does
 * nothing until Init has stored an active event. DismissPanel unsubscribes and sets the state back
 * to WORLD.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventTeamCollectionIntroMenu : MonoBehaviour {

	// ------------------------------------------- //
	// Public fields
	// ------------------------------------------- //
	public Text TimerLabel;
	public Image GoalImage;

	/// <summary>
	/// The same goal sprite is reused for every leaderboard row. It stays null if GoalImage is
	/// unset.
	/// </summary>
	private Sprite _goalSprite;

	public List<PlacementView> Placements;
	public List<ClanLeaderboardElement> ClanLeaderboard;
	public ClanLeaderboardElement MyStanding;

	SocialEvent _event;
	// ------------------------------------------- //
	// Behaviour Methods
	// ------------------------------------------- //
	
	void Start () {
		GameManager.State = GameState.WARNING;
		// Register for events
		WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);

		onTick();
	}

	public void Init(SocialEvent socialEvent, string goal, Dictionary<int, PlacementReward> placements) {
		_event = socialEvent;
		if (GoalImage != null) {
			_goalSprite = LevelEditor.LevelEditorUtil.GetSpriteForBlockType(goal);
			if (_goalSprite != null) {
				GoalImage.sprite = _goalSprite;
			}
		}

		if (Placements != null && placements != null) {
			for (int i = 0; i < Placements.Count; i++) {
				PlacementView view = Placements[i];
				// Views whose rank has no reward entry are hidden.
				if (placements.ContainsKey(view.Rank)) {
					PlacementReward placement = placements[view.Rank];
					view.InitFromPlacement(placement);
				} else {
					view.gameObject.SetActive(false);
				}
			}
		}

		// Issue clan standings request.
		ServiceManager.ChallengeService.GetClansWithMatchLeaderboard(_event.EventId, loadedLeaderboard);
	}

	private void loadedLeaderboard(List<ClanLeaderboardData> leaderboard) {
		if (leaderboard != null) {
			string myId = string.Empty;
			if(ServiceManager.ClanService.MyClan != null){
				ClanModel myClan = ServiceManager.ClanService.MyClan;
				myId = myClan.UniqueID;
			}

			bool top3 = false;
			for(int i = 0; i < leaderboard.Count; ++i) {
				// List order is taken as the standing, so index 0 is rank 1.
				int rank = i + 1;

				if(leaderboard[i].ClanData.UniqueID  == myId && 
				   rank <= 3){
					top3  = true;
				}

				// Rows fill ClanLeaderboard by rank until the view list runs out; lower ranks only
				// affect MyStanding.
				if(rank > 0 && rank <= ClanLeaderboard.Count && ClanLeaderboard[rank - 1] != null){
					ClanLeaderboard[rank - 1].gameObject.SetActive(true);
					ClanLeaderboard[rank - 1].InitIntroClanElement(leaderboard[i].ClanData.ClanName, leaderboard[i].ClanData.Badge, leaderboard[i].Score.ToString("N0"), _goalSprite, PlacementReward.IntRankToString(rank));
				}

				// Last view is for user clan.
				if(rank == 4 || (!string.IsNullOrEmpty(myId) && myId == leaderboard[i].ClanData.UniqueID && !top3)) {
					if (MyStanding != null){
						MyStanding.gameObject.SetActive(true);
						MyStanding.InitIntroClanElement(leaderboard[i].ClanData.ClanName, leaderboard[i].ClanData.Badge, leaderboard[i].Score.ToString("N0"), _goalSprite, PlacementReward.IntRankToString(rank));
					}
				}
			}
		}
	}

	// ------------------------------------------- //
	// Delegates
	// ------------------------------------------- //
	
	private void onTick(object param = null) {
		if(_event != null && _event.IsActive()) {
			// Update timer text
			TimeSpan timeLeft = _event.TimeLeft();
			setTimerLabel(timeLeft);
		}
	}
	
	// ------------------------------------------- //
	// Class Methods
	// ------------------------------------------- //
	
	private void setTimerLabel(TimeSpan timespan) {
		if(TimerLabel != null){
			TimerLabel.text = Util.GetTimerString((TimeSpan)timespan);
		}
	}

	public void DismissPanel() {
		// Hide this panel.
		WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
		GameManager.State = GameState.WORLD;
		MenuManager.PopMenu(gameObject, 0.5f, true);
	}
}
