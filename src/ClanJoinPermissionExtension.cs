/*
 * Maps a clan join permission to its localization key and returns the text from Localizer.Key. Any
 * other value logs an error and passes a null key on to Localizer.Key.
 */
using UnityEngine;
using gs;
using LitJson;

public static class ClanJoinPermissionExtension
{
    public static string GetLocalizedString(this ClanJoinPermission perms)
    {
        string val = null;
        switch (perms)
        {
            case ClanJoinPermission.Public:
                {
                    val = "clan_permission_public";
                    break;
                }
            case ClanJoinPermission.Protected:
                {
                    val = "clan_permission_protected";
                    break;
                }
            default:
                Log.Error(typeof(ClanJoinPermissionExtension), "Missing Clan Join Permission localization mapping!");
                break;
        }
        return Localizer.Key(val);
    }
}
