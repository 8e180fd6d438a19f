// Stand-in for the AdColony ads SDK: the legacy statics (AdColony.Configure, IsVideoAvailable...) and the Ads API (AdColony.Ads and its types, nested here so that both forms resolve); no ad is ever ready.
using System;
using System.Collections.Generic;

public static class AdColony
{
    public static Action<bool> OnVideoFinished;

    public static void Configure(string appVersion, string appId, string[] zoneIds) { }
    public static bool IsVideoAvailable(string zoneId) { return false; }
    public static bool ShowVideoAd(string zoneId) { return false; }
    public static string StatusForZone(string zoneId) { return "off"; }

    public static class Ads
    {
        public static Action<List<Zone>> OnConfigurationCompleted;
        public static Action<InterstitialAd> OnRequestInterstitial;
        public static Action OnRequestInterstitialFailed;
        public static Action<InterstitialAd> OnOpened;
        public static Action<string, bool, string, int> OnRewardGranted;
        public static Action<InterstitialAd> OnClosed;
        public static Action<InterstitialAd> OnExpiring;

        /// <summary>Configuration completes at once, with every zone.</summary>
        public static void Configure(string appId, AppOptions options, params string[] zoneIds)
        {
            var zones = new List<Zone>();
            foreach (string id in zoneIds)
                zones.Add(new Zone { Identifier = id });
            OnConfigurationCompleted?.Invoke(zones);
        }

        /// <summary>No ad to fill the request.</summary>
        public static void RequestInterstitialAd(string zoneId, AdOptions adOptions)
        {
            OnRequestInterstitialFailed?.Invoke();
        }

        public static void ShowAd(InterstitialAd ad) { }
    }

    public class Zone
    {
        public string Identifier;
    }

    public class InterstitialAd
    {
        public string Id;
        public string ZoneId;
    }

    public class AppOptions
    {
        public string UserId;
        public AdOrientationType AdOrientation;
        public UserMetadata Metadata;
    }

    public class AdOptions
    {
        public bool ShowPrePopup;
        public bool ShowPostPopup;
    }

    public enum AdOrientationType
    {
        AdColonyOrientationAll
    }

    public class UserMetadata { }
}
