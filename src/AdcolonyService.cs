/*
 * Wraps rewarded AdColony videos for two cases, running out of lives and running out of moves,
 * behind static calls. Initialize must run first: it picks a real or stub wrapper from config,
 * configures it and registers one completion callback per case. While the wrapper is null, every
 * other wrapper call logs a warning and returns false. The CanPlay checks combine the ads mode
 * switch, wrapper availability and config limits. The Play calls mute all audio once a video
 * starts, and the completion callbacks unmute it, update the persisted lives play count and raise
 * the public events.
 */
using UnityEngine;
using System;

public static class AdcolonyService
{
	/// <summary>
	/// Raised with whether the ad was shown, but only after the player dismisses the reward dialog.
	/// </summary>
	public static readonly LANVANIAEvent<bool> LivesVideoCompleteEvent = new LANVANIAEvent<bool>();
	/// <summary>
	/// Raised straight from the completion callback with whether the ad was shown.
	/// </summary>
	public static readonly LANVANIAEvent<bool> MovesVideoCompleteEvent = new LANVANIAEvent<bool>();

	private static IAdcolonyWrapper _adcolonyWrapper = null;

	public static string AdvertisingID
	{ 
		get
		{
			String ret = string.Empty;

			// Asks the Android advertising ID client, through JNI, using the current activity; any
			// exception is logged and the empty default is returned instead.
			try 
			{
				var up = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				if(up!=null)
				{
				var ca = up.GetStatic<AndroidJavaObject>("currentActivity");
			
				var client = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
				if(client!=null)
				{
				AndroidJavaObject adInfo = client.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", ca);
				if(adInfo!=null && adInfo.Call<string>("getId")!=null)
				{
				ret = adInfo.Call<String>("getId").ToString();
				}
				}
				}	
			} 
			catch(Exception e)
			{
				Log.Warning(typeof(AdcolonyService), e.ToString());
			}

			return ret;
		}
	}

    public static void Initialize()
	{
		// A second call only logs a warning and keeps the existing wrapper, so completion
		// callbacks are never registered twice.
		if (_adcolonyWrapper == null)
		{
			_adcolonyWrapper = CreateAdcolonyWrapper();
			_adcolonyWrapper.Configure();
			_adcolonyWrapper.RegisterVideoComplete(AdcolonyVideoReason.Lives, livesVideoCompleteCallback);
			_adcolonyWrapper.RegisterVideoComplete(AdcolonyVideoReason.Moves, outOfMovesVideoCompleteCallback);
		}
		else
		{
			Log.Warning(typeof(AdcolonyService), "Adcolony has already been initialized.");
		}
	}

	private static IAdcolonyWrapper CreateAdcolonyWrapper()
	{
		IAdcolonyWrapper adcolonyWrapper = null;
		// With the feature off a stub is used, whose CanPlayVideo and PlayVideo always return
		// false.
		if (GameConfig.instance.Adcolony.FeatureEnabled)
		{
			adcolonyWrapper = new AndroidAdcolonyWrapper();
		}
		else
		{
			adcolonyWrapper = new StubAdcolonyWrapper();
		}
        return adcolonyWrapper;
    }

	public static bool CanPlayOutOfLivesVideo()
	{
		var canPlayOutOfLivesVideoValue = false;
		if(_adcolonyWrapper == null)
		{
			Log.Warning(typeof(AdcolonyService), "Adcolony either hasn't been initialized or has failed to. Call this after AdcolonyService.Initialize();");
		}
		else if(ModeConfig.Current.AdsEnabled && _adcolonyWrapper.CanPlayVideo(AdcolonyVideoReason.Lives))
		{
			//Make sure Adcolony Features are turned on, videos have a count limit and unlock level, and videos are available
			var outOfLivesFeatureEnabled = GameConfig.instance.Adcolony.OutOfLivesFeatureEnabled;
			// getVideoPlays may first clear an expired play sequence, so the limit is compared
			// against a count that is already reset once the timeout has passed.
			var videoPlaysLessThanLimit = getVideoPlays() < GameConfig.instance.Adcolony.LivesVideoLimitCount;
			var reachedLevelRequirement = PlayerState.MaxLevelCompleted >= GameConfig.instance.Adcolony.LivesVideoUnlockLevel;
			canPlayOutOfLivesVideoValue = outOfLivesFeatureEnabled && videoPlaysLessThanLimit && reachedLevelRequirement;
		}
		return canPlayOutOfLivesVideoValue;
	}

	public static bool PlayOutOfLivesVideo()
	{
		var playedOutOfLivesVideo = false;
		if(_adcolonyWrapper == null)
		{
			Log.Warning(typeof(AdcolonyService), "Can't play video. Adcolony either hasn't been initialized or has failed to. Call this after AdcolonyService.Initialize();");
		}
		else 
		{
			playedOutOfLivesVideo = _adcolonyWrapper.PlayVideo(AdcolonyVideoReason.Lives);
			if(playedOutOfLivesVideo)
			{
				SoundManager.MuteAllAudio = true;
			}
		}
		return playedOutOfLivesVideo;
	}

	private static void livesVideoCompleteCallback(bool adWasShown)
	{
			SoundManager.MuteAllAudio = false;
			if(adWasShown)
			{
				// A zero timestamp means no sequence is open, so the first shown ad starts one at
				// the current UTC second with a count of one. Later shown ads only raise the
				// count, so the timestamp marks the start of the sequence.
				if(PlayerState.AdcolonyVideoSequenceTimestamp == 0)
				{
					var newTimestamp = Util.GetUTCSeconds();
					PlayerState.AdcolonyVideoSequenceTimestamp = newTimestamp;
					PlayerState.AdcolonyVideoSequencePlayCount = 1;
				}
				else
				{
					PlayerState.AdcolonyVideoSequencePlayCount++;
				}
			}

			var warningHeader = "LIFE ADDED!";
			var warningText = "Thanks! Here's an extra life!";
			// The event is deferred into the dialog's button action, so listeners run only after
			// the player presses Okay.
			Action onVideoCompleteIntermediateStep = ()=>LivesVideoCompleteEvent.Invoke(adWasShown);
			MenuManager.ShowWarning(warningHeader,warningText,WarningController.ButtonCategories.Okay,onVideoCompleteIntermediateStep);
	}

	private static int getVideoPlays()
	{
		//Check to see if we have passed the longer of the two timeouts 
		if(PlayerState.AdcolonyVideoSequenceTimestamp != 0)
		{
			// Example: a sequence started at 1000, a current time of 4700 and a timeout of 3600
			// give 3700 elapsed, which clears both values, so 0 is returned.
			var timeElapsedSinceLastVideoPlay = Util.GetUTCSeconds() - PlayerState.AdcolonyVideoSequenceTimestamp;
			if(timeElapsedSinceLastVideoPlay >= GameConfig.instance.Adcolony.LivesVideoLimitResetTimeoutInSeconds)
			{
				PlayerState.AdcolonyVideoSequenceTimestamp = 0;
				PlayerState.AdcolonyVideoSequencePlayCount = 0;
			}
		}
		
		var videoPlays = PlayerState.AdcolonyVideoSequencePlayCount;
		return videoPlays;
	}

	public static bool CanPlayOutOfMovesVideo(InGameModel inGameModel)
	{
		var canPlayOutOfMovesVideoValue = false;
		if(_adcolonyWrapper == null)
		{
			Log.Warning(typeof(AdcolonyService), "Adcolony either hasn't been initialized or has failed to. Call this after AdcolonyService.Initialize();");
		}
		else if(ModeConfig.Current.AdsEnabled && _adcolonyWrapper.CanPlayVideo(AdcolonyVideoReason.Moves))
		{
			//Make sure Adcolony Features are turned on, videos have a count limit and unlock level, and videos are available plus calculate some dynamic values off in game model data values to gather info from
			var achievedGoalsCount = 0;
			var totalGoalsCount = 0;
			// Example: goals of 10 and 20 with progress 12 and 5 give achieved min(12,10)+5 = 15
			// of 30. The min cap stops an overshot goal from hiding progress still left on others.
			if (inGameModel.GoalTrackers != null && inGameModel.GoalTrackers.Length > 0)
			{
			    foreach (var goal in inGameModel.GoalTrackers)
			    {
			        achievedGoalsCount += Math.Min(goal.Progress, goal.MyGoal.Value);
			        totalGoalsCount += goal.MyGoal.Value;
			    }
			}
			else 
			{
				// Without goal trackers, progress is the companion's index along its path: a path
				// of 8 positions at index 3 gives 3 of 7 steps, with 4 left.
				achievedGoalsCount = inGameModel.MyBoardModel.CompanionIndex;
				totalGoalsCount = inGameModel.MyBoardModel.CompanionPath.Count - 1;
			}

			var goalProgressLeft = totalGoalsCount - achievedGoalsCount;

			var outOfMovesFeatureEnabled = GameConfig.instance.Adcolony.OutOfMovesFeatureEnabled;
			var hasNotPlayerdGameBefore = ServiceManager.AdService.PlayTries <= 0;
			var reachedLevelRequirement = PlayerState.MaxLevelCompleted >= GameConfig.instance.Adcolony.MovesVideoUnlockLevel;
			var enoughGoalObjectsForLevelToBeHarder = totalGoalsCount >= GameConfig.instance.Adcolony.MovesLevelMinObjectCount;
			// Progress left must be at least the configured fraction of the total: with 30 total
			// and 0.4, at least 12 must remain, so 15 left passes.
			var isProgressLeftOpenForModerateFloor = goalProgressLeft >= GameConfig.instance.Adcolony.MovesAllowedProgressLeft * totalGoalsCount;
			
			canPlayOutOfMovesVideoValue = outOfMovesFeatureEnabled && reachedLevelRequirement && enoughGoalObjectsForLevelToBeHarder &&
												isProgressLeftOpenForModerateFloor && hasNotPlayerdGameBefore;
		}
		
		return canPlayOutOfMovesVideoValue;
	}

	public static float GetMovesDialogProbability()
	{
		float dialogProbablility;
		// Payers and non-payers get separately configured percentages, returned as read.
		if(PlayerState.IsPayer)
			dialogProbablility = GameConfig.instance.Adcolony.MovesPayerShowPercent;
		else
			dialogProbablility = GameConfig.instance.Adcolony.MovesNonPayerShowPercent;
		return dialogProbablility;
	}

	public static bool PlayOutOfMovesVideo()
	{
		var playedOutOfMovesVideo = false;
		if(_adcolonyWrapper == null)
		{
			Log.Warning(typeof(AdcolonyService), "Can't play video. Adcolony either hasn't been initialized or has failed to. Call this after AdcolonyService.Initialize();");
		}
		else
		{
			playedOutOfMovesVideo = _adcolonyWrapper.PlayVideo(AdcolonyVideoReason.Moves);
			if(playedOutOfMovesVideo)
			{
				SoundManager.MuteAllAudio = true;
			}
		}
		return playedOutOfMovesVideo;
	}

	private static void outOfMovesVideoCompleteCallback(bool adWasShown)
	{
		SoundManager.MuteAllAudio = false;
		MovesVideoCompleteEvent.Invoke(adWasShown);
	}
}
