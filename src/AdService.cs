/*
 * Decides whether rewarded video ads may be offered at three points (out of lives, out of moves
 * and before a level) and plays them through the ad provider that ServiceManager exposes. Each
 * CanShow method runs a private eligibility check built from game config, PlayerState and, for
 * moves, board progress. It then asks the provider whether a video is loaded and reports that
 * answer to analytics. A Play call marks one placement as running, mutes audio and hands off to
 * the provider; the provider's success or failure event unmutes, counts the view against
 * per-placement limits and calls the requester back. Initialize must run before any play so those
 * events reach the handlers.
 */
using System;
using UnityEngine;

public class AdService : MonoBehaviour
{
    /// <summary>
    /// Raised with the outcome of every play request that gets past the busy check, after the
    /// per-request callback has run.
    /// </summary>
    public LANVANIAEvent<bool> VideoPlayCompletedEvent { get { return _videoPlayCompletedEvent; } }
    /// <summary>
    /// Only the out-of-moves check reads this, and it passes only while the value is zero or below;
    /// nothing in this class changes it.
    /// </summary>
    public int PlayTries { get; set; }
    /// <summary>
    /// When true, each eligibility check returns true whatever its conditions, though the provider
    /// must still have a video loaded for a CanShow method to pass.
    /// </summary>
    public bool AreAdsForced { get; set; }

	/// <summary>
	/// Placement of the video now playing; None means idle, and any other value makes
	/// playRewardedVideo turn new requests away.
	/// </summary>
	private AdPlacement _placement;
    /// <summary>
    /// Callback of the current request, cleared once it has been called.
    /// </summary>
    private Action<bool> _videoPlayCallback;
    private LANVANIAEvent<bool> _videoPlayCompletedEvent = new LANVANIAEvent<bool>();

    /// <summary>
    /// Without these subscriptions a started video would never clear _placement, and every later
    /// play request would be turned away.
    /// </summary>
    public void Initialize()
    {
        ServiceManager.AdProvider.Configure();
        ServiceManager.AdProvider.RewardedVideoSucceededEvent.Register(onVideoPlaySucceeded);
        ServiceManager.AdProvider.RewardedVideoFailedEvent.Register(onVideoPlayFailed);
    }

    /// <summary>
    /// True only when the board passes the out-of-moves checks and the provider has a moves video
    /// loaded; the random roll inside the check means two calls with the same board can disagree.
    /// </summary>
    public bool CanShowOutOfMovesAd(AdOutOfMovesContext boardInfo)
    {
        var eligibleForAd = ServiceManager.AdService.isEligibleForOutOfMovesVideo(boardInfo);
        return canShowAdInternal( eligibleForAd, AdPlacement.Moves, AdSource.OOM );
    }

    /// <summary>
    /// Losses come from getLosses, so levels below the highest completed one always count as zero
    /// losses here.
    /// </summary>
    public bool CanShowPregameAd(int levelNumber)
    {
        var eligibleForAd = ServiceManager.AdService.isEligibleForPregameVideo(levelNumber);
        return canShowAdInternal( eligibleForAd, AdPlacement.Pregame, AdSource.PREGAME );
    }

    /// <summary>
    /// Eligibility can also reset a stale view window: hasViewsLeft clears the stored count and
    /// timestamp once the reset time has passed.
    /// </summary>
    public bool CanShowOutOfLivesAd()
    {
        var eligibleForAd = ServiceManager.AdService.isEligibleForOutOfLivesVideo();
        return canShowAdInternal( eligibleForAd, AdPlacement.Lives, AdSource.OOL );
    }

    /// <summary>
    /// Gets one of the pregame boosts randomly. Intended for use with pregame ads.
    /// </summary>
    /// <returns>One of the types from GameConfig.Adcolony.PregameRewards.</returns>
    public PregameItemType GetRandomPregameBoosterForLevel()
    {
        PregameItemType item = PregameItemType.None;
        PregameItemType[] boosts = GameConfig.instance.Adcolony.PregameRewards;
        // A null or empty reward list yields None; otherwise Random.Range with an int upper bound
        // excludes that bound, so each entry is equally likely, e.g. three entries give index 0, 1
        // or 2.
        if (boosts != null && boosts.Length > 0)
        {
            var randomValue = UnityEngine.Random.Range(0, boosts.Length);
            item = boosts[randomValue];
        }

        return item;
    }

    //----------------------------------------------
    // 
    // Out of Lives
    // 
    //----------------------------------------------
    private bool isEligibleForOutOfLivesVideo()
    {
        AdcolonyConfig gameConfig = GameConfig.instance.Adcolony;
        bool adsEnabled = GameConfig.instance.Mode.AdsEnabled;
        bool isFeatureEnabled = gameConfig.OutOfLivesFeatureEnabled;
        // Lives views are capped at LivesVideoLimitCount per window of
        // LivesVideoLimitResetTimeoutInSeconds, and that window starts at the first counted view.
        bool playerHasViewsLeft = hasViewsLeft(AdPlacement.Lives, gameConfig.LivesVideoLimitResetTimeoutInSeconds, gameConfig.LivesVideoLimitCount);
        bool playerHasMinLevel = PlayerState.MaxLevelCompleted >= GameConfig.instance.Adcolony.LivesVideoUnlockLevel;

		bool canShow = adsEnabled && isFeatureEnabled && playerHasViewsLeft && playerHasMinLevel;
        Log.Debug(this, string.Format(@"CanPlayOutOfLivesVideo = {0}
            [ areAdsEnabled = {1}, isFeatureEnabled = {2}, playerHasViewsLeft = {3}, 
            playerHasMinLevel = {4} ]", canShow, adsEnabled, isFeatureEnabled, playerHasViewsLeft, playerHasMinLevel));

        // The override is applied after logging, so the log records the unforced result.
        if (AreAdsForced)
        {
            canShow = true;
        }
        
        return canShow;
    }
    
    public void PlayOutOfLivesVideo(System.Action<bool> callback = null)
    {
        playRewardedVideo(AdPlacement.Lives, callback);
    }
    
    //----------------------------------------------
    // 
    // Out of Moves
    // 
    //----------------------------------------------
    private bool isEligibleForOutOfMovesVideo(AdOutOfMovesContext context)
    {
        bool canShow = false;

        int currentProgressCount = 0, 
            targetProgressCount = 0;
        
        // Determine the amount of objects the player has left to accomplish the set goals.
        if (context.GoalTrackers != null && context.GoalTrackers.Length > 0)
        {
            foreach (GoalTrackerModel goalTracker in context.GoalTrackers)
            {
                // Progress beyond a goal is clipped, so an overshot goal cannot make up for
                // others: goals 10 and 20 with progress 12 and 5 give 10 + 5 = 15 of 30.
                currentProgressCount += Math.Min(goalTracker.Progress, goalTracker.MyGoal.Value);
                targetProgressCount += goalTracker.MyGoal.Value;
            }
        }
        else // Fall back to the base game's Companion Goal
        {
            // Without goal trackers, the companion index and goal are used as current and target
            // progress.
            currentProgressCount = context.CompanionIndex;
            targetProgressCount = context.CompanionGoal;
        }

        bool adsEnabled = GameConfig.instance.Mode.AdsEnabled;
        bool isFeatureEnabled = GameConfig.instance.Adcolony.OutOfMovesFeatureEnabled;
        // Only a first failure, as tracked by callers in PlayTries, qualifies.
        bool isFirstLoss = PlayTries <= 0;
        bool playerIsAdequateLevel = PlayerState.MaxLevelCompleted >= GameConfig.instance.Adcolony.MovesVideoUnlockLevel;
        bool stageHasEnoughItems = targetProgressCount >= GameConfig.instance.Adcolony.MovesLevelMinObjectCount;
        
        // This holds the fraction of goal objects completed: 15 of 30 gives 0.5, and with
        // MovesAllowedProgressLeft 0.2 the threshold is 0.8, so 0.5 is not close to winning and
        // the ad stays possible. When both counts are 0 the ratio is NaN and the comparison is
        // false.
        float objectsRemainingRatio = (float)(currentProgressCount) / (float)(targetProgressCount);
        float maxObjectsTreshold = 1f - GameConfig.instance.Adcolony.MovesAllowedProgressLeft;
        bool isPlayerCloseToWinning = objectsRemainingRatio >= maxObjectsTreshold;
        // Random.value lies between 0 and 1, so the show percentages act as fractions: a chance of
        // 0.25 passes on about one roll in four. The roll happens even when other conditions
        // already fail.
        float randomRoll = UnityEngine.Random.value;
        float showChance = getMovesDialogProbability();
        bool passedProbabilityCheck = randomRoll < showChance;
        
        Log.Debug(this, "Rolling, randomRoll = " + randomRoll + ", showChance = " + showChance + ", passedProbabilityCheck = " + passedProbabilityCheck);

        // Evaluate all requirements for showing an out of moves video.        
        canShow = adsEnabled
            && isFeatureEnabled
            && playerIsAdequateLevel
            && stageHasEnoughItems
            && !isPlayerCloseToWinning
            && isFirstLoss
            && passedProbabilityCheck;
        
        Log.Debug(this, string.Format(@"CanPlayOutOfMovesVideo = {0}
            [ areAdsEnabled = {1}, isFeatureEnabled = {2}, playerIsAdequateLevel = {3}, 
            stageHasEnoughItems = {4}, !isPlayerCloseToWinning = {5}, isFirstLoss = {6}, 
            passedProbabilityCheck = {7} ]",
                canShow, adsEnabled, isFeatureEnabled, playerIsAdequateLevel, stageHasEnoughItems,
                !isPlayerCloseToWinning, isFirstLoss, passedProbabilityCheck));

        if (AreAdsForced)
        {
            canShow = true;
        }

        return canShow;
    }

    public void PlayOutOfMovesVideo(System.Action<bool> callback = null)
    {
        playRewardedVideo(AdPlacement.Moves, callback);
    }
    
    //----------------------------------------------
    // 
    // Pregame
    // 
    //----------------------------------------------
    private bool isEligibleForPregameVideo(int levelNumber)
    {
        AdcolonyConfig gameConfig = GameConfig.instance.Adcolony;

        bool isPayer = PlayerState.IsPayer;
        // Only attempts on a level at or beyond the highest completed one count.
        int playerLosses = getLosses(levelNumber);
    
        bool adsEnabled = GameConfig.instance.Mode.AdsEnabled; 
        bool playerHasMinLevel = PlayerState.MaxLevelCompleted >= gameConfig.PregameUnlockLevel;
        bool hasMinLosses = playerLosses >= gameConfig.PregameMinLosses;
        // Payers and non-payers each have their own switch, and a player passes only when the
        // switch for their group is on.
        bool isAcceptedUserPayPattern = 
              (isPayer && gameConfig.ShouldPregameBeOfferedToPayers)
           || (!isPayer && gameConfig.ShouldPregameBeOfferedToNonPayers);
        // Pregame views use the same windowed cap as lives, with their own count and timeout.
        bool playerHasViewsLeft = hasViewsLeft(AdPlacement.Pregame, gameConfig.PregameVideoLimitResetTimeoutInSeconds, gameConfig.PregameVideoLimitCount);

        bool canShow = adsEnabled 
            && playerHasMinLevel
            && hasMinLosses
            && isAcceptedUserPayPattern
            && playerHasViewsLeft;

        Log.Debug(this, string.Format(@"CanPlayPregameVideo = {0}
            [ areAdsEnabled = {1}, playerHasMinLevel = {2}, hasMinLosses = {3}, 
            isAcceptedUserPayPattern = {4}, playerHasViewsLeft = {5} ]",
           canShow, adsEnabled, playerHasMinLevel, hasMinLosses, isAcceptedUserPayPattern, playerHasViewsLeft));

        if (AreAdsForced)
        {
            canShow = true;
        }

        return canShow;
    }

    /// <summary>
    /// Returns the stored attempt count when levelNumber is not below MaxLevelCompleted and a
    /// record exists, else 0; with MaxLevelCompleted 12, levels 12 and 13 read their records and
    /// level 11 gives 0.
    /// </summary>
    private int getLosses(int levelNumber)
    {
        var playerLosses = 0;
        if(PlayerState.MaxLevelCompleted <= levelNumber)
        {
            LevelRecord levelRecord = PlayerState.GetLevelRecord(levelNumber);
            if(levelRecord != null)
            {
                playerLosses = levelRecord.Attempts;
            }
        }

        return playerLosses;
    }
    
    public void PlayPregameVideo(Action<bool> callback = null)
    {
        playRewardedVideo(AdPlacement.Pregame, callback);
    }
    
    //----------------------------------------------
    // 
    // Private Methods
    // 
    //----------------------------------------------
    private bool hasViewsLeft(AdPlacement placement, int resetSeconds, int playLimit)
    {
        // A timestamp of 0 means no window is open. Once resetSeconds have passed since the
        // window's first view, the count and timestamp are both cleared, so this check writes to
        // PlayerState. Example: with limit 3 and reset 3600, three views starting at time 100
        // block further views until time 3700, when the count returns to 0.
        long adTimestamp = PlayerState.GetAdTimestamp(placement);
        
        if (adTimestamp != 0)
        {
            long secondsSinceLastAdTimestamp = Util.GetUTCSeconds() - adTimestamp;
            if (secondsSinceLastAdTimestamp >= resetSeconds)
            {
                PlayerState.SetAdTimestamp(placement, 0);
                PlayerState.SetAdPlayCount(placement, 0);
            }
        }
    
        return PlayerState.GetAdPlayCount(placement) < playLimit;
    }

    /// <summary>
    /// Payers and non-payers read separate probabilities from config.
    /// </summary>
    private float getMovesDialogProbability() 
    {
        float probabilityToShow;
        
        if(PlayerState.IsPayer)
        {
            probabilityToShow = GameConfig.instance.Adcolony.MovesPayerShowPercent;
        }
        else
        {
            probabilityToShow = GameConfig.instance.Adcolony.MovesNonPayerShowPercent;
        }
        
        return probabilityToShow;
    }
    
    /// <summary>
    /// The caller learns the outcome only through its callback, which can run before this method
    /// returns.
    /// </summary>
    private void playRewardedVideo(AdPlacement placement, Action<bool> callback)
    {
        // A request made while a video is running receives false directly, and the running
        // video's callback and placement are kept.
        if (_placement != AdPlacement.None)
        {
            Log.Warning(this, "Trying to play an ad while another ad is already running.");
            Util.SafeInvoke(callback, false);
            return;
        }

        // The callback is stored before the provider check, so that rejection path also receives
        // false through it.
        _videoPlayCallback = callback;

        if (!ServiceManager.AdProvider.CanPlayRewardedVideo(placement))
        {
            // On this path audio was never muted and _placement stays None; only the stored
            // callback and the completed event see false.
            completeInterstitialPlay(false);
        }
        else
        {
            // Audio is muted and _placement set before the hand-off because the provider can raise
            // its failure event from inside PlayRewardedVideo; if the placement were set
            // afterwards, it would outlive the finished request and block later plays.
            SoundManager.MuteAllAudio = true;
            _placement = placement;
            ServiceManager.AdProvider.PlayRewardedVideo(placement);
        }
    }
	
    /// <summary>
    /// When the completion comes from a playing video, _placement is still set while the callback
    /// runs, so a play request made inside the callback is turned away; subscribers of the
    /// completed event run after the reset.
    /// </summary>
    private void completeInterstitialPlay(bool wasSuccessful)
    {	
        Util.SafeInvoke(_videoPlayCallback, wasSuccessful);
        _videoPlayCallback = null;
        _placement = AdPlacement.None;
        _videoPlayCompletedEvent.Invoke(wasSuccessful);
    }

    //----------------------------------------------
    // 
    // Event Handlers
    // 
    //----------------------------------------------
    private void onVideoPlaySucceeded()
    {            
        // Only Lives and Pregame views count toward limits, while moves ads are limited by
        // PlayTries and the roll instead. The first counted view opens a window by storing the
        // time and a count of 1, and later views in that window only raise the count.
        if (_placement != AdPlacement.Moves)
        {
            if (PlayerState.GetAdTimestamp(_placement) == 0)
            {
                long currentTime = Util.GetUTCSeconds();
                PlayerState.SetAdTimestamp(_placement, currentTime);
                PlayerState.SetAdPlayCount(_placement, 1);
            }
            else
            {
                int currentPlayCount = PlayerState.GetAdPlayCount(_placement);
                PlayerState.SetAdPlayCount(_placement, currentPlayCount + 1);
            }
        }
        SoundManager.MuteAllAudio = false;
        completeInterstitialPlay(true);
    }
	
	/// <summary>
	/// Failures are not counted against any view limit.
	/// </summary>
	private void onVideoPlayFailed()
	{
        SoundManager.MuteAllAudio = false;
        completeInterstitialPlay(false);
    }

    /// <summary>
    /// Returns true only when the request is eligible and the provider holds a video for the
    /// placement; nothing is played here. Analytics get a load start and a load end with the
    /// provider's answer, plus a shown event when a video is ready, and nothing is reported when
    /// the request is ineligible.
    /// </summary>
    private bool canShowAdInternal( bool isEligible, AdPlacement placement, AdSource adSource )
    {
        bool didShowAd = false;
        if (isEligible) 
        {
            bool canPlayVideoAd = ServiceManager.AdProvider.CanPlayRewardedVideo(placement);

            string adSourceId = ServiceManager.Analytics.GetIdForAdSource( adSource );
            ServiceManager.Analytics.AppItemLoadStart( adSourceId );
            ServiceManager.Analytics.AppItemLoadEnd( adSourceId, canPlayVideoAd );

            if (canPlayVideoAd) 
            {
                ServiceManager.Analytics.AppItemShowed( ServiceManager.Analytics.GetIdForAdSource( adSource ) );
                didShowAd = true;
            }
        }

        return didShowAd;
    }
}
