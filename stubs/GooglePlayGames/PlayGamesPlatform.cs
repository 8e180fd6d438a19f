// Stand-in for the Google Play games services plugin (GooglePlayGames.PlayGamesPlatform): never signed in.
using System;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; private set; }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null)
                Instance = new PlayGamesPlatform();
            return Instance;
        }

        /// <summary>Sign-in fails: there is no account here.</summary>
        public void Authenticate(Action<bool, string> callback)
        {
            callback?.Invoke(false, "not signed in");
        }

        public void SignOut() { }

        public void UnlockAchievement(string achievementId, Action<bool> callback)
        {
            callback?.Invoke(false);
        }

        public void SetStepsAtLeast(string achievementId, int steps, Action<bool> callback)
        {
            callback?.Invoke(false);
        }
    }
}
