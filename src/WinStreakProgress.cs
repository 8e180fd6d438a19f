/*
 * Opens the win streak popup for the player's favorite animal. On first viewing it plays the intro
 * tutorial, hides the close button and holds back the progress display until the tutorial is
 * dismissed.
 */
using UnityEngine;

public class WinStreakProgress : MonoBehaviour {

	public Canvas MainCanvas;
	
	public AnimalStreakItem StreakItem;

	public GameObject CloseButton;
	
	public void Init()
	{
		if(MainCanvas != null)
			MainCanvas.worldCamera = CameraManager.GetUICamera();
		
		SoundManager.PlaySFX("popup_open");
		
		// make sure we show it only if its not the result of tutorial stuff
		bool showProgress = true;
		
		
		if(!PlayerState.IsTutorialCompleted("WinStreakTutorial-Intro"))
		{
			if(CloseButton != null){
				CloseButton.SetActive(false);
			}
			TutorialManager.instance.PlayTutorial("WinStreakTutorial-Intro", false, true);
			// Marked complete as soon as it starts, so later openings skip the tutorial even if
			// this one is never finished.
			PlayerState.TutorialCompleted("WinStreakTutorial-Intro");
			WorldEventManager.RegisterForEvent(WorldEventType.TUTORIAL_DISMISSED, tutCompleted);
			showProgress = false;
		}	
		
		string animalName = PlayerState.GetFavoriteCreature();
		
		AnimalData favo = AnimalConfig.instance.GetAnimal(animalName);
		
		if(StreakItem != null)
			StreakItem.Init(favo, true, true, false, showProgress);
	}

	
	
	void tutCompleted(object param)
	{
		WorldEventManager.UnRegisterForEvent(WorldEventType.TUTORIAL_DISMISSED, tutCompleted);
		
		if(CloseButton != null){
			CloseButton.SetActive(true);
		}
		
		StreakItem.showProgress(true, StreakItem.PlayerWins, StreakItem.MaxWins);
	}
	
	
	
	public void Close()
	{
		
		MenuManager.PopMenu(gameObject, 0.25f, false);
	}


	void OnDestroy()
	{
		// Also unregisters here in case the popup is destroyed before the tutorial is dismissed.
		WorldEventManager.UnRegisterForEvent(WorldEventType.TUTORIAL_DISMISSED, tutCompleted);
	}
}
