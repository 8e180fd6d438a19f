// Stand-in for the Unity engine (UnityEngine.Social, UnityEngine.SocialPlatforms): no platform is signed in and no achievement is known.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }

    public interface IAchievement
    {
        string id { get; }
        bool completed { get; }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        private class LocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
        }

        public static ILocalUser localUser { get; } = new LocalUser();

        public static void ShowAchievementsUI() { }
        public static void LoadAchievements(Action<IAchievement[]> callback) { callback(new IAchievement[0]); }
    }
}
