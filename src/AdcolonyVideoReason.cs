/// <summary>
/// Why a rewarded video is played. None means no video is playing.
/// </summary>
public enum AdcolonyVideoReason
{
	None,
	Lives,
	Moves
}
