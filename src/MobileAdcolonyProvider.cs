/*
 * Adapts the AdColony SDK to IAdProvider, with one ad zone each for out of lives, out of moves and
 * pregame. Configure hooks the SDK events once and starts configuration; when the SDK reports
 * completion, one ad is requested per zone and each loaded ad is kept by zone id.
 * PlayRewardedVideo shows the stored ad for a placement, and the reward or close event becomes a
 * success or failure event. After that, the used ad is dropped and its zone requested again, and
 * expired ads are replaced the same way.
 */
using System.Collections.Generic;
using static AdColony;

public abstract class MobileAdcolonyProvider : IAdProvider
{
    private readonly LANVANIAEvent _rewardedVideoPlaySucceededEvent = new LANVANIAEvent();
    private readonly LANVANIAEvent _rewardedVideoPlayFailedEvent = new LANVANIAEvent();
    
    /// <summary>
    /// Latest loaded ad per zone id; a zone that is missing here or mapped to null has nothing to
    /// play.
    /// </summary>
    private readonly Dictionary<string, InterstitialAd> _loadedAds = new Dictionary<string, InterstitialAd>();

    private readonly string _appId;
    private readonly string _outOfLivesVideoZone;
    private readonly string _outOfMovesVideoZone;
    private readonly string _pregameVideoZone;

    /// <summary>
    /// _isInitialized keeps the SDK from being wired twice; _isConfigured turns true only in the
    /// SDK's configuration callback, and until then nothing can play.
    /// </summary>
    private bool _isInitialized;
    private bool _isConfigured;

    /// <summary>
    /// Ad reported as opened and not yet completed; onClosed and completeVideoPlay treat a non-null
    /// value as a video on screen.
    /// </summary>
    private InterstitialAd _playingInterstitial;

    public MobileAdcolonyProvider(string appId,
                                        string outOfLivesVideoZone, 
                                        string outOfMovesVideoZone, 
                                        string pregameVideoZone)
    {
        _appId = appId;
        _outOfLivesVideoZone = outOfLivesVideoZone;
        _outOfMovesVideoZone = outOfMovesVideoZone;
        _pregameVideoZone = pregameVideoZone;
    }
    
    public LANVANIAEvent RewardedVideoSucceededEvent { get { return _rewardedVideoPlaySucceededEvent; } }
    
    public LANVANIAEvent RewardedVideoFailedEvent { get { return _rewardedVideoPlayFailedEvent; } }
    
    public string Name { get { return "AdColony"; } }

    public void Configure()
    {
        // Later calls do nothing, so the listeners are added only once.
        if (!_isInitialized)
        {
            _isInitialized = true;

            // Configure AdColony: Setup Listeners
            Ads.OnConfigurationCompleted += onConfigurationCompleted;
            Ads.OnRequestInterstitial += onRequestInterstitial;
            Ads.OnRequestInterstitialFailed += onRequestInterstitialFailed;
            Ads.OnOpened += onOpened;
            Ads.OnRewardGranted += OnRewardsGranted;
            Ads.OnClosed += onClosed;
            Ads.OnExpiring += onExpiring;

			AppOptions appOptions = new AppOptions();
			appOptions.UserId = ServiceManager.M3AClient.ClientId;
			appOptions.AdOrientation = AdOrientationType.AdColonyOrientationAll; //Configures Orientation
			appOptions.Metadata = new UserMetadata (); //Configures User Metadata
	
            string[] zones = new string[] { _outOfLivesVideoZone, _outOfMovesVideoZone, _pregameVideoZone};

			//Configures SDK with the appID, options, and available zones
            Ads.Configure(_appId, appOptions, zones);


            Log.Info(this, "Adcolony initialized.");
        }
    }

    public bool CanPlayRewardedVideo(AdPlacement placement)
    {        
        var canPlay = false;
        // False before configuration completes, and for any placement whose zone has no ad loaded
        // yet.
        if (_isConfigured)
        {
            var currentAdZone = videoAdReasonToPlacementZone(placement);
            canPlay = _loadedAds.ContainsKey(currentAdZone) && _loadedAds[currentAdZone] != null;
        }

        return canPlay;
    }

    public void PlayRewardedVideo(AdPlacement placement)
    {
        if (_isConfigured)
        {   
            var currentAdZone = videoAdReasonToPlacementZone(placement);
            if (_loadedAds.ContainsKey(currentAdZone) && _loadedAds[currentAdZone] != null)
            {
                Ads.ShowAd(_loadedAds[currentAdZone]);
            }
            else
            {
                // With nothing to show, failure is reported at once, inside this call.
                completeVideoPlay(false);
            }
        }
        else
        {
            completeVideoPlay(false);
        }
    }

    //----------------------------------------------
    // 
    // AdColony Listeners
    // 
    //----------------------------------------------

    private void onConfigurationCompleted(List<Zone> zones) 
    {
        // All three zones are requested as soon as the SDK is ready; the zone list passed in is
        // not read.
        _isConfigured = true;
        requestAd(_outOfLivesVideoZone);
        requestAd(_outOfMovesVideoZone);
        requestAd(_pregameVideoZone);
    }
    
    private void onRequestInterstitial(InterstitialAd ad)
    {
        Log.Debug(this, "OnRequestInterstitial: " + ad);
        if (ad != null)
        {
            // A newer load for the same zone replaces the stored ad.
            _loadedAds[ad.ZoneId] = ad;
        }
    }

    private void onRequestInterstitialFailed()
    {
        Log.Debug(this, "OnRequestInterstitialFailed");
    }

    private void onOpened(InterstitialAd ad)
    {
        Log.Debug(this, "OnOpened: " + ad);

        _playingInterstitial = ad;
    }

    private void OnRewardsGranted (string zoneId, bool success, string name, int amount)
	{
		Log.Debug(this, string.Format("OnRewardsGranted: zone {0}, success {1}, name {2}, amount {3}", zoneId, success, name, amount));
        completeVideoPlay(success);
	}

    private void onClosed(InterstitialAd ad)
    {
        Log.Debug(this, "OnClosed: " + ad);

        // When the reward callback came first, completeVideoPlay has already cleared
        // _playingInterstitial, so closing adds no second outcome; closing without a reward
        // reports failure.
        if (_playingInterstitial != null)
        {
            completeVideoPlay(false);
        }
    }
    
    private void onExpiring(InterstitialAd ad)
    {
        if (ad != null)
        {
            string currentZone = ad.ZoneId;
            if (_loadedAds.ContainsKey(currentZone))
            {
                InterstitialAd currentAd = _loadedAds[currentZone];
                // The id check keeps an expiry for an older, already replaced ad from removing the
                // newer one.
                if (currentAd != null && currentAd.Id == ad.Id)
                {
                    _loadedAds.Remove(currentZone);
                    requestAd(currentZone);
                }
            }
        }
    }

    // Ping AdColony servers for the requested ad
    private void requestAd(string zoneId)
    {
        Log.Debug(this, "Requesting ad in zone: " + zoneId);
        AdOptions adOptions = new AdOptions();
        adOptions.ShowPrePopup = false;
        adOptions.ShowPostPopup = false;
        Ads.RequestInterstitialAd(zoneId, adOptions);
    }
    
    //----------------------------------------------
    // 
    // Private Methods
    // 
    //----------------------------------------------
	
	//This method throws a completion and is called from the following: Ads.OnClosed, Ads.OnRewardGranted
	private void completeVideoPlay(bool wasSuccessful)
	{
        // Drops the ad that was shown and requests a fresh one for its zone; when no ad was
        // opened, as in PlayRewardedVideo's fallback, only the outcome event fires.
        if (_playingInterstitial != null)
        {
            string zoneId = _playingInterstitial.ZoneId;
            if (_loadedAds.ContainsKey(zoneId))
            {
                _loadedAds.Remove(zoneId);
            }
            requestAd(zoneId);
            _playingInterstitial = null;
        }
        
        if (wasSuccessful)
        {
            RewardedVideoSucceededEvent.Invoke();
        }
        else
        {
            RewardedVideoFailedEvent.Invoke();
        }
	}

    private string videoAdReasonToPlacementZone(AdPlacement placement)
    {
        string adZone;
        switch (placement)
        {
            case AdPlacement.Lives:
                adZone = _outOfLivesVideoZone;
                break;

            case AdPlacement.Moves:
                adZone = _outOfMovesVideoZone;
                break;

            case AdPlacement.Pregame:
                adZone = _pregameVideoZone;
                break;

            // Any other placement, such as None, falls back to the moves zone.
            default:
                adZone = _outOfMovesVideoZone;
                Log.Info(this, 
                    "Failed to play Adcolony interstitial video. No video was available. zoneStatus = '" + adZone + "'");
                break;
        }

        return adZone;
    }
}
