
/// <summary>
/// Carries either a clan model or an error from a clan create or change; each constructor sets only
/// one of the two.
/// </summary>
public class ClanUpdateResult
{
	public readonly ClanModel model;
	public readonly ClanError? error;
	
	public ClanUpdateResult(ClanError? error)
	{
		this.error = error;
	}
	
	public ClanUpdateResult(ClanModel model)
	{
		this.model = model;
	}
}
