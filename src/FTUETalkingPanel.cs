/*
 * Shows one tutorial dialogue step beside a tutorial animal and moves on when tapped or when the
 * typing text completes by itself. Start accepts input only after DelayAllowInput, asks
 * TutorialManager to spawn the animal and its light rig, and registers complete with the text's
 * auto-complete event. Update keeps an optional shadow under the animal's body node. PanelPressed
 * either skips the typing or calls complete, which hides the animal unless Controller keeps it,
 * advances Controller and records TutorialCompleteKey.
 */
using UnityEngine;
using gs;
using UnityEngine.UI;

public class FTUETalkingPanel : MonoBehaviour
{
	public float DelayAllowInput = 0.5f;
	public FTUEObject Controller;
	public Transform AnimalLocator;
	public Transform AnimalShadow;
	public AutoTypingText TypingText;
	public string TutorialCompleteKey;
	public string TutorialAnimalOverride;
	public bool HasNoTypingText;

	GameObject _body;
	const string _bodyNodeName = "body"; 

	int _pressedCount;
	/// <summary>
	/// Stays false until UpdateInput runs, so taps made before the delay are dropped.
	/// </summary>
	bool _canSkip;

	void Start()
	{
		// A value of zero or less allows input at once.
		if (DelayAllowInput > 0.0f)
		{
			Util.Invoke(this, UpdateInput, DelayAllowInput);
		}
		else
		{
			UpdateInput();
		}

		if (AnimalLocator != null
		&& TutorialManager.instance != null)
		{						
			// True only when an override animal is named and the player has not unlocked it yet.
			bool shouldSpawnTutorialAnimal = !string.IsNullOrEmpty(TutorialAnimalOverride) &&
											 !PlayerState.IsAnimalUnlocked(TutorialAnimalOverride);
						
			TutorialManager.instance.SpawnFTUEAnimal(AnimalLocator, TutorialAnimalOverride, shouldSpawnTutorialAnimal);

			TutorialManager.instance.InstantiateFTUELightRig(AnimalLocator);

			if(AnimalShadow != null)
			{
				AnimalShadow.gameObject.SetActive(true);
			}
		}

		if (TypingText != null)
		{
			SoundManager.PlaySFX("notification_typing");
			// complete runs when the text finishes by itself; OnDestroy removes this registration.
			TypingText.AutoCompleteEvent.Register(complete);
		}
	}

	void Update()
	{
		if(TutorialManager.instance != null && TutorialManager.instance.FTUEAnimal != null)
		{
			// The body lookup is cached; while it fails it is retried, and a warning is logged, on
			// every frame.
			if(_body == null)
			{
				GameObject tutorialAnimal = TutorialManager.instance.FTUEAnimal;
				_body = Util.FindChildRecursive(tutorialAnimal, _bodyNodeName);
			}

			if(_body != null)
			{
				if(AnimalShadow != null)
				{
					// follow the body node, only slightly looking at the y value
					Vector3 bodyPosition = _body.transform.position;
					// The shadow follows the body on x and z but keeps its own y.
					AnimalShadow.position = new Vector3(bodyPosition.x, AnimalShadow.position.y, bodyPosition.z);

					// adjust size based on height
					float ARBITRARY_MAX = .15f;
					// Example: body 2 units above the shadow gives 1 - 0.15 * 2 = 0.7 on x and z;
					// y scale stays 1.
					float height = bodyPosition.y - AnimalShadow.position.y;
					AnimalShadow.localScale = Vector3.one - new Vector3(ARBITRARY_MAX * height, 0f, ARBITRARY_MAX * height);
				}
			}
			else
			{
				GameObject tutorialAnimal = TutorialManager.instance.FTUEAnimal;
				Log.Warning(this, "Could not find body node for map animal " + tutorialAnimal.name);
			}
		}
	}

	private void UpdateInput(){
		_canSkip = true;
	}

	public void PanelPressed()
	{
		if (_canSkip)
		{
			// Taps during auto-completion are ignored, because the auto-complete event will call
			// complete.
			if (TypingText != null && !TypingText.IsAutoCompleting)
			{
				// Trace: a first tap while typing calls SkipToEnd and sets the count to 1, so the
				// second tap completes even before IsDone.
				if (_pressedCount > 0 || TypingText.IsDone)
				{
					complete();
				}
				else
				{
					TypingText.SkipToEnd();
				}
				SoundManager.StopSFX("notification_typing");
				_pressedCount++;
			}
			else if (HasNoTypingText)
			{
				complete();
			}
		}
	}

	void complete()
	{
		TutorialManager tutMgr = TutorialManager.instance;
		if (tutMgr != null)
		{
			// While the animal is still loading and not yet present, complete does nothing and the
			// tap is lost.
			if (tutMgr.FTUEAnimal != null || !tutMgr.IsAnimalLoading())
			{
				if (TutorialManager.instance != null && Controller != null && !Controller.KeepAnimal)
				{
					TutorialManager.instance.HideFTUEAnimal();
				}
				if (Controller != null)
				{
					Controller.OnNext();
				}

				// The completion key is stored after Controller.OnNext has run.
				if (!string.IsNullOrEmpty(TutorialCompleteKey))
				{
					PlayerState.TutorialCompleted(TutorialCompleteKey, true);
				}
			}
		}
	}
	/// <summary>
	/// Cancels the pending UpdateInput call and unregisters complete from the text's event.
	/// </summary>
	void OnDestroy()
	{
		Util.CancelInvoke(this, UpdateInput);
		if (TypingText != null)
		{
			TypingText.AutoCompleteEvent.UnRegister(complete);
		}
	}
}
