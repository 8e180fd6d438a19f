/*
 * Adapts the IronSource SDK to IAdProvider: it maps ad placements to IronSource placement names,
 * and turns SDK callbacks into the provider's success and failure events. Configure initialises
 * the agent and creates a GameObject hosting IronSourceEvents, then subscribes every handler;
 * OnDestroy unsubscribes them only if that object exists. Rewarded video completion is reported
 * once per play, using a flag set when a video is shown and cleared when a result is raised.
 * Offerwall and most other callbacks only log.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Object = UnityEngine.Object;

public class IronSourceAdProvider : MonoBehaviour, IAdProvider
{
    /// <summary>
    /// Placement names passed to the show calls and to the capping checks; placementToZone picks
    /// one per AdPlacement.
    /// </summary>
    private const String ZONE_OUT_OF_LIVES = "OOL";
    private const String ZONE_OUT_OF_MOVES = "OOM";
    private const String ZONE_PREGAME = "Pregame_Booster";

    /// <summary>
    /// Second log channel: logDebug and logError write to both Log and this logger.
    /// </summary>
    private static readonly gs.log.Logger _logger = gs.LoggerFactory.GetLogger("adops.video");

    /// <summary>
    /// Hosts the IronSourceEvents component; being non-null is what tells OnDestroy that Configure
    /// ran and handlers were subscribed.
    /// </summary>
    private GameObject _eventGameObject;
    /// <summary>
    /// True from PlayRewardedVideo until a result is raised, so a close after a reward or a show
    /// failure does not report a second result.
    /// </summary>
    private bool _isRewardedVideoOpen;

    private LANVANIAEvent _interstitialSucceededEvent = new LANVANIAEvent();
    private LANVANIAEvent _interstitialFailedEvent = new LANVANIAEvent();

    private LANVANIAEvent _RewardedVideoSucceededEvent = new LANVANIAEvent();
    private LANVANIAEvent _RewardedVideoFailedEvent = new LANVANIAEvent();

    public LANVANIAEvent InterstitialSucceededEvent { get { return _interstitialSucceededEvent; } }

    public LANVANIAEvent InterstitialFailedEvent { get { return _interstitialFailedEvent; } }

    public LANVANIAEvent RewardedVideoSucceededEvent { get { return _RewardedVideoSucceededEvent; } }

    public LANVANIAEvent RewardedVideoFailedEvent { get { return _RewardedVideoFailedEvent; } }

    // this method is called when the application is paused or the home button is pressed
    void OnApplicationPause(bool isPaused)
    {
        // Forwards the pause state so the SDK can suspend and resume with the app.
        IronSource.Agent.onApplicationPause(isPaused);
    }
    
    void OnDestroy()
    {
        // Handlers are removed from the static events before the host object goes; otherwise the
        // events would keep calling into this destroyed component.
        if (_eventGameObject != null)
        {
            IronSourceEvents.onInterstitialAdReadyEvent -= this.onInterstitialAdReady;
            IronSourceEvents.onInterstitialAdLoadFailedEvent -= this.onInterstitialAdLoadFailed;
            IronSourceEvents.onInterstitialAdShowSucceededEvent -= this.onInterstitialAdShowSucceeded;
            IronSourceEvents.onInterstitialAdShowFailedEvent -= this.onInterstitialAdShowFail;
            IronSourceEvents.onInterstitialAdClickedEvent -= this.onInterstitialAdClicked;
            IronSourceEvents.onInterstitialAdOpenedEvent -= this.onInterstitialAdOpened;
            IronSourceEvents.onInterstitialAdClosedEvent -= this.onInterstitialAdClosed;

            // Add offerwall
            IronSourceEvents.onOfferwallClosedEvent -= this.onOfferwallClosed;
            IronSourceEvents.onOfferwallOpenedEvent -= this.onOfferwallOpened;
            IronSourceEvents.onOfferwallShowFailedEvent -= this.onOfferwallShowFailed;
            IronSourceEvents.onOfferwallAdCreditedEvent -= this.onOfferwallAdCredited;
            IronSourceEvents.onGetOfferwallCreditsFailedEvent -= this.onGetOfferwallCreditsFailed;
            IronSourceEvents.onOfferwallAvailableEvent -= this.onOfferwallAvailable;

            // Rewarded Video
            IronSourceEvents.onRewardedVideoAdOpenedEvent -= this.onRewardedVideoAdOpened;
            IronSourceEvents.onRewardedVideoAdClosedEvent -= this.onRewardedVideoAdClosed;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= this.onRewardedVideoAvailabilityChanged;
            IronSourceEvents.onRewardedVideoAdStartedEvent -= this.onRewardedVideoAdStarted;
            IronSourceEvents.onRewardedVideoAdEndedEvent -= this.onRewardedVideoAdEnded;
            IronSourceEvents.onRewardedVideoAdRewardedEvent -= this.onRewardedVideoAdRewarded;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent -= this.onRewardedVideoAdShowFailed;

            Destroy(_eventGameObject);
            _eventGameObject = null;
        }
    }

	public string Name
	{
		get{ return "IronSource"; }
    }

	public void Configure()
	{
		IronSource.Agent.reportAppStarted();
		
		// Client-side callbacks are switched on before init, so reward results arrive through the
		// events subscribed below.
		IronSourceConfig.Instance.setClientSideCallbacks(true);

        Log.Info(this, string.Format("Initializing IronSource Ad Mediation, plugin version {0}", IronSource.pluginVersion()));

        String advertiserId = IronSource.Agent.getAdvertiserId();
        
        Log.Info(this, "IronSource.Agent.getAdvertiserId : " + advertiserId);
        
        var clientId = ServiceManager.M3AClient.ClientId;
        // The user id is set before init, and is the client id of the game service client.
        IronSource.Agent.setUserId(clientId);

        String appKey = GameConfig.instance.IronSource.AppKeyAndroid;
        // Only the rewarded-video unit is initialised, using the Android app key.
        IronSource.Agent.init(appKey, IronSourceAdUnits.REWARDED_VIDEO);

        // Configure is meant to run once: a second call would create another host object and
        // subscribe every handler again, so each callback would fire twice.
        _eventGameObject = new GameObject();
        _eventGameObject.AddComponent<IronSourceEvents>();

        IronSourceEvents.onInterstitialAdReadyEvent += this.onInterstitialAdReady;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += this.onInterstitialAdLoadFailed;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += this.onInterstitialAdShowSucceeded;
        IronSourceEvents.onInterstitialAdShowFailedEvent += this.onInterstitialAdShowFail;
        IronSourceEvents.onInterstitialAdClickedEvent += this.onInterstitialAdClicked;
        IronSourceEvents.onInterstitialAdOpenedEvent += this.onInterstitialAdOpened;
        IronSourceEvents.onInterstitialAdClosedEvent += this.onInterstitialAdClosed;

        // Add OfferWall
        IronSourceEvents.onOfferwallClosedEvent += this.onOfferwallClosed;
        IronSourceEvents.onOfferwallOpenedEvent += this.onOfferwallOpened;
        IronSourceEvents.onOfferwallShowFailedEvent += this.onOfferwallShowFailed;
        IronSourceEvents.onOfferwallAdCreditedEvent += this.onOfferwallAdCredited;
        IronSourceEvents.onGetOfferwallCreditsFailedEvent += this.onGetOfferwallCreditsFailed;
        IronSourceEvents.onOfferwallAvailableEvent += this.onOfferwallAvailable;

        // Rewarded Video
        IronSourceEvents.onRewardedVideoAdOpenedEvent += this.onRewardedVideoAdOpened;
        IronSourceEvents.onRewardedVideoAdClosedEvent += this.onRewardedVideoAdClosed;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += this.onRewardedVideoAvailabilityChanged;
        IronSourceEvents.onRewardedVideoAdStartedEvent += this.onRewardedVideoAdStarted;
        IronSourceEvents.onRewardedVideoAdEndedEvent += this.onRewardedVideoAdEnded;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += this.onRewardedVideoAdRewarded;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += this.onRewardedVideoAdShowFailed;
    }

    public bool CanPlayInterstitial(AdPlacement placement)
    {
        var zone = placementToZone(placement);
        // Both conditions must hold: an ad has loaded and the placement has not reached its cap.
        return IronSource.Agent.isInterstitialReady()
            && !IronSource.Agent.isInterstitialPlacementCapped(zone);

    }

    public bool CanPlayRewardedVideo(AdPlacement placement)
    {
        var zone = placementToZone(placement);
        return IronSource.Agent.isRewardedVideoAvailable()
            && !IronSource.Agent.isRewardedVideoPlacementCapped(zone);
    }

    public void PlayInterstitial(AdPlacement placement)
    {
        var zone = placementToZone(placement);
        logDebug("PlayInterstitial: " + zone);
        IronSource.Agent.showInterstitial(zone);
    }

    public void PlayRewardedVideo(AdPlacement reason)
    {
        var zone = placementToZone(reason);

        logDebug("PlayRewardedVideo: " + zone);
        IronSource.Agent.showRewardedVideo(zone);
        // The flag is set after the show call, so every result handler, including the one for a
        // later close, sees the video as open.
        _isRewardedVideoOpen = true;
    }

    #region Interstitial callback handlers

    void onInterstitialAdClicked()
    {
        logDebug("onInterstitialAdClicked");
    }

    void onInterstitialAdShowFail(IronSourceError error)
    {
        logError(error);
        // A show failure raises InterstitialFailedEvent; load failures below are only logged.
        completeInterstitialPlay(false);
    }

    void onInterstitialAdShowSucceeded()
    {
        logDebug("onInterstitialAdShowSucceeded");
        completeInterstitialPlay(true);
    }

    void onInterstitialAdLoadFailed(IronSourceError error)
    {
        logError(error);
    }

    void onInterstitialAdReady()
    {
        logDebug("onInterstitialAdReady");
    }

    void onInterstitialAdClosed()
    {
        logDebug("onInterstitialAdClosed");
        // Closing starts loading the next interstitial, so one can be ready for a later placement.
        IronSource.Agent.loadInterstitial();
    }

    void onInterstitialAdOpened()
    {
        logDebug("onInterstitialAdOpened");
    }

    void onOfferwallAvailable(bool isAvailable)
    {
        logDebug("onOfferwallAvailable, value = " + isAvailable);
    }

    void onGetOfferwallCreditsFailed(IronSourceError error)
    {
        logError(error);
    }

    void onOfferwallAdCredited(Dictionary<string, object> dict)
    {
        // Both keys are read with the dictionary indexer, which throws KeyNotFoundException if
        // either is absent; the credits are only logged, not granted.
        int credits = Convert.ToInt32(dict["credits"]);
        int totalCredits = Convert.ToInt32(dict["totalCredits"]);

        logDebug(string.Format("onOfferwallAdCredited, current credits = {0} totalCredits = {1}", credits, totalCredits));
    }

    void onOfferwallShowFailed(IronSourceError error)
    {
        logError(error);
    }

    void onOfferwallOpened()
    {
        logDebug("onOfferwallOpened");
    }

    void onOfferwallClosed()
    {
        logDebug("onOfferwallClosed");
    }

    void onRewardedVideoAdShowFailed(IronSourceError error)
    {
        logError(error);
        completeRewardedVideoPlay(false);
    }

    void onRewardedVideoAdRewarded(IronSourcePlacement placement)
    {
        var amount = placement.getRewardAmount();
        var name = placement.getRewardName();
        logDebug(string.Format("onRewardedVideoAdRewarded, amount = {0} name = {1}", amount, name));
        // Any reward callback counts as success, whatever amount or name it carries.
        completeRewardedVideoPlay(true);
    }

    void onRewardedVideoAdEnded()
    {
        logDebug("onRewardedVideoAdEnded");
    }

    void onRewardedVideoAdStarted()
    {
        logDebug("onRewardedVideoAdStarted");
    }

    void onRewardedVideoAvailabilityChanged(bool isAvailable)
    {
        logDebug("onRewardedVideoAvailabilityChanged, value = " + isAvailable);
    }

    void onRewardedVideoAdClosed()
    {
        logDebug("onRewardedVideoAdClosed");
        // Closing while still marked open means no reward arrived, so the play is reported as a
        // failure; after a reward the flag is already false.
        if (_isRewardedVideoOpen)
        {
            completeRewardedVideoPlay(false);
        }
    }

    void onRewardedVideoAdOpened()
    {
        logDebug("onRewardedVideoAdOpened");
    }

    void completeInterstitialPlay(bool wasSuccessful)
    {
        if (wasSuccessful)
        {
            InterstitialSucceededEvent.Invoke();
        }
        else
        {
            InterstitialFailedEvent.Invoke();
        }
    }

    void completeRewardedVideoPlay(bool wasSuccessful)
    {
        if (wasSuccessful)
        {
            RewardedVideoSucceededEvent.Invoke();
        }
        else
        {
            RewardedVideoFailedEvent.Invoke();
        }

        // Cleared after the events are raised, so listeners still see the video as open.
        _isRewardedVideoOpen = false;
    }

    #endregion

    private void logError(IronSourceError error)
    {
        // A null error is ignored and nothing is logged.
        if (error != null)
        {
            Log.Debug(this, string.Format("IronSource error: {0}, description: {1}", error.getCode(), error.getDescription()));
            _logger.Error(string.Format("status:{0}, message:{1}",
                    error.getCode(), error.getDescription()));
        }
    }

    private void logDebug(string message)
    {
        Log.Debug(this, message);
        _logger.Debug(message);
    }

	private static string placementToZone(AdPlacement placement)
	{
		switch (placement)
		{
		case AdPlacement.Lives:
			return ZONE_OUT_OF_LIVES;
		case AdPlacement.Moves:
			return ZONE_OUT_OF_MOVES;
		case AdPlacement.Pregame:
			return ZONE_PREGAME;
		default:
			// Placements with no mapping give an empty string, which is then passed to the SDK as
			// the placement name.
			return string.Empty;
		}
	}
}
