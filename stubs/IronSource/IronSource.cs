// Stand-in for the IronSource ad mediation SDK (IronSource, IronSourceEvents and their types): no ad is ever ready.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSource
{
    public static readonly IronSource Agent = new IronSource();

    public static string pluginVersion() { return "stand-in"; }

    public void init(string appKey, params string[] adUnits) { }
    public void reportAppStarted() { }
    public void onApplicationPause(bool isPaused) { }
    /// <summary>
    /// Always empty in this stub, where the SDK returns the device's advertising id.
    /// </summary>
    public string getAdvertiserId() { return string.Empty; }
    public void setUserId(string userId) { }
    public void loadInterstitial() { }
    /// <summary>
    /// Always false in this stub, where the SDK reports whether an interstitial has loaded;
    /// loadInterstitial above loads nothing.
    /// </summary>
    public bool isInterstitialReady() { return false; }
    public bool isInterstitialPlacementCapped(string placement) { return false; }
    /// <summary>
    /// Always false in this stub, where the SDK reports whether a rewarded video can be shown.
    /// </summary>
    public bool isRewardedVideoAvailable() { return false; }
    public bool isRewardedVideoPlacementCapped(string placement) { return false; }

    /// <summary>
    /// This stub only raises the show-failed event, and the SDK would show the loaded ad.
    /// </summary>
    public void showInterstitial(string placement)
    {
        IronSourceEvents.onInterstitialAdShowFailedEvent?.Invoke(new IronSourceError(509, "No ads to show"));
    }

    public void showRewardedVideo(string placement)
    {
        IronSourceEvents.onRewardedVideoAdShowFailedEvent?.Invoke(new IronSourceError(509, "No ads to show"));
    }
}

public class IronSourceConfig
{
    public static readonly IronSourceConfig Instance = new IronSourceConfig();

    public void setClientSideCallbacks(bool value) { }
}

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
}

public class IronSourceError
{
    readonly int _code;
    readonly string _description;

    public IronSourceError(int code, string description)
    {
        _code = code;
        _description = description;
    }

    public int getCode() { return _code; }
    public string getDescription() { return _description; }
}

public class IronSourcePlacement
{
    public int getRewardAmount() { return 0; }
    public string getRewardName() { return string.Empty; }
}

/// <summary>The SDK's callback host; its events are raised only by the calls above.</summary>
public class IronSourceEvents : MonoBehaviour
{
    public static Action onInterstitialAdReadyEvent;
    public static Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static Action onInterstitialAdShowSucceededEvent;
    public static Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static Action onInterstitialAdClickedEvent;
    public static Action onInterstitialAdOpenedEvent;
    public static Action onInterstitialAdClosedEvent;
    public static Action onOfferwallClosedEvent;
    public static Action onOfferwallOpenedEvent;
    public static Action<IronSourceError> onOfferwallShowFailedEvent;
    public static Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
    public static Action<IronSourceError> onGetOfferwallCreditsFailedEvent;
    public static Action<bool> onOfferwallAvailableEvent;
    public static Action onRewardedVideoAdOpenedEvent;
    public static Action onRewardedVideoAdClosedEvent;
    public static Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static Action onRewardedVideoAdStartedEvent;
    public static Action onRewardedVideoAdEndedEvent;
    public static Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
}
