/*
 * Maps each ClanRank to its localization key and returns Localizer.Key's text for that key; an
 * unmapped rank logs an error and passes a null key on.
 */
using UnityEngine;

public static class ClanRankExtension
{

	public static string GetLocalizedString(this ClanRank rank)
	{
		string key = null;

		switch (rank) 
		{
		case ClanRank.Leader:
			key = "clan_rank_leader";
			break;
		case ClanRank.Master:
			key = "clan_rank_master";
			break;
		case ClanRank.Admin:
			key = "clan_rank_admin";
			break;
		case ClanRank.Member:
			key = "clan_rank_member";
			break;
		case ClanRank.Recruit:
			key = "clan_rank_recruit";
			break;
		default:

			Log.Error(typeof(ClanRankExtension), "Missing Clan Rank localization mapping!");

			break;
		}

		return Localizer.Key(key);
	}

}
