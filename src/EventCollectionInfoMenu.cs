/*
 * Popup describing a collection event tier: goal text, progress, goal icon, rewards and a
 * countdown. Init stores the tier and, only if it is non-null, plays the open sound, subscribes
 * onTick to world ticks, draws the timer once, then fills in progress, icons and rewards. Each
 * tick reads the time from the currently active CollectionEvent rather than from the stored tier,
 * and hides the panel when none is active. DismissPanel unsubscribes from ticks before popping the
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EventCollectionInfoMenu : MonoBehaviour {

	// ------------------------------------------- //
	// Public fields
	// ------------------------------------------- //

	public Image CollectIcon;
	public Text TimerLabel; 
	public Text DescLabel;
	public Text[] RewardLabels;
	public Image[] RewardIcons;
	public Sprite[] PieceSprites;
	public Text ProgressLabel;
	public Image ProgressIcon;
	public Image ProgressBar;
	public RectTransform ProgressPanel;

	// ------------------------------------------- //
	// Private fields
	// ------------------------------------------- //

	private CollectionTier _currentEvent;

	// ------------------------------------------- //
	// Ctor/Init/Cleanup
	// ------------------------------------------- //

	public void Init(CollectionTier currentEvent){
		_currentEvent = currentEvent;
		if (_currentEvent != null) {
			if (DescLabel != null) {
				DescLabel.text = Localizer.Key("event_collection_desc", _currentEvent.Goal.Name);
			}

			SoundManager.PlaySFX("popup_open");

			// Register for events.
			WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
			
			// Update timer text
			onTick();

			UpdateProgress();
			LoadGoalIcons();
			LoadRewards();
		}
	}

	private void UpdateProgress() {
		if (_currentEvent != null &&
			_currentEvent.Goal != null && 
			_currentEvent.Goal.Amount > 0) {

			if (ProgressLabel != null) {
				ProgressLabel.text = _currentEvent.Goal.Progress + "/" + _currentEvent.Goal.Amount;
			}

			// Progress divided by Amount; for example 30 of 40 gives 0.75. Amount is checked to be
			// above zero first, so there is no division by zero, and the value passes 1 when
			// progress exceeds the goal.
			float val = (float)_currentEvent.Goal.Progress / (float)_currentEvent.Goal.Amount;

			if(ProgressBar != null){
				ProgressBar.fillAmount = val;
			}

			if (ProgressPanel != null) {
				// The panel's x follows val times 100, capped at 100: 0.75 gives 75 and 1.2 gives
				// 100. Its y is kept.
				ProgressPanel.anchoredPosition = new Vector2(Mathf.Min(val *100, 100f), ProgressPanel.anchoredPosition.y);
			}
		}
	}

	private void LoadGoalIcons() {
		if (_currentEvent != null &&
			_currentEvent.Goal != null &&
			PieceSprites != null) {

			// Colored pieces use the diffuse sprite variant.
			string idName = _currentEvent.Goal.Name;
			// For these six names the search string gets the suffix, so "red" becomes
			// "red_diffuse". Any other name is matched as it is.
			if(idName == "blue" || 
				idName == "green" || 
				idName == "orange" || 
				idName == "red" || 
				idName == "yellow" || 
				idName == "purple"){
				idName += "_diffuse";
			}

			Sprite sprite = null;
			for (int i=0; i< PieceSprites.Length; i++) {
				// This is a substring match, and the first sprite in array order wins. If nothing
				// matches, both icons keep their current sprites.
				if(PieceSprites[i].name.Contains(idName)) {
					sprite = PieceSprites[i];
					break;
				}
			}

			if(sprite != null){
				if (ProgressIcon != null) {
					ProgressIcon.sprite = sprite;
				}
				
				if (CollectIcon != null) {
					CollectIcon.sprite = sprite;
				}
			}
		}
	}

	private void LoadRewards() {
		if (RewardIcons != null &&
			_currentEvent.Rewards != null &&
			_currentEvent.Rewards.Count <= RewardIcons.Length) {
			for (int i = 0; i < _currentEvent.Rewards.Count; i++) {
				RedeemableItem item = _currentEvent.Rewards[i];
				if (item != null) {
					RewardIcons[i].sprite = item.GetRewardSprite();
					RewardIcons[i].gameObject.SetActive(true);
					// Labels are bounded on their own because RewardLabels can be shorter than
					// RewardIcons.
					if (i < RewardLabels.Length) {
						RewardLabels[i].text = item.Amount.ToString();
					}
				}
			}
		}
	}

	// ------------------------------------------- //
	// Delegates
	// ------------------------------------------- //

	private void onTick(object param = null){
		CollectionEvent evt = ServiceManager.SocialEventsManager.GetActiveEvent<CollectionEvent>() as CollectionEvent;
		if(evt != null){
			TimeSpan timeLeft = evt.TimeLeft();
			setTimerLabel(timeLeft);
		}else{
			// Hide panel if the event isn't active.
			gameObject.SetActive(false);
		}
	}
	
	// ------------------------------------------- //
	// Class Methods
	// ------------------------------------------- //

	private void setTimerLabel(TimeSpan timespan) {
		if(TimerLabel != null){
			TimerLabel.text = Util.GetTimerString((TimeSpan)timespan);
		}
	}

	public void DismissPanel() {
		SoundManager.PlaySFX("popup_close");

		// Hide this panel.
		WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
		MenuManager.PopMenu(gameObject);
	}

}
