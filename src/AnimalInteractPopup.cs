/*
 * Small popup over an animal showing its rank and card progress toward the next rank. `Init`
 * positions and scales it in, or snaps it to size when reopened for the same animal, then calls
 * `UpdateProgress`. `UpdateProgress` reads rank and card count from `PlayerState` and the
 * threshold from `GameConfig`, then fills the label and bar, optionally tweening up from the
 * previous count. While enabled, it listens for rank-up and token events and refreshes. `Hide`
 * clears the current animal, notifies the controller, and scales the popup down before
 * deactivating it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AnimalInteractPopup : MonoBehaviour
{
	public RectTransform ThisPanel;
	
	public Image ProgressBar;

	public Text ProgressLabel;

	public Text RankLabel;
	
	/// <summary>
	/// Stays 0 when there is no next threshold; the label then shows a bare count and the bar is
	/// full.
	/// </summary>
	private int _currentNextCardCost = 0;
	
	private string _currentAnimal;
	
	private const float _animDuration = 1f;
	
	private AnimalController _animalController;

	private bool _returnToIdle = true;
	
	void OnEnable()
	{
		WorldEventManager.RegisterForEvent(WorldEventType.ANIMAL_RANKED_UP, OnAnimalRankedUp);
		WorldEventManager.RegisterForEvent(WorldEventType.ANIMAL_TOKEN_COLLECTED, OnTokenCollected);
	}
	
	void OnDisable()
	{
		WorldEventManager.UnRegisterForEvent(WorldEventType.ANIMAL_RANKED_UP, OnAnimalRankedUp);
		WorldEventManager.UnRegisterForEvent(WorldEventType.ANIMAL_TOKEN_COLLECTED, OnTokenCollected);
	}
	
	public void Init(AnimalController controller, string animalName, Vector2 localPos, bool animate = false, int tokenIncrease = 1)
	{
		// Cancels tweens left by an earlier `Init` or `Hide`, so a pending hide-and-deactivate
		// cannot fire after reopening.
		LeanTween.cancel(gameObject);
		
		if (ProgressLabel != null)
		{
			LeanTween.cancel(ProgressLabel.gameObject);
		}
		
		if (ProgressBar != null)
		{
			LeanTween.cancel(ProgressBar.gameObject);
		}
		
		bool alreadyOpen = false;
		// Reopening for the same animal keeps the current position and skips the pop-in.
		if (!string.IsNullOrEmpty(_currentAnimal) && _currentAnimal.Equals(animalName))
		{
			alreadyOpen = true;
		}
		
		_currentAnimal = animalName;
		_animalController = controller;

		if (!alreadyOpen)
		{
			if (ThisPanel != null)
			{
				ThisPanel.anchoredPosition = localPos;
			}
			
			transform.localScale = Vector3.zero;
			LeanTween.scale(gameObject, Vector3.one * 0.35f, 0.5f).setEase(LeanTweenType.easeOutBack);
		}
		else
		{
			LeanTween.cancel(gameObject);
			transform.localScale = Vector3.one * 0.35f;
		}
		
		UpdateProgress(animate, tokenIncrease);
	}
	
	private void UpdateProgress(bool animate = false, int tokenIncrease = 1)
	{
		// always count forward, the display above animals is always to get to next rank
		
		if (!string.IsNullOrEmpty(_currentAnimal))
		{
			int animalRank = PlayerState.GetAnimalRank(_currentAnimal);
			int cardsLeft = PlayerState.GetAnimalCardCount(_currentAnimal);
			
			_currentNextCardCost = 0;

			int maxRank = AnimalConfig.instance.GetAnimalMaxRank(_currentAnimal);
			
			// Thresholds are indexed by rank-1: with thresholds {10, 20}, rank 2 and max rank 5,
			// the cost is 20. Rank 0, a rank past the array, or a rank at max leaves the cost at
			// 0.
			if (animalRank > 0 && GameConfig.instance.AnimalLevel.LevelThresholds != null && animalRank <= GameConfig.instance.AnimalLevel.LevelThresholds.Length && animalRank < maxRank)
			{
				_currentNextCardCost = GameConfig.instance.AnimalLevel.LevelThresholds[animalRank-1];
			}
			
			if (RankLabel != null)
			{
				RankLabel.text = animalRank.ToString();
			}
			
			// Example: 7 cards, increase 1, cost 10 gives a bar from 0.6 to 0.7 and a label
			// counting "6 / 10" to "7 / 10". With cost 0 these values are not applied to the bar.
			float prevProgress = (float)(cardsLeft - tokenIncrease) / (float)_currentNextCardCost;
			float nextProgress = (float)cardsLeft / (float)_currentNextCardCost;
			
			if (ProgressLabel != null)
			{
				if (animate)
				{
					if (_currentNextCardCost > 0)
					{
						ProgressLabel.text = (cardsLeft - tokenIncrease).ToString() + " / " + _currentNextCardCost;
						
						// The tween runs on float values; the callback rounds to whole cards.
						LeanTween.value(ProgressLabel.gameObject, (cardsLeft - tokenIncrease), cardsLeft, _animDuration).setOnUpdate(ProgressLabelCallback);
					}
					else
					{
						ProgressLabel.text = ((cardsLeft - tokenIncrease)).ToString();
						
						LeanTween.value(ProgressLabel.gameObject, (cardsLeft - tokenIncrease), cardsLeft, _animDuration).setOnUpdate(ProgressMaxLabelCallback);
					}
				}
				else
				{
					if (_currentNextCardCost > 0)
					{
						ProgressLabel.text = cardsLeft + " / " + _currentNextCardCost;
					}
					else
					{
						ProgressLabel.text = cardsLeft.ToString();
					}
				}
			}
			
			if (ProgressBar != null)
			{
				if (_currentNextCardCost > 0)
				{
					if (animate)
					{
						ProgressBar.fillAmount = prevProgress;
						
						LeanTween.value(ProgressBar.gameObject, prevProgress, nextProgress, _animDuration).setOnUpdate(ProgressCallback);
					}
					else
					{
						ProgressBar.fillAmount = nextProgress;
					}
				}
				else
				{
					ProgressBar.fillAmount = 1;
				}
			}
		}
	}
	
	private void OnAnimalRankedUp(object param = null)
	{
		UpdateProgress();
	}
	
	private void OnTokenCollected(object param = null)
	{
		string animalName = (string)param;
		if (animalName == _currentAnimal)
		{
			// A collected token refreshes without animation.
			UpdateProgress(false, 1);
		}
	}

	public void Hide()
	{
		// Cleared so the next `Init` for the same animal counts as a fresh open, with pop-in.
		_currentAnimal = "";

		if (_animalController != null)
		{
			_animalController.InteractMenuClosed( _returnToIdle );
		}

		_returnToIdle = true;

		LeanTween.scale(gameObject, Vector3.zero, 0.15f).setOnComplete(()=>
		                                                                               {
			// The deactivation waits until the shrink tween ends; `Init` cancels this if the popup
			// reopens first.
			if (gameObject != null)
				gameObject.SetActive(false);
		});
	}

	private void ProgressCallback(float value)
	{
		if (ProgressBar != null)
		{
			ProgressBar.fillAmount = value;
		}
	}
	
	private void ProgressLabelCallback(float value)
	{
		if (ProgressLabel != null)
		{
			ProgressLabel.text = Mathf.RoundToInt(value) + " / " + _currentNextCardCost;
		}
	}
	
	private void ProgressMaxLabelCallback(float value)
	{
		if (ProgressLabel != null)
		{
			ProgressLabel.text = Mathf.RoundToInt(value).ToString();
		}
	}

	private void OnDestroy()
	{
		if (ProgressBar != null)
		{
			LeanTween.cancel(ProgressBar.gameObject);
		}
		
		if (ProgressLabel != null)
		{
			LeanTween.cancel(ProgressLabel.gameObject);
		}

		if (RankLabel != null)
		{
			if (RankLabel.transform.parent != null)
			{
				LeanTween.cancel(RankLabel.transform.parent.gameObject);
			}
		}

		LeanTween.cancel(gameObject);
	}
}
