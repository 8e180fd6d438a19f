/*
 * Static helpers for the "more moves" desperation offer, driven by config tiers and the shared
 * MoreMovesCount counter. GetDesperationTier picks the reward tier indexed by that counter, and
 * IsActive gates the feature by config and level progress. UseDynamicCost and GetDynamicCost
 * decide whether a currency-based cost applies, which is only possible while the counter is 0.
 * Reset clears the counter.
 */
using UnityEngine;

public class DesperationManager
{
    public static int MoreMovesCount = 0;

    public static InventoryExchange GetDesperationTier()
    {
    	InventoryExchange returnValue = null;
    	var tiers = GameConfig.instance.DesperationTiers.Rewards;
    	
    	if(tiers != null && tiers.Count > 0)
    	{
	    	// Clamping keeps the index in range: with 3 tiers and MoreMovesCount 5, the last tier
	    	// (index 2) is reused.
	    	int count = Mathf.Clamp(MoreMovesCount, 0, tiers.Count - 1);
	      	returnValue = tiers[count];
    	}

      	return returnValue;
    }

    public static bool IsActive()
    {
    	return GameConfig.instance.DesperationTiers.Active && PlayerState.MaxLevelCompleted >= GameConfig.instance.DesperationTiers.LevelReq;
    }

    public static bool UseDynamicCost()
    {
    	bool returnValue = false;

    	if(GameConfig.instance.DesperationTiers.DynamicFirstTier && MoreMovesCount == 0)
    	{
    		returnValue = true;
    	}
    	return returnValue;
    }

    public static int GetDynamicCost()
    {
    	int returnValue = 0;
    	var userCurrency = PlayerState.GetHardCurrency();

    	// Hard currency strictly between the two limits matches neither branch and yields 0.
    	if(userCurrency <= GameConfig.instance.DesperationTiers.PrefailLowLimit)
    	{
    		returnValue = GameConfig.instance.DesperationTiers.BelowLowerLimit;
    	}
    	else if ( userCurrency >= GameConfig.instance.DesperationTiers.PrefailUpperLimit)
    	{
    		returnValue = GameConfig.instance.DesperationTiers.AboveUpperLimit;
    	}
    	return returnValue;
    }

    public static void Reset()
    {
    	MoreMovesCount = 0;
    }
}
