/*
 * Spawns a starter animal model, lets the player highlight it by touch, and animates how it reacts
 * once a favorite is chosen. Touching broadcasts STARTER_HIGHLIGHTED with this object's
 * AnimalName. Every instance listens for that event, and each one whose name differs deselects, so
 * one stays highlighted. On ANIMAL_FAVORITED, the selected animal walks to the local player. The
 * other instances turn toward ExitWorldPosition, shrink and move there. The model arrives through
 * an asynchronous loader callback, so every use of _animalModel checks for null first.
 */
using UnityEngine;

public class StarterAnimalObject : MonoBehaviour
{
	public string AnimalName;
	public GameObject SelectedHighlight;
	public AssetLoader AnimalLoader;
	public Vector3 ExitWorldPosition;

	private AnimalController _animalModel;
	private bool _selected = false;
	private bool _canInteract = false;

	private void Start()
	{
		// Touches are ignored until the camera intro ends plus two more seconds. Binding the call
		// to gameObject lets OnDestroy cancel it.
		LeanTween.delayedCall(gameObject, GameConfig.instance.Cam.IntroTime + 2.0f, () => {
			_canInteract = true;
		});

		if (AnimalLoader != null)
		{
			string prefab = AnimalConfig.instance.GetAnimal(AnimalName).PrefabName;
			// AnimalLoaded runs later, so _animalModel stays null until then.
			AnimalLoader.Spawn(prefab, AnimalLoaded);
		}

		WorldEventManager.RegisterForEvent(WorldEventType.STARTER_HIGHLIGHTED, AnimalSelected);
		WorldEventManager.RegisterForEvent(WorldEventType.ANIMAL_FAVORITED, AnimalChosen);
	}

	private void AnimalLoaded(GameObject animal)
	{
		if (animal != null)
		{
			_animalModel = animal.GetComponent<AnimalController>();
			if (_animalModel != null)
			{
				_animalModel.Init(AnimalName, false, null, 0.1f, false, false);
			}
		}
	}

	//= NON-INTERACTIVE
	void OnTouchDown_NonInteractive()
	{
		OnTouchDown();
	}

	//= INTERACTIVE
	void OnTouchDown()
	{
		// This blocks repeat touches while selected, and also touches before the intro delay or
		// after AnimalChosen has cleared _canInteract.
		if (!_selected && _canInteract)
		{
			SoundManager.PlaySFX("button_press");
			// The event is raised here, and this instance's own AnimalSelected receives its own
			// name and ignores it.
			WorldEventManager.TriggerEvent(WorldEventType.STARTER_HIGHLIGHTED, AnimalName);
			_selected = true;

			if (_animalModel != null)
			{
				_animalModel.OnTouchDown();
				
				LeanTween.scale(_animalModel.gameObject, Vector3.one * 1.3f, 0.5f)
					.setEase(LeanTweenType.easeOutElastic);
			}

			if (SelectedHighlight != null)
			{
				SelectedHighlight.SetActive(true);
				// The highlight starts at zero each time so it grows in fresh. Deselect shrinks it
				// back to zero before hiding it.
				SelectedHighlight.transform.localScale = Vector3.zero;

				LeanTween.scale(SelectedHighlight, new Vector3(3f, 4f, 3f), 0.4f)
					.setEase(LeanTweenType.easeOutBack);
			}
		}
	}

	void AnimalSelected(object param)
	{
		// The cast expects the event parameter to be the highlighted animal's name string.
		if ((string)param != AnimalName)
		{
			Deselect();
		}
	}

	void AnimalChosen(object param)
	{
		if (_animalModel != null)
		{
			// Touches stay locked for the rest of this object's life, but only if the model had
			// loaded.
			_canInteract = false;

			if (_selected)
			{
				// This stops the 1.3x pop tween so it does not fight the shrink back to unit
				// scale.
				LeanTween.cancel(_animalModel.gameObject);

				Vector3 playerPos = Vector3.zero;
				if (PlayerManager.LocalPlayer != null)
				{
					playerPos = PlayerManager.LocalPlayer.transform.position;
				}

				if (SelectedHighlight != null)
				{
					SelectedHighlight.SetActive(false);
				}

				// Using the model's own height makes LookRotation a pure yaw turn. For example, a
				// player at (4,0,3) and a model at (0,1,0) give pointAt (4,1,3) and a direction of
				// (4,0,3).
				Vector3 pointAt = new Vector3(playerPos.x, _animalModel.transform.position.y, playerPos.z);
				Quaternion rotateTo = Quaternion.LookRotation(pointAt - _animalModel.transform.position);

				_animalModel.ForceWalk(true);
				LeanTween.scale(_animalModel.gameObject, Vector3.one, 0.1f);
				// The steps are chained: turn in 0.2s, walk to the player in 2s, turn back to zero
				// rotation, then ForceInteract(false).
				LeanTween.rotate(_animalModel.gameObject, rotateTo.eulerAngles, 0.2f)
					.setEase(LeanTweenType.linear)
					.setOnComplete(() =>
					{
						LeanTween.move(_animalModel.gameObject, playerPos, 2f)
							.setOnComplete(() =>
							{
								LeanTween.rotate(_animalModel.gameObject, Vector3.zero, 0.1f)
									.setOnComplete(() =>
									{
										_animalModel.ForceInteract(false);
									});
							});
					});
			}
			else
			{
				// Unselected animals face the exit, then move there in 2s while shrinking to zero
				// over 2.5s.
				Quaternion rotateTo = Quaternion.LookRotation(ExitWorldPosition - _animalModel.transform.position);
				
				_animalModel.ForceWalk(true);
				LeanTween.rotate(_animalModel.gameObject, rotateTo.eulerAngles, 0.2f)
					.setEase(LeanTweenType.linear)
					.setOnComplete(() =>
					{
						LeanTween.scale(_animalModel.gameObject, Vector3.zero, 2.5f);
						LeanTween.move(_animalModel.gameObject, ExitWorldPosition, 2f);
					});
			}
		}
	}

	public void Deselect()
	{
		// Deselecting does nothing unless selected, so repeated calls are harmless.
		if (_selected)
		{
			_selected = false;

			if (_animalModel != null)
			{
				LeanTween.cancel(_animalModel.gameObject);

				LeanTween.scale(_animalModel.gameObject, Vector3.one, 0.3f)
					.setEase(LeanTweenType.easeOutExpo);
			}

			if (SelectedHighlight != null)
			{
				LeanTween.scale(SelectedHighlight, Vector3.zero, 0.1f)
					.setEase(LeanTweenType.easeInBack)
					.setOnComplete(() =>
					{
						// The highlight is hidden only after its shrink finishes.
						SelectedHighlight.SetActive(false);
					});
			}
		}
	}

	private void OnDestroy()
	{
		if (_animalModel != null)
		{
			// This cancels tweens on the model, the intro delayed call on this object, and the
			// highlight.
			LeanTween.cancel(_animalModel.gameObject);
		}
		LeanTween.cancel(gameObject);
		if (SelectedHighlight != null)
		{
			LeanTween.cancel(SelectedHighlight);
		}
	}

}
