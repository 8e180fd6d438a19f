/*
 * Bridges the game's own achievement records to Google Play Games. Init activates the platform
 * and, if a PlayerPrefs flag is set, starts a fresh sign-in. A successful authentication sets that
 * flag, loads the platform's achievement list into _achievementCompleted, then pushes progress
 * through UpdateAchievements. Each push sets incremental steps or unlocks finished achievements. A
 * confirmed completion collects the in-game reward if it is still pending and marks the id done,
 * so later passes skip it. SignOut clears the flag, so the next Init does not sign in
 * automatically.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GooglePlayGames;

public class GoogleAchievementService : MonoBehaviour , IPlatformAchievementService
{
    /// <summary>
    /// Completion state per in-game achievement id. It is filled from the platform list at sign-in
    /// and by completeAchievement, and UpdateAchievements uses it to skip finished ids.
    /// </summary>
    private readonly Dictionary<string, bool> _achievementCompleted = new Dictionary<string, bool>();
    private readonly LANVANIAEvent<bool> _signedInEvent = new LANVANIAEvent<bool>();

    public LANVANIAEvent<bool> SignedInEvent { get { return _signedInEvent; } }

    /// <summary>
    /// Reads Unity's Social local user, which PlayGamesPlatform.Activate makes the active social
    /// platform.
    /// </summary>
    public bool IsSignedIn { get { return UnityEngine.Social.localUser.authenticated; } }

    public void Init()
    {

        PlayGamesPlatform.Activate();

        // The flag is true only after an earlier successful authentication set it, and false again
        // after SignOut.
        var isFirstInit = PlayerPrefsUtil.GetBool("gpgs_enabled_device", false);
        
        if(isFirstInit) 
        {

            // An authenticated user is signed out first so that SignIn, which does nothing while
            // signed in, runs a full authentication and reaches the callback that registers
            // achievements.
            if(UnityEngine.Social.localUser.authenticated) {
                ((PlayGamesPlatform)PlayGamesPlatform.Instance).SignOut();
            }
            
            SignIn();

        }

    }

    public void SignIn()
    {
        // Skipped while authenticated, so onAuthenticated only runs for a real authentication
        // attempt.
        if( IsSignedIn == false )
            ((PlayGamesPlatform)PlayGamesPlatform.Instance).Authenticate(onAuthenticated);
    }

    public void SignOut()
    {
        if( IsSignedIn )
            ((PlayGamesPlatform)PlayGamesPlatform.Instance).SignOut();

        // Cleared even if no user was signed in, so Init will not sign in automatically on the
        // next launch.
        PlayerPrefsUtil.SetBool("gpgs_enabled_device", false);

    }

    public void UpdateAchievements()
    {
        foreach( GoogleAchievement a in GameConfig.instance.GoogleAchievements.Achievements )
        {
            string safariId = a.SafariId;
            // Skips ids known to be complete, whether seen on the platform at sign-in or after a
            // successful push; ids not yet in the map are processed.
            if( _achievementCompleted.ContainsKey(safariId) && _achievementCompleted[safariId] ) continue;

            if( a.IsIncremental )
            {
                AchievementProgress[] progressRecords = ServiceManager.Achievement.GetProgress(safariId);
                // Only one progress record is handled; null, empty or multiple records leave the
                // achievement untouched this pass.
                if( progressRecords != null && progressRecords.Length == 1 )
                {
                    AchievementProgress record   = progressRecords[0];
                    int                 progress = record.Progress;
                    int                 target   = record.Requirement.Target;
                    updateIncrementalAchievement(a, progress, target);
                }
            }
            else
            {
                AchievementState achievementState = ServiceManager.Achievement.GetAchievementState(safariId);

                Log.Debug(this, "Updating non-incremental achievement, state:" + achievementState);

                // Only completed or reward-granted states unlock on the platform; other states
                // send nothing.
                if( achievementState == AchievementState.Completed || achievementState == AchievementState.RewardsGranted )
                {
                    Log.Debug(typeof(GoogleAchievementService), "GPGS achievement granted for: " + safariId);
                    completeNonIncrementalAchievement(a);
                }
            }
        }
    }

    public void DisplayAchievements()
    {
        if( IsSignedIn ) UnityEngine.Social.ShowAchievementsUI();
    }

    private void onAuthenticated( bool isSuccess, string result )
    {
        // The device flag and registration happen only on success, but signed-in listeners hear
        // the result either way.
        if( isSuccess )
        {
            registerAchievements();

            PlayerPrefsUtil.SetBool("gpgs_enabled_device", true);
            
        }

        SignedInEvent.Invoke(isSuccess);
    }

    private void registerAchievements()
    {
        UnityEngine.Social.LoadAchievements(achievements =>
                                            {
                                                foreach( GoogleAchievement achievement in GameConfig.instance.GoogleAchievements.Achievements )
                                                {
                                                    // Matches on the Google id. A configured achievement
                                                    // missing from the platform list gets no map entry,
                                                    // so it is still pushed later.
                                                    UnityEngine.SocialPlatforms.IAchievement latestAchievement = achievements.Where(a => a.id == achievement.GoogleId).FirstOrDefault();
                                                    string key = achievement.SafariId;

                                                    if( latestAchievement != null )
                                                    {
                                                        _achievementCompleted[key] = latestAchievement.completed;
                                                    }
                                                }

                                                // Pushing starts only after the platform list is
                                                // loaded, so achievements the platform already shows
                                                // as completed are skipped rather than sent again.
                                                UpdateAchievements();
                                            });
    }

    private void completeNonIncrementalAchievement( GoogleAchievement achievement )
    {
        ((PlayGamesPlatform)PlayGamesPlatform.Instance).
         UnlockAchievement(achievement.GoogleId, success =>
                                                 {
                                                     // Marked complete only when the platform confirms
                                                     // the unlock; a failed unlock is tried again on the
                                                     // next UpdateAchievements.
                                                     if( success ) completeAchievement(achievement.SafariId);
                                                     Log.Debug(this, string.Format("Updated achievement, id: {0}, success: {1}", achievement.SafariId, success));
                                                 });
    }
    private void updateIncrementalAchievement( GoogleAchievement achievement, int progress, int target )
    {
        // Zero or negative progress sends nothing; SetStepsAtLeast only raises the step count, so
        // sending the same value again does not move progress back.
        if( achievement == null || progress <= 0 ) return;

        ((PlayGamesPlatform)PlayGamesPlatform.Instance).SetStepsAtLeast(achievement.GoogleId, progress, success =>
                                                                                                        {
                                                                                                            if( success )
                                                                                                            {
                                                                                                                // Completion uses exact equality, e.g. progress 10
                                                                                                                // with target 10; otherwise only the steps are
                                                                                                                // updated and the achievement is revisited on the
                                                                                                                // next pass.
                                                                                                                bool completed = (progress == target);
                                                                                                                if( completed )
                                                                                                                    completeAchievement(achievement.SafariId);
                                                                                                                
                                                                                                                Log.Debug(this, string.Format("Updated achievement succeeded, id: {0}, completed: {1}", achievement.SafariId, progress == target));
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                Log.Debug(this, string.Format("Updated achievement failed: {0}", achievement.SafariId));
                                                                                                            }
                                                                                                        });
    }

    private void completeAchievement( string safariId )
    {
        AchievementState achievementState = ServiceManager.Achievement.GetAchievementState(safariId);
        // The in-game reward is collected only while the state is Completed, so an achievement
        // already at RewardsGranted is not collected twice; either way the id is marked done.
        if( achievementState == AchievementState.Completed )
        {
            ServiceManager.Achievement.CollectAchievement(safariId);
        }

        _achievementCompleted[safariId] = true;
    }
}
