/*
 * Connects the game to the Adjust SDK as its attribution provider on Android. Init creates a
 * GameObject that hosts the SDK component and builds the SDK config from the Google entry of the
 * Adjust settings in GameConfig. It then adds session callback parameters and starts the SDK.
 * FireEvent turns an attribution event type into a configured event token and tracks it; an empty
 * token means nothing is sent. The SDK delegates only write log lines. OnDestroy removes the host
 * object that Init created.
 */
using System;
using com.adjust.sdk;
using UnityEngine;


public class AdjustAttributionProvider : MonoBehaviour, IAttributionProvider
{
    private const string APPLICATION_CD = "application_cd";

    private GameObject _sdkGameObject;


    /// <summary>
    /// Reads GameConfig.instance on every access, so the app token and every event token come from
    /// the Google Adjust entry as it stands when read.
    /// </summary>
    public AdjustPlatformConfig Platform { get { return GameConfig.instance.Adjust.Google; } }


    /// <summary>
    /// Asks the Google Play Services advertising id client for the id, using JNI calls on the
    /// current Unity activity. The result is an empty string if the id is null or any Java call
    /// throws; an exception is logged as a warning instead of being passed on.
    /// </summary>
    public string AdvertiserId
    {
        get
        {
            string advertiserId = string.Empty;

            try
            {
                var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                if (unityPlayer != null)
                {
                    var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                    var customizationPlayer = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
                    if (customizationPlayer != null)
                    {
                        AndroidJavaObject gaidInfo = customizationPlayer.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", activity);
                        if (gaidInfo != null && gaidInfo.Call<string>("getId") != null)
                        {
                            advertiserId = gaidInfo.Call<string>("getId").ToString();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(this, e.ToString());
            }

            Log.Debug(this, "Attribution provider advertiser id: " + advertiserId);
            return advertiserId;
        }
    }

    void OnDestroy()
    {
        if (_sdkGameObject != null)
        {
            GameObject.Destroy(_sdkGameObject);
        }
    }


    public void Init()
    {
        // The SDK component needs a host GameObject. It is created before the config is built, and
        // OnDestroy destroys it.
        _sdkGameObject = new GameObject("Adjust");
        _sdkGameObject.AddComponent<Adjust>();

        string appToken = Platform.AppToken;
        var environment = getEnvironment();
        Log.Info(null, "Adjust appToken: " + appToken);

        var configAdjust = new AdjustConfig(appToken, environment);
        configAdjust.setSendInBackground(true);
        configAdjust.setLaunchDeferredDeeplink(true);

        configAdjust.setEventSuccessDelegate(onEventSuccess);
        configAdjust.setEventFailureDelegate(onEventFailure);
        configAdjust.setSessionSuccessDelegate(onSessionSuccess);
        configAdjust.setSessionFailureDelegate(onSessionFailure);
        configAdjust.setDeferredDeeplinkDelegate(onDeferredDeeplink);
        configAdjust.setAttributionChangedDelegate(onAttributionChanged);

        // Verbose SDK output goes to the game's debug log only in the Sandbox environment.
        if (environment == AdjustEnvironment.Sandbox)
        {
            configAdjust.setLogLevel(AdjustLogLevel.Verbose);
            configAdjust.setLogDelegate(AdjustLogCallback);
        }

        // These parameters are added before Adjust.start, so they are in place for the first
        // session the SDK reports.
        Adjust.addSessionCallbackParameter(APPLICATION_CD, ServiceManager.M3AClient.AppId);
        Adjust.addSessionCallbackParameter("judi", gs.judi.JudiManager.GetJUDI()); 

        var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        if (unityPlayer != null)
        {
            var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            var contentResolver = activity.Call<AndroidJavaObject>("getContentResolver");
            var secure = new AndroidJavaClass("android.provider.Settings$Secure");

            // The Android id is read from Settings.Secure through the activity's content resolver
            // and sent as another session parameter.
            Adjust.addSessionCallbackParameter("jc_android_id", secure.CallStatic<string>("getString", contentResolver, "android_id"));
        }

        // Start comes last, after the delegates, log settings and callback parameters are all set.
        Adjust.start(configAdjust);

        Log.Info(this, "Adjust started, {0} environment", environment.ToString());
    }

    private static void AdjustLogCallback(string msg)
    {
        Log.Debug(null, msg);
    }

    /// <summary>
    /// Sends nothing when toEventId returns an empty string. That happens when the type has no
    /// mapping, which toEventId has already logged, or when the configured token is empty, which is
    /// not logged.
    /// </summary>
    public void FireEvent(AttributionEventType eventType)
    {
        string eventId = toEventId(eventType);

        if (!string.IsNullOrEmpty(eventId))
        {
            AdjustEvent adjustEvent = new AdjustEvent(eventId);
            Adjust.trackEvent(adjustEvent);
            Log.Debug(this, string.Format("Firing event {0}, configured to zone {1}", eventType.ToString(), eventId));
        }
    }

    private void onEventSuccess(AdjustEventSuccess result)
    {
        Log.Debug(this, "Adjust event success.");
    }

    private void onEventFailure(AdjustEventFailure result)
    {
        Log.Debug(this, "Adjust event failure.");
    }

    private void onSessionSuccess(AdjustSessionSuccess result)
    {
        Log.Debug(this, "Adjust session success.");
    }

    private void onSessionFailure(AdjustSessionFailure result)
    {
        Log.Debug(this, "Adjust session failure.");
    }

    private void onDeferredDeeplink(string result)
    {
        Log.Debug(this, "Adjust session failure.");
    }

    private void onAttributionChanged(AdjustAttribution result)
    {
        Log.Debug(this, "Adjust attribution changed.");
    }

    
    /// <summary>
    /// Always returns Production, which decides the SDK environment and whether the Sandbox logging
    /// branch in Init runs.
    /// </summary>
    private AdjustEnvironment getEnvironment()
    {
        AdjustEnvironment env = AdjustEnvironment.Production;

        return env;
    }

    /// <summary>
    /// Maps Sale, Signup, Signup_2 and Social to their Platform tokens. Any other type logs a
    /// warning and gives an empty string.
    /// </summary>
    private string toEventId(AttributionEventType eventType)
    {
        string attributionEventId = string.Empty;
        switch (eventType)
        {
            case (AttributionEventType.Sale):
                attributionEventId = Platform.SaleToken;
                break;
            case (AttributionEventType.Signup):
                attributionEventId = Platform.SignupToken;
                break;
            case (AttributionEventType.Signup_2):
                attributionEventId = Platform.Signup2Token;
                break;
            case (AttributionEventType.Social):
                attributionEventId = Platform.SocialToken;
                break;
            default:
                Log.Warning(this, "Attribution event has no Adjust id: " + eventType);
                attributionEventId = string.Empty;
                break;
        }

        return attributionEventId;
    }

}
