/*
 * Search outcome: either the found clans or a ClanError, with the other field left at null.
 */
using System.Collections.Generic;

public class ClanSearchResult
{
	public readonly List<ClanModel> clans;
	public readonly ClanError? error;

	public ClanSearchResult(List<ClanModel> clans)
	{
		this.clans = clans;
	}

	public ClanSearchResult(ClanError error)
	{
		this.error = error;
	}
}
