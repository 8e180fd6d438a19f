/*
 * AchievementData is a read-only view over one achievement's dictionary, and AchievementStats adds
 * to player stat counters only for keys the cached requirements name. AchievementData gets its
 * dictionary from the achievement service or from the caller, and turns its "completion" and
 * "rewards" entries into arrays, returning empty arrays when they are missing. AchievementStats
 * needs CacheRequirements to run first to fill its token and key sets. Each increment builds
 * "stats.global.<tokens>" and "stats.<favorite>.<tokens>" in one shared StringBuilder and writes
 * to PlayerState only when both the token filter and the exact key check pass, unless
 * IsTrackingAllStats is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// As a struct, its default value has a null _map, so both arrays come back empty and Unlock comes
/// back null.
/// </summary>
public struct AchievementData
{
	public AchievementData(string achievementId)
	{
		_achievementID = achievementId;
		_map = ServiceManager.Achievement.GetAchievementData(achievementId);
	}

	public AchievementData(string achievementId, IDictionary<string, object> quests)
	{
		_achievementID = achievementId;
		_map = quests;
	}

	public string AchievementID
	{
		get { return _achievementID; }
	}

	#region public methods

	public AchievementRequirement[] GetRequirements()
	{
		// Starts as an empty array, so callers get an empty array rather than null when there is
		// no data.
		AchievementRequirement[] retval = new AchievementRequirement[0];

		if (_map != null && gs.data.Data.Has(_map, COMPLETION))
		{
			IDictionary<string, object> reqs = gs.data.Data.Get<IDictionary<string, object>>(_map, COMPLETION);
			if (reqs.Count > 0)
			{
				retval = new AchievementRequirement[reqs.Count];

				int index = 0;
				// Array order follows the dictionary's enumeration order.
				foreach (var entry in reqs)
				{
					retval[index] = new AchievementRequirement(entry.Key, gs.data.Data.As(entry.Value));
					++index;
				}
			}
		}

		return retval;
	}

	public AchievementReward[] GetRewards()
	{
		AchievementReward[] retval = new AchievementReward[0];

		if (_map != null && gs.data.Data.Has(_map, REWARDS))
		{
			IDictionary<string, object> rewards = gs.data.Data.Get<IDictionary<string, object>>(_map, REWARDS);
			if (rewards.Count > 0)
			{
				retval = new AchievementReward[rewards.Count];

				int index = 0;
				foreach (var entry in rewards)
				{
					retval[index] = new AchievementReward(entry.Key, gs.data.Data.As(entry.Value));
					++index;
				}
			}
		}

		return retval;
	}

	#endregion

	#region public properties

	public string Unlock
	{
		get
		{
			string unlockString = null;
			if (_map != null && gs.data.Data.Has(_map, UNLOCK))
			{
				unlockString = gs.data.Data.Get<string>(_map, UNLOCK);
			}
			return unlockString;
		}
	}

	#endregion

	#region private data

	private const string UNLOCK = "unlock.eval";
	private const string COMPLETION = "completion";
	private const string REWARDS = "rewards";

	private IDictionary<string, object> _map;

	private string _achievementID;

	#endregion
}

public class AchievementStats
{
	// Whether or not we are tracking all stats
	public bool IsTrackingAllStats = false;

	/// <summary>
	/// Holds every dot-separated piece of every requirement; the full requirement keys are kept in
	/// _requirements.
	/// </summary>
	private HashSet<string> _requirementTokens = new HashSet<string>();
	private HashSet<string> _requirements = new HashSet<string>();

	/// <summary>
	/// Capacity and maximum are both 512, so a key longer than 512 characters makes Append throw.
	/// The key builders share this buffer and clear it first on each call.
	/// </summary>
	private StringBuilder _sb = new StringBuilder(512, 512);

	private string _favoriteAnimal;

	private const string STATS_PREFIX = "stats";
	private const string GLOBAL_PREFIX = "global";

	private const string BROKEN_PIECES_PREFIX = "brokenPieces";
	private const string MADE_BREAKER_PREFIX = "madeBreakers";

	/// <summary>
	/// Example: "stats.global.brokenPieces.red" is added as a key, and "stats", "global",
	/// "brokenPieces" and "red" are added as tokens.
	/// </summary>
	public void CacheRequirements(string[] requirements)
	{
		_requirements.Clear();
		_requirementTokens.Clear();
		
		for (int i = 0; i < requirements.Length; i++)
		{
			string requirement = requirements[i];
			_requirements.Add(requirement);

			string[] tokens = requirement.Split(new char[]{'.'});
			for (int j = 0; j < tokens.Length; j++)
			{
				_requirementTokens.Add(tokens[j]);
			}
		}
	}

	public void CacheFavoriteAnimal()
	{
		_favoriteAnimal = PlayerState.GetFavoriteCreature();
	}

	public void IncrementIntStat(string key, int incrementValue)
	{
		incrementIntStatInternal(incrementValue, key);
	}

	/// <summary>
	/// Sets the flag to true; unlike increments, it checks only the exact key, not the tokens.
	/// </summary>
	public void SetUnlockStat(string key)
	{
		string globalKey = getGlobalKey(key);
		string animalKey = getAnimalKey(key);
		
		if (isTrackingRequirement(globalKey))
		{
			PlayerState.SetValue(globalKey, true);
		}
		if (isTrackingRequirement(animalKey))
		{
			PlayerState.SetValue(animalKey, true);
		}
	}

	public bool HasStat(string key)
	{
		return PlayerState.HasValue(STATS_PREFIX + "." + key);
	}

	/// <summary>
	/// The stored value is converted with Convert.ChangeType, so it must be convertible to T.
	/// </summary>
	public T GetStat<T>(string key)
	{
		object retObj = PlayerState.GetValue(STATS_PREFIX + "." + key);
		return (T) Convert.ChangeType(retObj, typeof(T));
	}

	public void IncrementMadeBreakerStat(string breakerName, int value)
	{
		incrementIntStatInternal(value, MADE_BREAKER_PREFIX, breakerName);
	}

	/// <summary>
	/// Example: "gem", "red" updates three counters: brokenPieces.red, brokenPieces.gem.any and
	/// brokenPieces.gem.red.
	/// </summary>
	public void IncrementBrokenPieceStat(string pieceName, string pieceColor, int value)
	{
		incrementIntStatInternal(value, BROKEN_PIECES_PREFIX, pieceColor);
		incrementIntStatInternal(value, BROKEN_PIECES_PREFIX, pieceName, "any");
		incrementIntStatInternal(value, BROKEN_PIECES_PREFIX, pieceName, pieceColor);
	}
	
	private void incrementIntStatInternal(int incrementValue, params string[] tokens)
	{
		// Three checks run in turn: every token must be a cached token, then "global" (or the
		// favorite name) must be one, then the full built key must be a cached requirement.
		// Example: madeBreakers, bomb leads to "stats.global.madeBreakers.bomb".
		if (isTrackingTokens(tokens))
		{
			// Global tracking
			if (isTrackingTokens(GLOBAL_PREFIX))
			{
				int currentValue = 0;
				string globalKey = getGlobalKey(tokens);
				if (isTrackingRequirement(globalKey))
				{
					if (PlayerState.HasValue(globalKey))
					{
						// A counter that does not exist yet starts from 0.
						currentValue = PlayerState.GetInt(globalKey);
					}
					PlayerState.SetValue(globalKey, currentValue + incrementValue);
				}
			}

			// Animal specific tracking
			if (!string.IsNullOrEmpty(getFavoriteCreature()) &&
				isTrackingTokens(getFavoriteCreature()))
			{
				// Per-animal counts also need the favorite animal's name to appear as a
				// requirement token.
				int currentValue = 0;
				string animalKey = getAnimalKey(tokens);
				if (isTrackingRequirement(animalKey))
				{
					if (PlayerState.HasValue(animalKey))
					{
						currentValue = PlayerState.GetInt(animalKey);
					}
					PlayerState.SetValue(animalKey, currentValue + incrementValue);
				}
			}
		}
	}

	private string getGlobalKey(params string[] tokens) 
	{
		_sb.Length = 0;
		_sb.Append(STATS_PREFIX).Append(".").Append(GLOBAL_PREFIX);
		for (int i = 0; i < tokens.Length; i++)
		{
			_sb.Append(".");
			_sb.Append(tokens[i]);
		}
		return _sb.ToString();
	}

	private string getAnimalKey(params string[] tokens)
	{
		_sb.Length = 0;
		_sb.Append(STATS_PREFIX).Append(".").Append(getFavoriteCreature());
		for (int i = 0; i < tokens.Length; i++)
		{
			_sb.Append(".");
			_sb.Append(tokens[i]);
		}
		return _sb.ToString();
	}

	/// <summary>
	/// Fetched lazily; while the result is empty it is fetched again on every call.
	/// </summary>
	private string getFavoriteCreature()
	{
		if (string.IsNullOrEmpty(_favoriteAnimal))
		{
			_favoriteAnimal = PlayerState.GetFavoriteCreature();
		}

		return _favoriteAnimal;
	}

	private bool isTrackingTokens(params string[] tokens)
	{
		bool retVal = true;
		
		if (!IsTrackingAllStats)
		{
			for(int i = 0; i< tokens.Length; i++)
			{
				// A null token fails the check, so a null name or color skips the update unless
				// all stats are tracked.
				if(tokens[i] == null || !_requirementTokens.Contains(tokens[i]))
				{
					retVal = false;
					break;
				}
			}
		}

		return retVal;
	}

	private bool isTrackingRequirement(string key) {
		return IsTrackingAllStats || _requirements.Contains(key);
	}
}

/// <summary>
/// Serializable so that Unity can store the booster list on objects that use it.
/// </summary>
[System.Serializable]
public class AnimalBoosterSet
{
	public List<BlockTypes> Boosters;
}
