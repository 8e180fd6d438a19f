/*
 * Maps each ClanRegion to its localization key and returns the text Localizer.Key gives for that
 * key.
 */
using UnityEngine;

public static class ClanRegionExtension {

	public static string GetLocalizedString(this ClanRegion region)
	{
		string key = null;
		
		switch (region) 
		{
		case ClanRegion.International:
			key = "clan_region_intl";
			break;
		case ClanRegion.NorthAmerica:
			key = "clan_region_north_america";
			break;
		case ClanRegion.SouthAmerica:
			key = "clan_region_south_america";
			break;
		case ClanRegion.Africa:
			key = "clan_region_africa";
			break;
		case ClanRegion.Asia:
			key = "clan_region_asia";
			break;
		case ClanRegion.Europe:
			key = "clan_region_europe";
			break;
		case ClanRegion.Oceania:
			key = "clan_region_oceania";
			break;
		default:
			
			// An unmapped region logs this error and reaches Localizer.Key with a null key, so a
			// new ClanRegion member needs its own case above.
			Log.Error(typeof(ClanRegionExtension), "Missing Clan Region localization mapping!");
			
			break;
		}
		
		return Localizer.Key(key);
	}

}
