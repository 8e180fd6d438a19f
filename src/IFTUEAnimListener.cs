/// <summary>
/// Receives a callback when an FTUE animation clip starts.
/// </summary>
public interface IFTUEAnimListener
{
	void OnClipStarted(FTUEAnimClip clip);
}
