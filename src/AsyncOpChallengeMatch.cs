/*
 * Represents one challenge match: the challenge fields from the Challenge base, plus the match Id
 * and flags for participation and expiry, built from server or persisted data. It sends progress
 * updates and leaderboard requests tagged with the challenge id. When participation is reported,
 * it has the owning manager mark the match Id complete, which the manager's reward collection
 * needs. ToObject writes the keys the constructors read, so a saved match can be rebuilt.
 */
using System;
using System.Collections.Generic;
using gs.data;
using gs.util;

public class AsyncOpChallengeMatch : Challenge, IChallenge, IChallengeMatch
{
	protected const string PARTICIPATED     = "p";
	protected const string ID               = "id";
	protected const string EXPIRED          = "expired";
	protected const string AMOUNT           = "amount";
	/// <summary>
	/// Shares the "id" key with ID, but is read from leaderboard entries, not match data.
	/// </summary>
	protected const string LEADERBOARD_ID   = "id";
	protected const string LEADERBOARD_RANK = "rank";
	protected const string LEADERBOARD_SCORE = "score";
	protected const string LEADERBOARD_TOTAL = "total";

	private gs.Client _client               = null;
	private AsyncOpChallengeManager _chm    = null;

	public bool Expired { get; set; }
	public string Id { get; private set; }

	/// <summary>
	/// Started stays false whenever the server clock is not valid, even after StartDate; both sides
	/// are epoch milliseconds. Finished ignores clock validity, and the server's expired flag ends
	/// the match early.
	/// </summary>
	public bool Started { get { return _client.ServerTime.IsClockValid() && DateTime.UtcNow.EpochMilliseconds() > StartDate; } }
	public bool Finished { get { return Expired || DateTime.UtcNow.EpochMilliseconds() > EndDate; } }
	public bool Participated { get; set; }

	public AsyncOpChallengeMatch(AsyncOpChallengeManager chm, gs.Client client, IDictionary<string, object> data) : base(data)
	{
		_chm = chm;
		_client = client;

		if(data != null)
		{
			if(Data.Has<string>(data, ID))
			{
				Id = Data.Get<string>(data, ID);
			}
			if(Data.Has<bool>(data, PARTICIPATED))
			{
				Participated = Data.Get<bool>(data, PARTICIPATED);
			}
			if(Data.Has<bool>(data, EXPIRED))
			{
				Expired = Data.Get<bool>(data, EXPIRED);
			}
		}
	}

	/// <summary>
	/// Refused locally with InvalidState once Finished; the request carries ChallengeId, not the
	/// match Id. A true "p" in the reply sets Participated and has the manager record Id as
	/// complete. Callback always gets the current Participated, so a true from an earlier call is
	/// still reported.
	/// </summary>
	public void UpdateProgress(int amount, Action<ChallengeError, bool> callback)
	{
		if(_client == null)
		{
			callback(ChallengeError.NotConnected, false);
		}
		else if(_client.ClanManager == null || _client.ClanManager.currentClan == null)
		{
			callback(ChallengeError.NotInClan, false);
		}
		else if(Finished)
		{
			callback(ChallengeError.InvalidState, false);
		}
		else
		{
			_client.AsyncOp("challenge.update", Data.Obj(ID, ChallengeId, AMOUNT, amount), (IDictionary<string, object> response) =>
			{
				ChallengeAsyncOp.HandleAsyncResponse(response, (IDictionary<string, object> inner) =>
				{
					if(Data.Opt<bool>(inner, PARTICIPATED, false))
					{
						Participated = true;
						_chm.MarkComplete(Id);
					}
					callback(ChallengeError.None, Participated);
				}, (ChallengeError error) =>
				{
					callback(error, false);
				});
			});
		}
	}

	/// <summary>
	/// The two leaderboard calls differ only in the operation name; a reply without an "l" list
	/// yields an empty list, not null.
	/// </summary>
	public void GetMatchLeaderboard(Action<ChallengeError, List<ChallengeLeaderboardData>> callback)
	{
		if(_client == null)
		{
			callback(ChallengeError.NotConnected, null);
		}
		else if(_client.ClanManager == null || _client.ClanManager.currentClan == null)
		{
			callback(ChallengeError.NotInClan, null);
		}
		else
		{
			_client.AsyncOp("challenge.leaderboard", Data.Obj("id", ChallengeId), (IDictionary<string, object> response) =>
			{
				ChallengeAsyncOp.HandleAsyncResponse(response, (IDictionary<string, object> inner) =>
				{
					callback(ChallengeError.None, LoadLeaderboard(Data.Opt<IList<object>>(inner, "l", null)));
				}, (ChallengeError error) =>
				{
					callback(error, null);
				});
			});
		}
	}

	public void GetClanLeaderboard(Action<ChallengeError, List<ChallengeLeaderboardData>> callback)
	{
		if(_client == null)
		{
			callback(ChallengeError.NotConnected, null);
		}
		else if(_client.ClanManager == null || _client.ClanManager.currentClan == null)
		{
			callback(ChallengeError.NotInClan, null);
		}
		else
		{
			_client.AsyncOp("challenge.subLeaderboard", Data.Obj("id", ChallengeId), (IDictionary<string, object> response) =>
			{
				ChallengeAsyncOp.HandleAsyncResponse(response, (IDictionary<string, object> inner) =>
				{
					callback(ChallengeError.None, LoadLeaderboard(Data.Opt<IList<object>>(inner, "l", null)));
				}, (ChallengeError error) =>
				{
					callback(error, null);
				});
			});
		}
	}

	#region Internal Implementation

	protected List<ChallengeLeaderboardData> LoadLeaderboard(IList<object> list)
	{
		List<ChallengeLeaderboardData> leaderboard = new List<ChallengeLeaderboardData>();
		if(list != null)
		{
			for(int i = 0; i < list.Count; i++)
			{
				leaderboard.Add(LoadLeaderboardObject(list[i]));
			}
		}

		return leaderboard;
	}

	/// <summary>
	/// Missing fields keep their defaults: null Id, rank 0, score 0. Score takes precedence when
	/// both score and total are present.
	/// </summary>
	protected ChallengeLeaderboardData LoadLeaderboardObject(object obj)
	{
		ChallengeLeaderboardData rankData = new ChallengeLeaderboardData();
		if(Data.Has<string>(obj, LEADERBOARD_ID))
		{
			rankData.Id = Data.Get<string>(obj, LEADERBOARD_ID);
		}
		if(Data.Has<int>(obj, LEADERBOARD_RANK))
		{
			rankData.Rank = Data.Get<int>(obj, LEADERBOARD_RANK);
		}
		// score and total are the same thing but clans use total
		if(Data.Has<long>(obj, LEADERBOARD_SCORE))
		{
			rankData.Score = Data.Get<long>(obj, LEADERBOARD_SCORE);
		}
		else if(Data.Has<long>(obj, LEADERBOARD_TOTAL))
		{
			rankData.Score = Data.Get<long>(obj, LEADERBOARD_TOTAL);
		}

		return rankData;
	}

	#endregion

	#region Persistence

	/// <summary>
	/// Declared with new, so a caller holding the object as Challenge gets only the base fields.
	/// </summary>
	public new IDictionary<string, object> ToObject()
	{
		IDictionary<string, object> obj = base.ToObject();
		Data.Set(obj, ID, Id);
		Data.Set(obj, PARTICIPATED, Participated);
		Data.Set(obj, EXPIRED, Expired);

		return obj;
	}

	#endregion
}
