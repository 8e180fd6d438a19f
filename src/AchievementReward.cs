/*
 * Wraps a reward id and a map, and reads the type, item id and value from the map on each access;
 * Item combines ItemId and Value through RedeemableItem.Create.
 */
using System;
using System.Collections.Generic;

using gs.data;

public struct AchievementReward
{
	private const string TYPE = "type";
	private const string VALUE = "value";
	private const string UNLOCK_ID = "id";
	
	private IDictionary<string, object> _map;
	private string _rewardID;
		
	public AchievementReward(string rewardId, IDictionary<string, object> map)
	{	
		_rewardID = rewardId;
		_map = map;
	}
	
	public string RewardID
	{
		get { return _rewardID; }
	}

	public RedeemableItem Item
	{
		get
		{
			// A new RedeemableItem is built on every access, with a null id and a value of 0 when
			// the map lacks those keys.
			return RedeemableItem.Create(ItemId, Value);
		}
	}
	
	public UnlockAwardType Type
	{
		get 
		{
			// A missing map or key yields None; otherwise the stored string goes through
			// Util.ParseEnum with None as its default argument.
			UnlockAwardType result = UnlockAwardType.None;
			if (null != _map && Data.Has(_map, TYPE))
			{
				string val = Data.Get<string>(_map, TYPE);
				result = Util.ParseEnum<UnlockAwardType>(val, UnlockAwardType.None);
			}
			
			return result;
		}
	}

	public string ItemId
	{
		get 
		{
			string result = null;
			if (null != _map && Data.Has(_map, UNLOCK_ID))
			{
				result = Data.Get<string>(_map, UNLOCK_ID);
			}
			
			return result;
		}
	}

	public int Value
	{
		get 
		{
			// The entry is read directly as an int, unlike Target in AchievementRequirement, and
			// is 0 when absent.
			int result = 0;
			if (null != _map && Data.Has(_map, VALUE))
			{
				result = Data.Get<int>(_map, VALUE);
			}
			
			return result;
		}
	}
}
