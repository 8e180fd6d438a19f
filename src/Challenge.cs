/*
 * Holds one challenge's id, time window, config id, participation threshold and rank rewards,
 * parsed from a server or persisted dictionary. Rewards are grouped by rank when read and
 * flattened back when ToObject writes them, using the keys the constructor reads.
 */
using System.Collections.Generic;
using gs.data;

public class Challenge : IChallenge
{
	protected const string CHALLENGE_ID = "c";
	protected const string STARTDATE   = "startdate";
	protected const string ENDDATE     = "enddate";
	protected const string CONFIGID    = "cid";
	protected const string THRESHOLD   = "threshold";
	protected const string CLANREWARD  = "clanRewards";
	protected const string PLAYERREWARD = "playerRewards";
	protected const string RANK         = "rank";

	#region Ctors

	/// <summary>
	/// A field is set only when its key holds a value of the expected type; otherwise it keeps its
	/// default of null or 0. Reward lists are read only if they are List&lt;object&gt;.
	/// </summary>
	public Challenge(IDictionary<string, object> data)
	{
		if(data != null)
		{
			if(Data.Has<string>(data, CHALLENGE_ID))
			{
				ChallengeId = Data.Get<string>(data, CHALLENGE_ID);
			}
			if(Data.Has<long>(data, STARTDATE))
			{
				StartDate = Data.Get<long>(data, STARTDATE);
			}
			if(Data.Has<long>(data, ENDDATE))
			{
				EndDate = Data.Get<long>(data, ENDDATE);
			}
			if(Data.Has<string>(data, CONFIGID))
			{
				ConfigId = Data.Get<string>(data, CONFIGID);
			}
			if(Data.Has<int>(data, THRESHOLD))
			{
				ParticipationThreshold = Data.Get<int>(data, THRESHOLD);
			}
			if(Data.Has<List<object>>(data, CLANREWARD))
			{
				ClanRankRewards = ProcessRewards(Data.Get<List<object>>(data, CLANREWARD));
			}
			if(Data.Has<List<object>>(data, PLAYERREWARD))
			{
				PersonalRankRewards = ProcessRewards(Data.Get<List<object>>(data, PLAYERREWARD));
			}
		}
	}

	#endregion

	#region Public Interface

	public string ChallengeId { get; private set; }
	/// <summary>
	/// Epoch milliseconds, compared against the current time by the manager's ProcessUpcoming and
	/// by a match's Started and Finished.
	/// </summary>
	public long StartDate { get; private set; }
	public long EndDate { get; private set; }

	public string ConfigId { get; private set; }
	public int ParticipationThreshold { get; private set; }
	public IDictionary<int, List<object>> ClanRankRewards { get; private set; }
	public IDictionary<int, List<object>> PersonalRankRewards { get; private set; }

	#endregion

	#region Internal Implementation
	/// <summary>
	/// Groups reward entries by their int rank, keeping order within a rank, and drops entries that
	/// have no rank. Example: ranks 1, 2, 1 give {1: [first, third], 2: [second]}.
	/// </summary>
	protected IDictionary<int, List<object>> ProcessRewards(List<object> data)
	{
		Dictionary<int, List<object>> rankedRewards = new Dictionary<int, List<object>>();

		for(int i = 0; i < data.Count; i++)
		{
			if(Data.Has<int>(data[i], RANK))
			{
				int rank = Data.Get<int>(data[i], RANK);
				if(!rankedRewards.ContainsKey(rank))
				{
					rankedRewards[rank] = new List<object>();
				}

				rankedRewards[rank].Add(data[i]);
			}
		}

		return rankedRewards;
	}

	#endregion

	/// <summary>
	/// Null reward maps are omitted. Each reward map is written as one flat list joined rank by
	/// rank, so entries dropped on read are not restored.
	/// </summary>
	internal IDictionary<string, object> ToObject()
	{
		Dictionary<string, object> data = Data.Obj(
			CHALLENGE_ID, ChallengeId,
			STARTDATE, StartDate,
			ENDDATE, EndDate,
			CONFIGID, ConfigId,
			THRESHOLD, ParticipationThreshold
		);

		if(ClanRankRewards != null)
		{
			List<object> clanRewards = new List<object>();
			foreach(var rankList in ClanRankRewards.Values)
			{
				clanRewards.AddRange(rankList);
			}
			Data.Set(data, CLANREWARD, clanRewards);
		}

		if(PersonalRankRewards != null)
		{
			List<object> personalRewards = new List<object>();
			foreach(var rankList in PersonalRankRewards.Values)
			{
				personalRewards.AddRange(rankList);
			}
			Data.Set(data, PLAYERREWARD, personalRewards);
		}

		return data;
	}
}
