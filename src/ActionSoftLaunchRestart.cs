/*
 * Resets a soft-launch player's progress when the game manager reports a soft-launch reset. It
 * captures currency, animal, level and hat totals, wipes most player state, reports the captured
 * values to analytics and queues the veteran rewards popup. Paid hard currency survives the wipe.
 * The difference between lifetime paid and currently held paid currency is added back as a game
 * bonus. The paid balance is then rebuilt from the lifetime total, rescaled when the economy does
 * not match. The state exits at the end of OnEnter whether or not a reset ran.
 */
using UnityEngine;
using System.Collections.Generic;
using LANVANIA;
using gs;

public class ActionSoftLaunchRestart : FSMBase
{
    /// <summary>
    /// OnEnter handler.
    /// </summary>
    public override void OnEnter()
    {
        if (GameManager.IsSoftLaunchReset())
        {
            // gather values to record
            int gold = PlayerState.GetInt("inventory.gold");
            int lifetimeSoftCurrency = PlayerState.GetInt("lifetime_soft_currency");
            int unlockedAnimalCount = PlayerState.GetUnlockedAnimalCount();
            int maxLevel = PlayerState.MaxLevelCompleted;

            int hardCurrency = PlayerState.GetHardCurrency();
            int lifetimeBhc = PlayerState.GetInt("lifetime_bonus_hard_currency");
            int lifetimePhc = PlayerState.GetInt("lifetime_paid_hard_currency");
            int lifetimeUhc = PlayerState.GetInt("lifetime_used_hard_currency");

            int hatCreated = PlayerState.GetInt("earned_hat_count");
            int totalHat = PlayerState.GetInt("hats_lifetime");

            // actually reset player state
            resetPlayerState();

            // report to MDO
            Dictionary<string, object> p = new Dictionary<string, object>();
            p.Add("p_sc", gold);
            p.Add("p_sc_lt", lifetimeSoftCurrency);
            p.Add("p_a", unlockedAnimalCount);
            p.Add("p_a_lt", maxLevel);
            p.Add("p_hc", hardCurrency);
            p.Add("p_hc_lt_b", lifetimeBhc);
            p.Add("p_hc_lt_p", lifetimePhc);
            p.Add("p_hc_lt_u", lifetimeUhc);
            p.Add("p_h_b", hatCreated);
            p.Add("p_h_lt", totalHat);
            // Analytics receives the pre-reset totals under short keys, not the wiped values.
            ServiceManager.Analytics.SoftLaunchTransition(p);

            // show veteran reward popup here
            GameManager.ActionFSM.PushNext(new ActionMenu("VeteranRewardsPopup", GameStateGroup.WORLD));
        }

        // Exits on both paths; when a reset ran, the popup has already been handed to the action
        // machine.
        ExitState();
    }

    // wipe player data
    private void resetPlayerState()
    {
        // get how much payment should be added back to player.
        int dhc = PlayerState.GetInt("lifetime_paid_hard_currency") - LANVANIA.Currency.HardCurrency.Get(true);

        // wipe client-side player state
        PlayerState.Remove("inventory");
		// setup phc reversion
		PlayerState.AddGameBonus( new HardCurrencyItem( dhc ), "SL_Reset", false );
		// fules state
		LANVANIA.Currency.HardCurrency.Set( false, 0 );
		// Read after the inventory wipe. The lifetime paid total is not among the removed keys, so
		// it is still present here.
		int lifetimePaidCurrency = PlayerState.GetInt("lifetime_paid_hard_currency");
		if( PlayerState.EconomyMismatch() )
		{
			// When the stored economy differs, the lifetime paid total is rescaled and stored back
			// before it becomes the new balance.
			lifetimePaidCurrency = PlayerState.RecalculateInflation( lifetimePaidCurrency );
			PlayerState.SetValue( "lifetime_paid_hard_currency", lifetimePaidCurrency );
		}
		// Stamps the current economy version and multiplier onto the player state.
		PlayerState.SetValue( "econ.version", GameConfig.instance.Economy.Version );
		PlayerState.SetValue( "econ.multiplier", GameConfig.instance.Economy.Multiplier );
		// The non-paid balance was zeroed above and the paid balance becomes the lifetime paid
		// total. For example, lifetime paid 500 with 200 still held gave a 300 bonus earlier, and
		// the paid balance is set to 500.
		LANVANIA.Currency.HardCurrency.Set( true, lifetimePaidCurrency );

        // Clears the hat collection and its counters.
        PlayerState.Remove("earned_hat_count");
		PlayerState.Remove("favoriteHat");
        PlayerState.Remove("hats_lifetime");
        PlayerState.Remove("unique_hat_count");
		PlayerState.Remove("Special_Prop_01");
		PlayerState.Remove("newestHat");
        PlayerState.Remove("hats");

        // Clears leaves and the soft, bonus and used currency counters. Lifetime paid hard
        // currency is not removed, so the value restored above stays.
        PlayerState.Remove("inventory.leaves");
        PlayerState.Remove("lifetime_soft_currency");
        PlayerState.Remove("lifetime_used_soft_currency");
        PlayerState.Remove("lifetime_bonus_hard_currency");
        PlayerState.Remove("lifetime_used_hard_currency");

        // Clears animal, level, quest, park and safari progress, along with tutorial progress,
        // lives timers and one-time awards.
        PlayerState.Remove("animals");
        PlayerState.Remove("animals_lifetime");
        PlayerState.Remove("currentLevel");
        PlayerState.Remove("StageProgress");
        PlayerState.Remove("safariChestCollected");
        PlayerState.Remove("animalRank");
        PlayerState.Remove("parkIntroViewed");
        PlayerState.Remove("levels");
        PlayerState.Remove("quests");
        PlayerState.Remove("storyRankSeen");
		PlayerState.Remove( "stars_earned" );
        PlayerState.Remove("playerOverallRank");
        PlayerState.Remove("safariNode");
        PlayerState.Remove("maxLevel");
        PlayerState.Remove("currentLevel");
        PlayerState.Remove("ftue");
        PlayerState.Remove("unlimitedLivesCooldown");
        PlayerState.Remove("UnlimitedLivesEndTime");
        PlayerState.Remove("oneTimeAward");
        PlayerState.Remove("safariLastIcon");
        PlayerState.Remove("safariLastDesc");
        PlayerState.Remove("safariLastCost");
        PlayerState.Remove("safariLastParkName");
        PlayerState.Remove("safariReminderCount");
        PlayerState.Remove("levelNodeChestEarned");

        // fixing the left over reversion of solvedpuzzles tutorial due to economy versioning
        PlayerState.Remove("tutorialDone");
        // After the animals key is removed, the lion is unlocked again.
        PlayerState.Remove("parkStep");
        PlayerState.Remove("favoriteCreature");
        PlayerState.UnlockAnimal("animalLion");

        // wipe device-only state and apply to player state
        DeviceState.SetValue("lives", GameConfig.instance.DEFAULT_LIVES_COUNT);
        // Lives on the device are refilled to the default count and their timestamp is zeroed.
        DeviceState.SetValue("lives_ts", 0);

        // reset local quests
		BulletproofQuestManager bulletproofQuestMgr = ServiceManager.M3AClient.QuestManager as BulletproofQuestManager;
        // Only a BulletproofQuestManager is reset. Any other quest manager type makes the cast
        // yield null, and this block is skipped.
        if( bulletproofQuestMgr != null ) {
            StateEventArgs args = new StateEventArgs();	// stub
			// Social connection is set from whether a social id is present.
			args.IsSocialConnected = !string.IsNullOrEmpty( ServiceManager.M3AClient.SocialId );
            // Feeds the manager a state change, then asks it to refresh quest state.
            bulletproofQuestMgr.OnStateChange( this, args );
            bulletproofQuestMgr.RefreshQuestState();
        }

        // check if the new server-side social benefit applies to the user
        if (PlayerState.HasReceivedSocialBenefit)
        {
            // handle this immediately for free
            List<RedeemableItem> items = RedeemableItem.Create(GameConfig.instance.SocialLoginGifts);
            // When the player has already received the social benefit, the social login gifts are
            // granted again as a game bonus after the wipe.
            PlayerState.AddGameBonus(items, "FacebookLogin", false);
        }
    }
}
