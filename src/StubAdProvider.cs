/// <summary>
/// Takes the place of a real ad provider where ads are unavailable: configuring only logs, no video
/// is ever playable, and a play request raises the failure event at once, inside the call, so
/// callers still receive an outcome.
/// </summary>
public class StubAdProvider : IAdProvider
{
    private readonly LANVANIAEvent _rewardedVideoPlaySucceededEvent = new LANVANIAEvent();
    private readonly LANVANIAEvent _rewardedVideoPlayFailedEvent = new LANVANIAEvent();

    public LANVANIAEvent RewardedVideoSucceededEvent { get { return _rewardedVideoPlaySucceededEvent; } }

    public LANVANIAEvent RewardedVideoFailedEvent { get { return _rewardedVideoPlayFailedEvent; } }

    public string Name { get { return string.Empty; } }

    public void Configure()
    {
        Log.Info(this, "Ads not supported on this platform.");
    }

    public bool CanPlayRewardedVideo(AdPlacement placement)
    {
        return false;
    }

    public void PlayRewardedVideo(AdPlacement placement)
    {
        RewardedVideoFailedEvent.Invoke();
    }
}
