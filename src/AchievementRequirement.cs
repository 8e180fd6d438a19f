/*
 * Wraps a requirement id and a string-keyed map, and reads the target, evaluation and label
 * entries from that map each time a property is accessed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using gs.data;

public struct AchievementRequirement
{
	private const string LABEL = "label";
	private const string TARGET = "target";
	private const string EVAL = "eval";
	
	public AchievementRequirement(string requirementID, IDictionary<string, object> map)
	{
		_requirementID = requirementID;
		_map = map;
	}
	
	public int Target
	{
		get 
		{
			// The target is 100 when the map is null or has no target key; Convert.ToInt32 also
			// accepts numeric strings and other numeric types, so a stored 5.0 yields 5.
			int result = 100;
			
			if (null != _map && Data.Has(_map, TARGET))
			{
				object val = Data.Get<object>(_map, TARGET);
				
				result = Convert.ToInt32(val);
			}
			
			return result;
		}
	}
	
	public string Evaluation
	{
		get 
		{
			// A missing evaluation gives null, while a missing label gives an empty string.
			string result = null;
			if (null != _map && Data.Has(_map, EVAL))
			{
				result = Data.Get<string>(_map, EVAL);
			}
			
			return result;
		}
	}
	
	public string Label
	{
		get 
		{
			string result = string.Empty;
			if (null != _map && Data.Has(_map, LABEL))
			{
				result = Data.Get<string>(_map, LABEL);
			}
			
			return result;
		}
	}
	
	public string RequirementID
	{
		get { return _requirementID; }
	}
	
	private IDictionary<string, object> _map;
	private string _requirementID;
}
