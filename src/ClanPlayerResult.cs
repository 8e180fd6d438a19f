/// <summary>
/// Result of a clan player action; error holds the ClanError when it failed.
/// </summary>
public class ClanPlayerResult

{
	public readonly ClanError? error;

	public ClanPlayerResult(ClanError? error = null)
	{
		this.error = error;
	}
}
