/*
 * Runs a PvP social event: it keeps a sorted leaderboard for the player's server-assigned group,
 * submits scores, and claims a reward based on final rank. InitFromJson sets the event window,
 * gives the player a zero score while the event is running, and parses the reward lists for each
 * rank. Group fetches, score updates and reward calculation each pass the server response to
 * parseLeaderboardFromObject, which rebuilds CachedLeaderboard and fires LeaderboardUpdated.
 * Rewards are claimed in a chain: CalculatePVPReward refreshes the leaderboard, then
 * ClaimPVPReward reads the player's rank from that cache to pick a reward list.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using gs;
using gs.data;

[Serializable]
public class PVPEvent : SocialEvent {

	/// <summary>
	/// Holds only the latest callback passed to FetchGroup, so a second fetch made before the first
	/// returns sends both responses to the newer callback.
	/// </summary>
	protected Action<List<BasicLeaderboardModel>> _fetchGroupCB;

	public List<BasicLeaderboardModel> CachedLeaderboard = new List<BasicLeaderboardModel>();
	public LANVANIAEvent LeaderboardUpdated = new LANVANIAEvent();

	/// <summary>
	/// The outer index is rank minus one, so entry 0 holds the rewards for rank 1; this stays null
	/// until parsePVPRewards finds "pvp_rewards".
	/// </summary>
	public List<List<SerializedRedeemableItem>> PVPRewards;

	//
	//	KEEP THINGS DEFAULT SO CODE CAN FILL THESE IN!!
	//
	public PVPEvent() {

	}

	//mainly for displaying in analytics and debugging
	public override string Name
	{
		get{return "PVPEvent";}
	}


	public override void Init() {

	}

	public virtual void InitFromJson(string eventId, IDictionary<string, System.Object> json)
	{
		this.EventId = eventId;
		SetStartTime(Data.Opt<long>(json, "startTime"));
		SetEndTime(Data.Opt<long>(json, "endTime"));

		// A score of 0 is only seeded while the event is running and none is stored yet, so an
		// existing score is never overwritten.
		if (!IsComplete() && !PlayerState.HasEventScore(EventId))
		{
			//Add dude!
			PlayerState.SetEventScore(EventId, 0);
		}

		parsePVPRewards(json);
	}


	public void FetchGroup(Action<List<BasicLeaderboardModel>> cb) {

		_fetchGroupCB = cb;

		Log.Debug(typeof(PVPEvent), "GetPVPGroup");
		ServiceManager.M3AClient.GetPVPGroup(EventId,
		                                successGetGroup,
		                                getPVPGroupFailure);
	}

	public void successGetGroup(IDictionary<string, System.Object> success) {

		// Parsing comes first so the callback receives the rebuilt list; if the response has no
		// users, the callback gets the previous cache unchanged.
		parseLeaderboardFromObject(success);

		if (_fetchGroupCB != null) {
			_fetchGroupCB.SafeInvoke(CachedLeaderboard);
		}
	}

	protected void parseLeaderboardFromObject(IDictionary<string, System.Object> success) {
		List<BasicLeaderboardModel> models = new List<BasicLeaderboardModel>();

		SocialPlayer sp;
		PlayerData pd = null;

		SocialFriend friend = null;

		BasicLeaderboardModel model;
		int score = 0;

		Log.Debug(typeof(EndOfContentEvent), "PRINT PVP GROUP DATA");
		Log.Debug(typeof(EndOfContentEvent), JSON.Stringify(success));

		IDictionary<string, System.Object> groupUsers = Data.Opt<IDictionary<string, System.Object>>(success, "group.users", null);

		// When the response has no users entry, the cache is left as it was and LeaderboardUpdated
		// is not fired.
		if (groupUsers != null) {

			foreach (string key in groupUsers.Keys) {

				IDictionary<string, System.Object> dataObjTemp = Data.Opt<IDictionary<string, System.Object>>(groupUsers, key, null);

				if (dataObjTemp != null) {

					pd = PlayerData.FromObject(key, Data.Opt<IDictionary<string, System.Object>>(dataObjTemp, "display", null));

					if (pd != null) {
						// The local player is matched by client id or social id and mapped to the
						// shared MyProfile object, which isNewHighScore and getRank then recognise
						// by reference.
						if (ServiceManager.SocialService.IsSocialConnected &&
						    (ServiceManager.M3AClient.ClientId.Equals(key) ||
						     ServiceManager.SocialService.SocialId.Equals(key))) {
							friend = ServiceManager.SocialService.MyProfile;
						}
						else {
							friend = new SocialFriend(key, pd.DisplayName, new SocialNetworkLayer.SocialPictureLoader(pd.DisplayImage) );
						}
					}

					score = Data.Opt(dataObjTemp, "currentVal", 0);

					sp = new SocialPlayer(friend, pd);

					// Rank is passed as 0 here; SortAndRank assigns the real ranks after all users
					// are collected.
					model = new BasicLeaderboardModel(
						sp,
						0,
						score
						);

					// For the local player just after a new high score, the entry carries the old
					// high score as Score and the new one as NewScore. Clearing the flag limits
					// this to the first rebuild, and later rebuilds show the server's currentVal.
					if (isNewHighScore(friend)) {
						model.Score = GameManager.PostGameInfo.oldHighScore;
						model.NewScore = GameManager.PostGameInfo.score;

						GameManager.PostGameInfo.newHighScore = false;
					}

					models.Add(model);
				}
			}
			CachedLeaderboard = BasicLeaderboard.SortAndRank(models);

			LeaderboardUpdated.Invoke();
		}
	}

	/// <summary>
	/// Returns true only when the new-high-score flag is set and the friend is the local player; a
	/// null friend gives false.
	/// </summary>
	protected bool isNewHighScore(SocialFriend socialFriend) {
		bool newHighScore = GameManager.PostGameInfo.newHighScore;
		bool isMyProfile = (socialFriend != null && (socialFriend == ServiceManager.SocialService.MyProfile || ServiceManager.M3AClient.ClientId.Equals(socialFriend.Id)) );

		if (!isMyProfile) return false;

		return newHighScore;
	}


	public void getPVPGroupFailure(APIError failure) {
		Log.Debug(typeof(EndOfContentEvent), "Failed GetPVPGroup: " + failure.Message);
	}





	public void failureUpdateScore(APIError failure) {
		Log.Debug(typeof(EndOfContentEvent), "failureUpdateScore");
		Log.Debug(typeof(EndOfContentEvent), failure.Message);

		//to get rid of this, we need to an offline state to perform actions.
		if (failure.Message.Contains("ConnectFailure") ) {
			//show offline message
			MenuManager.ShowWarning("popup_error_title".Key(), "No internet connection! We will submit your score when you recover internet");

			if (DeviceManager.instance != null) {
				DeviceManager.instance.ReachabilityChangedEvent.Register(onReachabilityChanged);
			}
		}
	}

	/// <summary>
	/// Any state other than NotReachable counts as recovered. Unregistering before UpdateScore
	/// makes each registration retry only once.
	/// </summary>
	private void onReachabilityChanged(NetworkReachability reach) {
		if (DeviceManager.instance != null && reach != NetworkReachability.NotReachable) {
			DeviceManager.instance.ReachabilityChangedEvent.UnRegister(onReachabilityChanged);
			UpdateScore();
		}
	}

	public override void SetFakeEvent(long end) {
		this.EventId = "FAKE";
	}

	public override void TurnOff() {
		this.EventId = string.Empty;
	}

	public void UpdateScore() {
		ServiceManager.M3AClient.UpdatePVPScore(EventId,
		                                successScore,
		                                failureUpdateScore);
	}

	public void successScore(IDictionary<string, System.Object> success) {

		// A successful submit clears every handler on the reachability event, not only the retry
		// handler registered here.
		if (iUtil.IsNotNull(DeviceManager.instance) && DeviceManager.instance.ReachabilityChangedEvent.Count > 0) {
			DeviceManager.instance.ReachabilityChangedEvent.Clear();
		}

		Log.Debug(typeof(EndOfContentEvent), "submit score");
		Log.Debug(typeof(EndOfContentEvent), JSON.Stringify(success));

		parseLeaderboardFromObject(success);
	}

	public override void ShowRewardDialog() {

		ServiceManager.M3AClient.CalculatePVPReward(EventId,
		                                successCalculateReward,
		                                failureCalculateReward);
	}

	protected void successCalculateReward(IDictionary<string, System.Object> data) {

		Log.Debug(typeof(EndOfContentEvent), "CALCULATE REWARD FOR PVP EVENT");
		Log.Debug(typeof(EndOfContentEvent), JSON.Stringify(data));

		//Server refresh leaderboard data for this event.
		parseLeaderboardFromObject(data);

		ServiceManager.M3AClient.ClaimPVPReward(EventId,
		                                successClaimReward,
		                                failureClaimReward);
	}

	protected void failureCalculateReward(APIError failure) {
		Log.Debug(typeof(EndOfContentEvent), failure.Message);
	}




	protected void parsePVPRewards(IDictionary<string, System.Object> json)
	{
		IList<System.Object> rewardsMap = Data.Opt<IList<System.Object>>(json, "pvp_rewards");

		if (rewardsMap != null)
		{
			PVPRewards = new List<List<SerializedRedeemableItem>>();

			// Each list entry is one rank's rewards, in rank order. Entries without "rewards" are
			// skipped, which moves every later rank down one index. Items with a null type or an
			// amount of 0 or less are dropped, so a rank can end up with an empty list.
			foreach (IDictionary<string, System.Object> rankRewards in rewardsMap)
			{
				IList<System.Object> rewards = Data.Opt<IList<System.Object>>(rankRewards, "rewards");

				if(rewards != null)
				{
					List<SerializedRedeemableItem> serRewards = new List<SerializedRedeemableItem>();
					foreach(IDictionary<string,System.Object> reward in rewards)
					{
						int count = Data.Opt<int>(reward, "amount");
						string id = Data.Opt<string>(reward, "type");

						if (id != null && count > 0) {
							SerializedRedeemableItem rsit = new SerializedRedeemableItem();
							rsit.Id = id;
							rsit.Count = count;

							serRewards.Add(rsit);
						}
					}

					PVPRewards.Add(serRewards);
				}
			}
		}
	}

	/// <summary>
	/// Returns the Rank of the local player's entry, or -1 if there is none; the whole list is
	/// scanned, so the last match wins.
	/// </summary>
	protected int getRank() {
		int myRank = -1;

		if (CachedLeaderboard != null) {
			for (int i = 0; i < CachedLeaderboard.Count; ++i) {
				if (CachedLeaderboard[i] != null && CachedLeaderboard[i].Player != null) {
					SocialFriend socialFriend = CachedLeaderboard[i].Player.MySocialFriend;

					if (socialFriend != null) {
						if (socialFriend == ServiceManager.SocialService.MyProfile ||
						    ServiceManager.M3AClient.ClientId.Equals(socialFriend.Id) ) {

							myRank = CachedLeaderboard[i].Rank;
						}
					}
				}
			}
		}

		return myRank;
	}

	protected virtual void successClaimReward(IDictionary<string, System.Object> data) {
		Log.Debug(typeof(EndOfContentEvent), "CLAIM REWARD FOR PVP EVENT");
		Log.Debug(typeof(EndOfContentEvent), JSON.Stringify(data) );

		int myRank = getRank();
		// Ranks start at 1. With 3 reward lists, rank 2 uses PVPRewards[1], while rank 4 or -1
		// gets nothing.
		if (PVPRewards != null && myRank > 0 && myRank <= PVPRewards.Count) {
			List<SerializedRedeemableItem> serializedRewards = PVPRewards[myRank-1];

			if (serializedRewards != null) {
				List<RedeemableItem> rewards = RedeemableItem.Create(serializedRewards);

				if (rewards != null) {
					GiveRewards(rewards);

					// The actions are queued in this order: hide the HUD, show the rewards menu,
					// then restore the full HUD.
					GameManager.ActionFSM.PushLast(
						new ActionSetHUDState(HUDState.NONE)
						);

					GameManager.ActionFSM.PushLast(
						new ActionRewardsMenu(rewards,
						                      "congratulations".Key(),
						                      "you_placed".Key(myRank.ToString()),
						                      GiftBoxType.NONE
						                      )
						);

					GameManager.ActionFSM.PushLast(
						new ActionSetHUDState(HUDState.ALL)
						);
				}
			}
		}

		// The stored score is removed whether or not any reward was given.
		PlayerState.RemoveEventScore(EventId);
	}

	protected void failureClaimReward(APIError failure) {

		Log.Debug(typeof(EndOfContentEvent), failure.Message);
		// A claim the server reports as already acknowledged is treated as done and the stored
		// score is removed; other failures keep the score.
		if (failure.Message.Contains("already been acked") ) {
			PlayerState.RemoveEventScore(EventId);
		}
	}


}
