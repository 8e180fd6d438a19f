/// <summary>
/// Stands in where AdColony is off. Every call only logs, registered handlers are discarded so no
/// completion event ever fires, and both availability and play return false.
/// </summary>
public class StubAdcolonyWrapper : IAdcolonyWrapper
{
    public void RegisterVideoComplete(AdcolonyVideoReason reason, LANVANIAEvent<bool>.EventHandler onVideoComplete)
    {
        Log.Warning(this, "Adcolony not supported on this platform.");
    }

    public void Configure()
    {
        Log.Info(this, "Adcolony not supported on this platform.");
    }

    public bool CanPlayVideo(AdcolonyVideoReason reason)
    {
        bool canPlayVideo = false;
        Log.Info(this, "Adcolony not supported on this platform.");
        return canPlayVideo;
    }

    public bool PlayVideo(AdcolonyVideoReason reason)
    {
        bool playedVideoResult = false;
        Log.Info(this, "Adcolony not supported on this platform.");
        return playedVideoResult;
    }
}
