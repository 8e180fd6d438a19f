
/// <summary>
/// Contract for a rewarded-video ad provider. Playing returns nothing, so the outcome arrives
/// through separate succeeded and failed events.
/// </summary>
public interface IAdProvider
{
    string Name { get; }
    LANVANIAEvent RewardedVideoSucceededEvent { get; }
    LANVANIAEvent RewardedVideoFailedEvent { get; }

    void Configure();

    bool CanPlayRewardedVideo(AdPlacement placement);

    void PlayRewardedVideo(AdPlacement placement);
};
