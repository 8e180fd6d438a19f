/*
 * Keeps the clan's upcoming challenges and its current challenge matches in step with the server,
 * saves them through persistence, and raises OnChallengeChanges when they change. Challenge lists
 * arrive through the OOB exchange: oobProcessResponse stores a newer list via ProcessUpcoming, and
 * oobBuildRequest then sends the ack or fetch command that this processing chose. Challenges whose
 * time window covers the present are recorded as pending. CheckPendingMatches turns each pending
 * challenge into a "challenge.match" request, and a successful reply moves that challenge from the
 * upcoming map to the match map. Matches are keyed by challenge id, but rewards and completion are
 * tracked by each match's own Id, which MarkComplete records and ConfirmReward requires.
 */
using System;
using System.Collections.Generic;
using gs;
using gs.clan;
using gs.data;
using gs.di;
using gs.log;
using gs.oob;
using gs.persist;

public class AsyncOpChallengeManager : PriorityService, OOBSource, Persistable, IChallengeManager
{
	/// <summary>
	/// Name this manager registers under with the client's OOB channel in the constructor.
	/// </summary>
	private const string OOB_KEY                  = "chm";
	private const string OOB_MATCH                = "m";
	private const string OOB_CHALLENGELIST        = "c";
	/// <summary>
	/// Response field holding the server timestamp that oobProcessResponse compares with _ts.
	/// </summary>
	private const string OOB_TS                   = "ts";
	/// <summary>
	/// Carries _ts back to the server in both ACK and REQUEST payloads.
	/// </summary>
	private const string OOB_ACK                  = "a";
	private const string OOB_FETCH                = "fcc";

	/// <summary>
	/// Blob keys written by persist and read back by recover.
	/// </summary>
	private const string UPCOMING                 = "up";
	private const string MATCHES                  = "m";
	private const string CHALLENGE_ID             = "cid";
	private const string COMPLETED                = "c";

	private static Logger _logger                 = LoggerFactory.GetLogger<AsyncOpChallengeManager>();

	/// <summary>
	/// Decides what the next oobBuildRequest sends: nothing, an ack of _ts, or a fetch command plus
	/// the ack.
	/// </summary>
	private enum OOBState { IDLE = 0, ACK, REQUEST };

	private Client                                    _client = null;
	/// <summary>
	/// Timestamp of the last challenge list accepted from OOB; reset to 0 on clan connect.
	/// </summary>
	private long                                      _ts = 0;
	private OOBState                                  _oobState = OOBState.IDLE;
	/// <summary>
	/// Keyed by ChallengeId. Null means no match data is held, and CurrentMatches then returns null
	/// rather than an empty list.
	/// </summary>
	private Dictionary<string, AsyncOpChallengeMatch> _currentMatches = null;
	/// <summary>
	/// Keyed by ChallengeId; an entry leaves this map for _currentMatches when FetchMatch succeeds
	/// for it.
	/// </summary>
	private Dictionary<string, Challenge>             _upcomingChallenges = null;
	/// <summary>
	/// Holds match Ids (AsyncOpChallengeMatch.Id, not challenge ids) whose participation was
	/// reported; ConfirmReward only collects for these.
	/// </summary>
	private HashSet<string>                           _completedChallengeMatches = null;
	/// <summary>
	/// Challenge ids whose start/end window held the current time when ProcessUpcoming last ran
	/// with data; CheckPendingMatches fetches each.
	/// </summary>
	private HashSet<string>                           _pendingChallengeIds = new HashSet<string>();

	public LANVANIAEvent OnChallengeChanges { get; private set; }

	public AsyncOpChallengeManager(Client client)
	{
		// Created first because recover, reached through persistence, invokes this event.
		OnChallengeChanges = new LANVANIAEvent();

		_client = client;
		// Made before registering: registering recovers the stored state, the completed matches with it.
		_completedChallengeMatches = new HashSet<string>();
		_client.Persistence.register(this);
		_client.ClanManager.OnDisconnect += ClanDisconnectHandler;
		_client.ClanManager.OnConnect += ClanConnectHandler;
		_client.OOB.register(OOB_KEY, this);
	}

	/// <summary>
	/// Returns a new list each call, or null when no challenges are loaded; changing the list does
	/// not change the manager's map.
	/// </summary>
	public List<IChallenge> UpcomingChallenges
	{
		get
		{
			List<IChallenge> upcoming = null;
			if(_upcomingChallenges != null)
			{
				upcoming = new List<IChallenge>();
				foreach(var challenge in _upcomingChallenges.Values)
				{
					upcoming.Add(challenge);
				}
			}

			return upcoming;
		}
	}

	public List<IChallengeMatch> CurrentMatches
	{
		get
		{
			List<IChallengeMatch> matches = null;
			if(_currentMatches != null)
			{
				matches = new List<IChallengeMatch>();
				foreach(var match in _currentMatches.Values)
				{
					matches.Add(match);
				}
			}

			return matches;
		}
	}

	/// <summary>
	/// Returns null when no matches are held or the challenge id has none.
	/// </summary>
	public IChallengeMatch GetMatch(string challengeId)
	{
		IChallengeMatch match = null;
		if(_currentMatches != null && _currentMatches.ContainsKey(challengeId))
		{
			match = _currentMatches[challengeId];
		}

		return match;
	}

	/// <summary>
	/// Checks run in this order: no client, no clan, no match for the challenge, then a match
	/// without an Id; each failure reaches callback synchronously. Otherwise the request is sent
	/// with the match Id, not the challenge id, and callback gets the server's inner result or the
	/// mapped error.
	/// </summary>
	public void GetRewards(string challengeId, Action<ChallengeError, IDictionary<string, object>> callback)
	{
		if(_client == null)
		{
			callback(ChallengeError.NotConnected, null);
		}
		else if(_client.ClanManager == null || _client.ClanManager.currentClan == null)
		{
			callback(ChallengeError.NotInClan, null);
		}
		else if(_currentMatches == null || !_currentMatches.ContainsKey(challengeId) || _currentMatches[challengeId] == null)
		{
			callback(ChallengeError.NotFound, null);
		}
		else if(string.IsNullOrEmpty(_currentMatches[challengeId].Id))
		{
			Log.Error(this, "Missing match id for challenge: " + challengeId);
			callback(ChallengeError.Unknown, null);
		}
		else
		{
			string matchId = _currentMatches[challengeId].Id;
			_client.AsyncOp("challenge.rewards", Data.Obj("id", matchId), (IDictionary<string, object> response) =>
			{
				ChallengeAsyncOp.HandleAsyncResponse(response, (IDictionary<string, object> inner) =>
				{
					callback(ChallengeError.None, inner);
				}, (ChallengeError error) =>
				{
					callback(error, null);
				});
			});
		}
	}

	/// <summary>
	/// Collects a match's reward. Beyond GetRewards' checks, it rejects an empty challenge id and
	/// returns InvalidState unless MarkComplete has recorded the match Id. On success the match and
	/// its completion entry are dropped, the state is saved and listeners are notified, all before
	/// callback runs.
	/// </summary>
	public void ConfirmReward(string challengeId, Action<ChallengeError> callback)
	{
		if(_client == null)
		{
			callback(ChallengeError.NotConnected);
		}
		else if(_client.ClanManager == null || _client.ClanManager.currentClan == null)
		{
			callback(ChallengeError.NotInClan);
		}
		else if(string.IsNullOrEmpty(challengeId))
		{
			Log.Error(this, "Invalid challenge id for confirm reward");
			callback(ChallengeError.Unknown);
		}
		else if(_currentMatches == null || !_currentMatches.ContainsKey(challengeId) || _currentMatches[challengeId] == null)
		{
			callback(ChallengeError.NotFound);
		}
		else if(string.IsNullOrEmpty(_currentMatches[challengeId].Id))
		{
			Log.Error(this, "Missing match id for challenge: " + challengeId);
			callback(ChallengeError.Unknown);
		}
		else if(!_completedChallengeMatches.Contains(_currentMatches[challengeId].Id))
		{
			callback(ChallengeError.InvalidState);
		}
		else
		{
			// Captured here so the completion entry can still be removed after the match itself
			// has left the map.
			string matchId = _currentMatches[challengeId].Id;
			_client.AsyncOp("challenge.collect", Data.Obj("id", matchId), (IDictionary<string, object> response) =>
			{
				ChallengeAsyncOp.HandleAsyncResponse(response, (IDictionary<string, object> inner) =>
				{
					// mark the collected Challenge
					_currentMatches.Remove(challengeId);
					_completedChallengeMatches.Remove(matchId);
					_client.Persistence.flush(this);
					OnChallengeChanges.Invoke();

					callback(ChallengeError.None);
				}, (ChallengeError error) =>
				{
					callback(error);
				});
			});
		}
	}

	/// <summary>
	/// Adds the match Id once; a repeated call neither adds nor flushes.
	/// AsyncOpChallengeMatch.UpdateProgress calls it when the server reports participation.
	/// </summary>
	public void MarkComplete(string matchId)
	{
		if(!_completedChallengeMatches.Contains(matchId))
		{
			_completedChallengeMatches.Add(matchId);
			_client.Persistence.flush(this);
		}
	}

	#region Internal Implementation

	/// <summary>
	/// Rebuilds _pendingChallengeIds only when data is non-null. A repeated ChallengeId throws from
	/// Dictionary.Add. The exclusion test reads _currentMatches as it is now.
	/// </summary>
	protected Dictionary<string, Challenge> ProcessUpcoming(IList<object> data)
	{
		Dictionary<string, Challenge> upcoming = new Dictionary<string, Challenge>();

		if(data != null)
		{
			_pendingChallengeIds.Clear();
			for(int i = 0; i < data.Count; i++)
			{
				// An entry that is not a dictionary still yields a Challenge, but one with no
				// ChallengeId, and it is skipped below.
				Challenge challenge = new Challenge(data[i] as IDictionary<string, object>);
				if(!string.IsNullOrEmpty(challenge.ChallengeId))
				{
					// exclude those that are pending matches since those are returned as an active challenge
					if(_currentMatches == null || !_currentMatches.ContainsKey(challenge.ChallengeId))
					{
						upcoming.Add(challenge.ChallengeId, challenge);

						// pending match, the start date has passed but the end date is still in the future
						long current = Util.GetEpochMilliseconds();
						if(challenge.StartDate <= current && challenge.EndDate >= current)
						{
							_pendingChallengeIds.Add(challenge.ChallengeId);
						}
					}
				}
			}
		}

		return upcoming;
	}

	/// <summary>
	/// Returns null for null data and an empty map for an empty list. Entries that are not
	/// Dictionary&lt;string, object&gt; are skipped, and a repeated ChallengeId throws from Add.
	/// </summary>
	protected Dictionary<string, AsyncOpChallengeMatch> ProcessMatches(IList<object> data)
	{
		Dictionary<string, AsyncOpChallengeMatch> matches = null;
		if(data != null)
		{
			matches = new Dictionary<string, AsyncOpChallengeMatch>();
			foreach(var obj in data)
			{
				Dictionary<string, object> matchData = obj as Dictionary<string, object>;
				if(matchData != null)
				{
					AsyncOpChallengeMatch match = new AsyncOpChallengeMatch(this, _client, matchData);
					matches.Add(match.ChallengeId, match);
				}
			}
		}

		return matches;
	}

	/// <summary>
	/// Starts an empty match map only when none is held, so matches held so far are kept. Each
	/// fetched match is added when its response arrives.
	/// </summary>
	protected void CheckPendingMatches()
	{
		if(_pendingChallengeIds.Count > 0)
		{
			if(_currentMatches == null)
				_currentMatches = new Dictionary<string, AsyncOpChallengeMatch>();
			// Pending ids are not removed here; only a later ProcessUpcoming with data rebuilds
			// the set.
			foreach(string id in _pendingChallengeIds)
			{
				FetchMatch(id);
			}
		}
	}

	/// <summary>
	/// Drops all challenge state, completed match Ids included, then saves the emptied state and
	/// notifies listeners.
	/// </summary>
	protected void ClanDisconnectHandler(object sender, ClanManagerEventArgs args)
	{
		_currentMatches = null;
		_upcomingChallenges = null;
		_completedChallengeMatches.Clear();
		_client.Persistence.flush(this);
		OnChallengeChanges.Invoke();
	}

	/// <summary>
	/// Makes the next OOB request a full fetch that acknowledges 0, so the server's list counts as
	/// new unless its timestamp is also 0.
	/// </summary>
	protected void ClanConnectHandler(object sender, ClanManagerEventArgs args)
	{
		_ts = 0;
		_oobState = OOBState.REQUEST;
	}

	/// <summary>
	/// The result is kept only if the reply has match data, a match map exists and the challenge is
	/// still upcoming. The challenge's fields are then merged into the match data and the challenge
	/// leaves the upcoming map. An error reply, or a challenge that is no longer upcoming, changes
	/// nothing.
	/// </summary>
	protected void FetchMatch(string challengeId)
	{
		_client.AsyncOp("challenge.match", Data.Obj("id", challengeId), (IDictionary<string, object> response) =>
		{
			ChallengeAsyncOp.HandleAsyncResponse(response, (IDictionary<string, object> inner) =>
			{
				IDictionary<string, object> matchData = Data.Get<IDictionary<string, object>>(inner, "m");
				if(matchData != null && _currentMatches != null)
				{
					if(_upcomingChallenges != null && _upcomingChallenges.ContainsKey(challengeId))
					{
						Challenge upcoming = _upcomingChallenges[challengeId];
						_upcomingChallenges.Remove(challengeId);
						// This merge lets the match carry the challenge's dates, config and
						// rewards alongside the server's match fields.
						matchData.AddAll(upcoming.ToObject());
						if(_currentMatches.ContainsKey(challengeId))
						{
							Log.Warning(this, "Current matches already have a match for: " + challengeId);
						}
						// Indexer assignment replaces an existing entry instead of throwing, after
						// the warning above.
						_currentMatches[challengeId] = new AsyncOpChallengeMatch(this, _client, matchData);

						_client.Persistence.flush(this);
						OnChallengeChanges.Invoke();
					}
				}
				else
				{
					Log.Warning(this, "There was a match received for a missing challenge: " + challengeId);
				}
			}, (ChallengeError error) =>
			{
			});
		});
	}

	#endregion

	#region Persistence

	/// <summary>
	/// recover ignores blobs stored with a version below 1.
	/// </summary>
	public uint PersistableVersion
	{
		get { return 1; }
	}

	/// <summary>
	/// Upcoming challenges are processed before matches are restored, so the exclusion test in
	/// ProcessUpcoming sees the matches held before this call, and excludes nothing while those are
	/// null. Once the version check passes, the completed set is always replaced, and it stays
	/// empty when COMPLETED is absent. Listeners are notified, and then pending matches are
	/// fetched.
	/// </summary>
	public void recover(string key, uint storedVersion, IDictionary<string, object> blob)
	{
		if(storedVersion < 1)
		{
			return;
		}

		if(Data.Has<IList<object>>(blob, UPCOMING))
		{
			_upcomingChallenges = ProcessUpcoming(Data.Get<IList<object>>(blob, UPCOMING));
		}

		if(Data.Has<IList<object>>(blob, MATCHES))
		{
			IList<object> matches = Data.Get<IList<object>>(blob, MATCHES);
			_currentMatches = ProcessMatches(matches);
		}

		_completedChallengeMatches = new HashSet<string>();
		if(Data.Has<IList<object>>(blob, COMPLETED))
		{
			IList<object> list = Data.Get<IList<object>>(blob, COMPLETED);
			if(list != null)
			{
				for(int i = 0; i < list.Count; i++)
				{
					_completedChallengeMatches.Add(list[i].ToString());
				}
			}
		}

		OnChallengeChanges.Invoke();
		CheckPendingMatches();
	}

	/// <summary>
	/// Upcoming and completed entries are written only when non-empty, but matches are written
	/// whenever the map exists, so an empty match map comes back from recover as an empty map, not
	/// null.
	/// </summary>
	public IDictionary<string, object> persist(string key)
	{
		IDictionary<string, object> blob = Data.Obj();
		if(_upcomingChallenges != null && _upcomingChallenges.Count > 0)
		{
			Data.Set<List<object>>(blob, UPCOMING, persistChallenges());
		}

		if(_currentMatches != null)
		{
			Data.Set<List<object>>(blob, MATCHES, persistMatches());
		}

		if(_completedChallengeMatches != null && _completedChallengeMatches.Count > 0)
		{
			Data.Set<List<string>>(blob, COMPLETED, new List<string>(_completedChallengeMatches));
		}

		return blob;
	}

	/// <summary>
	/// Each value is typed AsyncOpChallengeMatch, so its own ToObject runs and adds Id,
	/// participation and expiry to the challenge fields.
	/// </summary>
	private List<object> persistMatches()
	{
		List<object> matches = new List<object>();
		if(_currentMatches != null)
		{
			foreach(var match in _currentMatches.Values)
			{
				matches.Add(match.ToObject());
			}
		}
		return matches;
	}

	private List<object> persistChallenges()
	{
		List<object> upcoming = new List<object>();
		if(_upcomingChallenges != null)
		{
			foreach(var upc in _upcomingChallenges.Values)
			{
				upcoming.Add(upc.ToObject());
			}
		}
		return upcoming;
	}

	#endregion

	#region OOB handling

	/// <summary>
	/// Resets the state to IDLE after building, so each ack or fetch goes out once; in IDLE it
	/// returns null. Example: right after a clan connect it returns cmd "fcc" with ack 0.
	/// </summary>
	public object oobBuildRequest()
	{
		object request = null;
		switch(_oobState)
		{
			case OOBState.ACK:
				// was not able to parse the last response so just ack it
				request = Data.Obj(OOB_ACK, _ts);
				break;
			case OOBState.REQUEST:
				// resuming from some non-connected state, sync it
				request = Data.Obj("cmd", OOB_FETCH, OOB_ACK, _ts);
				break;
			case OOBState.IDLE:
				// nothing to do
				break;
			default:
				_logger.Warn("unexpected state: " + _oobState);
				break;
		}
		_oobState = OOBState.IDLE;
		return request;
	}

	/// <summary>
	/// Responses without a long ts are ignored. Example with _ts 5: ts 5 is a repeat and only acks.
	/// Any other ts that comes with a list, even 3, is stored along with the new list, and acked.
	/// Ts 7 without a list asks for a fetch, while ts 3 without a list changes nothing.
	/// </summary>
	public void oobProcessResponse(object response)
	{
		if(response != null && Data.Has<long>(response, OOB_TS))
		{
			long ts = Data.Get<long>(response, OOB_TS);

			if(ts == _ts)
			{
				// duplicate
				_oobState = OOBState.ACK;
			}
			else if(Data.Has<IList<object>>(response, OOB_CHALLENGELIST))
			{
				_ts = ts;
				_upcomingChallenges = ProcessUpcoming(Data.Get<IList<object>>(response, OOB_CHALLENGELIST));
				_oobState = OOBState.ACK;
				_client.Persistence.flush(this);
				OnChallengeChanges.Invoke();

				// if we have possible pending matches, fetch those could have started or finished
				CheckPendingMatches();
			}
			else if(_ts < ts)
			{
				_oobState = OOBState.REQUEST;
			}
		}
	}

	#endregion
}
