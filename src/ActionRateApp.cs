/*
 * Outside soak runs, and once the configured animal is unlocked, asks the player to rate the app,
 * then exits.
 */
using UnityEngine;

public class ActionRateApp : FSMBase
{
	public ActionRateApp()
	{
	}
    
	public override void OnEnter()
	{
		if (!GameManager.AnySoakActive)
		{
			string animalTypeToUnlock = GameConfig.instance.APP_RATER_AFTER_ANIMAL_UNLOCK_TYPE;
			if (PlayerState.IsAnimalUnlocked(animalTypeToUnlock))
			{
				// On newer versions of iOS, we call their rating system directly.
				if (DeviceManager.IsIOS103OrGreater())
				{
					ServiceManager.NotificationService.RequestAppReview();
				}
				else if (!PlayerState.HasSeenAppRater())
				{
					MenuManager.PushMenu("AppRaterMenu", true);
				}
			}
		}
		
		ExitState();
	}
}
