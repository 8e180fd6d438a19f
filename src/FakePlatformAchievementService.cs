/*
 * Achievement service that makes no platform calls and only logs. SignIn sets IsSignedIn, raises
 * SignedInEvent with true, then runs UpdateAchievements. That method reads each configured
 * achievement from the game's own achievement service, as the Google service does, but only logs
 * progress/target.
 */
using UnityEngine;

public class FakePlatformAchievementService : MonoBehaviour, IPlatformAchievementService
{
    private readonly LANVANIAEvent<bool> _signedInEvent = new LANVANIAEvent<bool>();

    public LANVANIAEvent<bool> SignedInEvent { get { return _signedInEvent; } }

    public bool IsSignedIn { get; private set; }

    public void Init()
    {
        Log.Debug(this, "Initializing fake achievement service.");
    }

    public void SignIn()
    {
        Log.Debug(this, "Signing into fake achievement service.");

        IsSignedIn = true;
        SignedInEvent.Invoke(true);

        UpdateAchievements();
    }

    public void SignOut()
    {
        Log.Debug(this, "Signing out.");

        // Unlike SignIn, signing out raises no event.
        IsSignedIn = false;
    }

    public void UpdateAchievements()
    {
        foreach( GoogleAchievement a in GameConfig.instance.GoogleAchievements.Achievements )
        {
            string safariId = a.SafariId;

            int progress = 0;
            int target   = 0;

            if( a.IsIncremental )
            {
                AchievementProgress[] progressRecords = ServiceManager.Achievement.GetProgress(safariId);
                // Only a single progress record is used; null, empty or multiple records leave
                // target at 0, so nothing is logged.
                if( progressRecords != null && progressRecords.Length == 1 )
                {
                    AchievementProgress record = progressRecords[0];
                    progress = record.Progress;
                    target   = record.Requirement.Target;
                }
            }
            else
            {
                AchievementState achievementState = ServiceManager.Achievement.GetAchievementState(safariId);
                // Non-incremental achievements count as 1/1 once completed or rewarded; any other
                // state leaves target at 0, and the check below skips it.
                if( achievementState == AchievementState.Completed || achievementState == AchievementState.RewardsGranted )
                {
                    progress = 1;
                    target   = 1;
                }
            }

            if( target != 0 )
                Log.Debug(this, string.Format("UpdateAchievement {0}: {1}/{2}", safariId, progress, target));
        }
    }

    public void DisplayAchievements()
    {
        Log.Debug(this, "Displaying platform achievements");
    }
}
