/// <summary>
/// Rewarded videos for a reason (lives or moves): checked, played, and their completion reported to
/// the handlers registered for that reason.
/// </summary>
public interface IAdcolonyWrapper
{
	void Configure();

	bool CanPlayVideo(AdcolonyVideoReason reason);

	/// <summary>
	/// True when a video started; the completion arrives later through RegisterVideoComplete.
	/// </summary>
	bool PlayVideo(AdcolonyVideoReason reason);

	void RegisterVideoComplete(AdcolonyVideoReason reason, LANVANIAEvent<bool>.EventHandler onVideoComplete);
}
