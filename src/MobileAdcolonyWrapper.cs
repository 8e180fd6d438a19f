/// <summary>
/// Drives the AdColony SDK for two video zones, one for out-of-lives and one for out-of-moves, with
/// store-specific settings passed in by subclasses. Configure hooks the SDK's single video-finished
/// callback and registers both zones. PlayVideo checks availability, shows the zone's ad and, if it
/// started, remembers which reason is playing. When the SDK reports the finish, OnVideoFinished
/// uses that remembered reason to pick which completion event to raise and then clears it, so only
/// one playing video is tracked at a time.
/// </summary>
public abstract class MobileAdcolonyWrapper : IAdcolonyWrapper
{
    private readonly string _appVersion;
    private readonly string _appId;
    private readonly string _outOfLivesVideoZone;
    private readonly string _outOfMovesVideoZone;

    /// <summary>
    /// Reason of the video the SDK is showing; set only when ShowVideoAd returns true, and reset to
    /// None after each finish callback.
    /// </summary>
    private AdcolonyVideoReason _currentVideoPlayReason;
    /// <summary>
    /// One event per reason lets the service attach separate handlers, even though the SDK has a
    /// single finish callback.
    /// </summary>
    private readonly LANVANIAEvent<bool> _livesVideoComplete = new LANVANIAEvent<bool>();
    private readonly LANVANIAEvent<bool> _movesVideoComplete = new LANVANIAEvent<bool>();

    public MobileAdcolonyWrapper(string appVersion, string appId, string outOfLivesVideoZone, string outOfMovesVideoZone)
    {
        _appVersion = appVersion;
        _appId = appId;
        _outOfLivesVideoZone = outOfLivesVideoZone;
        _outOfMovesVideoZone = outOfMovesVideoZone;
    }

    public void RegisterVideoComplete(AdcolonyVideoReason reason, LANVANIAEvent<bool>.EventHandler onVideoComplete)
    {
        switch (reason)
        {
            case AdcolonyVideoReason.Lives:
                _livesVideoComplete.Register(onVideoComplete);
                break;

            case AdcolonyVideoReason.Moves:
                _movesVideoComplete.Register(onVideoComplete);
                break;

            // Other reasons are logged and the handler is dropped, so it is never called.
            default:
                Log.Warning(this, "Playing Adcolony videos for '" + reason.ToString() + "' is not supported for this platform.");
                break;
        }
    }

    public void Configure()
    {
        // The handler is assigned before Configure, so it is already in place when the SDK starts
        // with both zones.
        AdColony.OnVideoFinished = OnVideoFinished;
        AdColony.Configure(_appVersion, _appId, new string[]{_outOfLivesVideoZone, _outOfMovesVideoZone});
        Log.Info(this, "Adcolony initialized.");
    }

    public bool CanPlayVideo(AdcolonyVideoReason reason)
    {
        bool canPlayVideo = false;
        switch (reason)
        {
            case AdcolonyVideoReason.Lives:
                string livesZone = _outOfLivesVideoZone;
                canPlayVideo = AdColony.IsVideoAvailable(livesZone);
                break;
                
              case AdcolonyVideoReason.Moves:
                string movesZone = _outOfMovesVideoZone;
                canPlayVideo = AdColony.IsVideoAvailable(movesZone);
                break;

            // Unsupported reasons report false without querying the SDK.
            default:
                Log.Warning(this, "Playing Adcolony videos for '" + reason.ToString() + "' is not supported for this platform.");
                break;
        }
        return canPlayVideo;
    }

    public bool PlayVideo( AdcolonyVideoReason reason )
    {
        bool playedVideoResult = false;

        switch (reason)
        {
            case AdcolonyVideoReason.Lives:
                bool canPlayLivesVideo = CanPlayVideo(AdcolonyVideoReason.Lives);
                if (canPlayLivesVideo)
                {
                    Log.Info(this, "Beginning to play an Adcolony interstitial video.");
                    playedVideoResult = AdColony.ShowVideoAd(_outOfLivesVideoZone);
                    // The reason is stored only for a video that started, so a failed show does
                    // not route any later finish callback to the Lives handlers.
                    if(playedVideoResult)
                    {
                        _currentVideoPlayReason = AdcolonyVideoReason.Lives;
                    }
                }
                else
                {
                    // When no video is available, the zone status is read only to be logged.
                    string zoneStatus = AdColony.StatusForZone(_outOfLivesVideoZone);
                    Log.Info(this, "Failed to play Adcolony interstitial video. No video was available. zoneStatus = '" + zoneStatus + "'");
                }
                break;

            case AdcolonyVideoReason.Moves:
                bool canPlayMovesVideo = CanPlayVideo(AdcolonyVideoReason.Moves);
                if (canPlayMovesVideo)
                {
                    Log.Info(this, "Beginning to play an Adcolony interstitial video.");
                    playedVideoResult = AdColony.ShowVideoAd(_outOfMovesVideoZone);
                    if(playedVideoResult)
                    {
                        _currentVideoPlayReason = AdcolonyVideoReason.Moves;
                    }
                }
                else
                {
                    string zoneStatus = AdColony.StatusForZone(_outOfMovesVideoZone);
                    Log.Info(this, "Failed to play Adcolony interstitial video. No video was available. zoneStatus = '" + zoneStatus + "'");
                }
                break;

            default:
                Log.Warning(this, "Playing Adcolony videos for '" + reason.ToString() + "' is not supported for this platform.");
                break;
        }

        return playedVideoResult;
    }

    private void OnVideoFinished(bool adWasShown)
    {
        if (adWasShown)
        {
            Log.Info(this, "Adcolony interstitial video finished playing. The ad reported as shown.");
        }
        else
        {
            Log.Info(this, "Adcolony interstitial video failed to play.");
        }

        // A finish while the recorded reason is None, as after a second finish for one play, only
        // logs a warning.
        switch (_currentVideoPlayReason)
        {
            case AdcolonyVideoReason.Lives:
                _livesVideoComplete.Invoke(adWasShown);
                break;

            case AdcolonyVideoReason.Moves:
                _movesVideoComplete.Invoke(adWasShown);
                break;

            default:
                Log.Warning(this, "There isn't a video complete callback for '" + _currentVideoPlayReason.ToString() + "'. Sounds like the video wasn't setup correctly, or multiple videos are being played at once.");
                break;
        }

        // Clearing the reason matches each play to at most one completion event.
        _currentVideoPlayReason = AdcolonyVideoReason.None;
    }
}
