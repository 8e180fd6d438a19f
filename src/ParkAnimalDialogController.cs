/*
 * Plays a random animal dialog tutorial while the camera stays parked in the park. Init keeps the
 * configured dialogs for this park whose animal dependencies exist in the park and are unlocked
 * for the player. Update counts parked time outside menus and tutorials and starts a dialog once
 * the interval has passed. Leaving the parked view removes any playing tutorial and resets the
 * timer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ParkAnimalDialogController : MonoBehaviour
{
	[SerializeField]
	private float _dialogInterval = 30f; // seconds
	
	private SafariData _safariData;
	private bool _wasParked;
	private float _dialogTimer;
	
	private List<AnimalDialog> _dialogs = new List<AnimalDialog>();
	
	private void Awake()
	{
		_wasParked = CameraManager.IsParked;
	}
	
	private void Update()
	{
		if(TutorialManager.instance != null)
		{
			bool isParked = CameraManager.IsParked;
			GameObject currentTutorial = TutorialManager.instance.CurrentlyPlaying;
			if(_wasParked != isParked)
			{
				if(!isParked && currentTutorial != null)
				{
					TutorialManager.instance.RemoveCurrentTutorial();
					_dialogTimer = 0f;
				}
				
				_wasParked = isParked;
			}
			
			// While any tutorial plays the timer stays at zero, so the interval restarts only
			// after it ends.
			if(currentTutorial != null)
			{
				_dialogTimer = 0f;
			}
			
			if(isParked 
				&& !(GameManager.ActionFSM.GetState() is ActionMenu) 
				&& !TutorialManager.IsPlayingTutorial()
			)
			{
				_dialogTimer += Time.deltaTime;
				// If no dialog qualifies, the timer is not reset, so every frame after the
				// interval tries again.
				if(_dialogTimer >= _dialogInterval)
				{
					AnimalDialog tut = chooseDialogue();
					if(tut != null)
					{
						startDialogue(tut.TutorialId, tut.Duration);
						_dialogTimer = 0f;
					}
				}
			}
		}
	}
	
	public void Init(SafariData data)
	{
		_safariData = data;
		if(_safariData != null && GameConfig.instance.RandomAnimalDialogs.Length > 0)
		{
			_dialogs.Clear();
			foreach(AnimalDialog dialog in GameConfig.instance.RandomAnimalDialogs)
			{
				if(dialog.ParkName == _safariData.Name)
				{
					// Animal Dependency Check
					bool unlocked = true;
					foreach(string animalDependency in dialog.AnimalDependencies)
					{
						// A dependency counts only if some unlock node in this park names the
						// animal, as override or name, and the player has unlocked that animal.
						if(!_safariData.UnlockNodes.Any(
							u => u.AnimalOverride == animalDependency || u.AnimalName == animalDependency)
							|| !PlayerState.IsAnimalUnlocked(animalDependency)
						)
						{
							unlocked = false;
							break;
						}
					}
					
					if(unlocked)
					{
						_dialogs.Add(dialog);
					}
				}
			}
		}
	}
	
	private AnimalDialog chooseDialogue()
	{
		AnimalDialog chosen = null;
		if(TutorialManager.instance.CurrentlyPlaying == null
			&& _dialogs != null 
			&& _safariData != null
			&& _dialogs.Count > 0
		)
		{
			chosen = _dialogs[Random.Range(0, _dialogs.Count)];
		}
		
		return chosen;
	}
	
	private void startDialogue(string tutorialId, float duration)
	{
		if(tutorialId != null)
		{
			TutorialManager.instance.PlayTutorial(tutorialId);
		}
	}
}
