/*
 * Runs one page of a paged horizontal scroll of starter choices. StarterSelectController calls
 * Init, which stores the paging and the parent controller, registers for scroll-end events and
 * checks the current page at once. ScrollEnded finds the current choice by matching position. That
 * choice unfreezes, reports itself to the parent and returns to its original scale. The other
 * choices freeze and shrink.
 */
using UnityEngine;

public class StarterController : MonoBehaviour
{
	public string AnimalID;
	public AssetLoader AnimalLoader;

	private AnimalController _animalModel;
	private StarterSelectController _starterController;
	private ScrollPaging _scrollPage;
	
	private Vector3 _origScale;
	private float _scaleAnimTime = 0.3f;
	private Vector3 _lastScrollPos;

	public void Init(ScrollPaging scrolling, StarterSelectController controller)
	{
		_scrollPage = scrolling;
		_starterController = controller;
		// The scale is captured before any tween so it stays the full-size target.
		_origScale = transform.localScale;

		if (_scrollPage != null)
		{
			_scrollPage.RegisterForScrollEndEvent(ScrollEnded);
			// Position zero treats whichever choice sits at local x 0 as current at start.
			ScrollEnded(Vector3.zero);
		}

		if (AnimalLoader != null)
		{
			string prefab = AnimalConfig.instance.GetAnimal(AnimalID).PrefabName;
			AnimalLoader.Spawn(prefab, AnimalLoaded);
		}

	}

	private void AnimalLoaded(GameObject animal)
	{
		if (animal != null)
		{
			_animalModel = animal.GetComponent<AnimalController>();
			// After the model loads, the last scroll position is checked again so the new model
			// gets frozen or unfrozen to match.
			LeanTween.delayedCall(gameObject, 0.1f, () =>
			{
				ScrollEnded(_lastScrollPos);
			});
		}
	}

	private void ScrollEnded(Vector3 pos)
	{
		_lastScrollPos = pos;
		if (_starterController != null)
		{
			// For example, a scroll x of -800.4 gives posX 800, which matches the choice at local
			// x 800.
			int posX = Mathf.RoundToInt(Mathf.Abs(pos.x));
			if (posX.Equals(Mathf.RoundToInt(this.transform.localPosition.x)))
			{
				if (_animalModel != null)
				{
					_animalModel.SetFrozen(false);
				}

				_starterController.AnimalChanged(AnimalID);
				LeanTween.scale(gameObject, _origScale, _scaleAnimTime)
					.setEase(LeanTweenType.easeOutBack);
			}
			else
			{
				if (_animalModel != null)
				{
					_animalModel.SetFrozen(true);
				}
				
				// This shrinks to 70% in half the grow time.
				LeanTween.scale(gameObject, _origScale * 0.7f, _scaleAnimTime * 0.5f);
			}
		}
	}
	private void OnDestroy()
	{
		if (_scrollPage != null)
		{
			_scrollPage.UnregisterForScrollEndEvent(ScrollEnded);
		}

		LeanTween.cancel(gameObject);
	}

}
