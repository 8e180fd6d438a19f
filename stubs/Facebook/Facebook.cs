// Stand-in for the parts of the Facebook SDK the game calls (Facebook.MiniJSON.Json, Facebook.Unity.Utilities, LoginResult keys, Settings.FacebookSettings).
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return JsonSerializer.Serialize(obj);
        }
    }
}

namespace Facebook.Unity
{
    public static class Utilities
    {
        /// <summary>Whole seconds since 1970-01-01 UTC.</summary>
        public static long TotalSeconds(DateTime dateTime)
        {
            return (long)(dateTime.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds;
        }
    }

    /// <summary>Only the key names an access token is written with.</summary>
    public class LoginResult
    {
        public const string UserIdKey = "user_id";
        public const string ExpirationTimestampKey = "expiration_timestamp";
        public const string PermissionsKey = "permissions";
        public const string AccessTokenKey = "access_token";
    }
}

namespace Facebook.Unity.Settings
{
    public static class FacebookSettings
    {
        public static int SelectedAppIndex { get; set; }
        public static List<string> AppIds { get; } = new List<string>();
    }
}
