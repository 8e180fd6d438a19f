// Stand-in for the Facebook SDK's sign-in and sharing (Facebook.Unity.FB): no one is ever signed in, and a sign-in or a share reports failure.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsLoggedIn
        {
            get { return false; }
        }

        public static void LogIn(IEnumerable<string> permissions, Action<bool> callback)
        {
            callback(false);
        }

        public static void LogOut()
        {
        }

        public static void FeedShare(string story, Action<bool> callback)
        {
            callback(false);
        }
    }
}
