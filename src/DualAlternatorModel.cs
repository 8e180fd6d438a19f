/*
 * A two-state alternator that toggles between a reward state, in which breaking it drops loot, and
 * a penalty state, in which it drops nothing. Its state list is static, so all instances share the
 * same state objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DualAlternatorModel : AlternatorModel
{
	public enum DualState
	{
		REWARD, PENALTY
	}

	/// <summary>
	/// NumIDs 0 and 1 equal the array positions, as the base StateTransition requires when it
	/// indexes ValidStates by NumID.
	/// </summary>
	public static AlternatorState[] MyStates = new AlternatorState[] {
		new AlternatorState(0, ALT_STATE_REWARD),
		new AlternatorState(1, ALT_STATE_PENALTY)
	};

	public const int DEFAULT_LOOT_COUNT = 3;
	
	public static List<BlockValuePair> LootPool;

	public int LootCount;
    
	public DualAlternatorModel()
	{
		Type = BlockTypes.DUAL_ALTERNATOR;
		// _lootCount takes the value LootCount has when the constructor runs.
		if (LootCount == 0)
		{
			LootCount = DEFAULT_LOOT_COUNT;
		}
		_lootCount = LootCount;
		_lootable = LootType.REWARD;
		if (_initialState == null)
		{
			_initialState = MyStates[0];
		}
	}
	public override AlternatorState[] ValidStates
	{
		get { return MyStates; }
	}

	public override int StateCount
	{
		get { return MyStates.Length; }
	}

	public const string ALT_STATE_REWARD = "DUAL_ALT_REWARD";

	public const string ALT_STATE_PENALTY = "DUAL_ALT_PENALTY";

	public override bool AdjacentlyBreakable
	{
		get { return true; }
	}
    
	public override AlternateTrigger SCTrigger
	{
		get
		{
			return AlternateTrigger.ALT_SWAP;
		}
	}

	public override void StateTransition()
	{
		base.StateTransition();
		// Keeps Lootable in step with the new state: state 0 allows loot and state 1 clears it.
		if (CurrentState.Equals(MyStates[0]))
		{
			Lootable = LootType.REWARD;
		}
		else
		{
			Lootable = LootType.NONE;
		}
	}
    
	public override BlockModel Copy() {
		return JsonUtility.FromJson<DualAlternatorModel>(ToJson());
	}
}
