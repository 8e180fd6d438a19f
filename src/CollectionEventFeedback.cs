/*
 * Shows a slide-out popup with a block icon and "+count" for each item reported by the active
 * collection event or by active team collection events. Collect queues entries, and Update takes
 * one only while the state is WAITING. animate keeps the state ANIMATING until the slide back
 * completes, so entries show one after another. The object is hidden when no such event is active,
 * re-reads the events when either event-changed world event fires, and drops its tweens and
 * registrations on destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LevelEditor;

public class CollectionEventFeedback : MonoBehaviour
{
	public RectTransform ThisRect;
	public Image CharacterIcon;
	public Image GoalIcon;
	public Text GoalCount;

	private CollectionEvent _collectionEvent;
	private List<TeamCollectionEvent> _teamCollectionEvents;

	public enum State
	{
		WAITING,
		ANIMATING
	}
	/// <summary>
	/// WAITING lets Update take the next entry; ANIMATING holds the queue until the slide-back
	/// tween completes.
	/// </summary>
	public State MyState = State.WAITING;

	private Queue<FeedbackEntry> collects;

	private void Start()
	{
		setCollectionEvent();
		WorldEventManager.RegisterForEvent(WorldEventType.COLLECTION_EVENT_CHANGED, onCollectionEventChange);
		WorldEventManager.RegisterForEvent(WorldEventType.TEAM_COLLECTION_EVENT_CHANGED, onCollectionEventChange);
	}

	public void Collect(string key, int count)
	{
		// The queue is created on first use, since Collect can arrive before any Update.
		if(collects == null)
		{
			collects = new Queue<FeedbackEntry>();
		}
		collects.Enqueue(new FeedbackEntry(key, count));
	}

	private void animate(FeedbackEntry entry)
	{
		MyState = State.ANIMATING;
		if(ThisRect != null && GoalCount != null && GoalIcon != null)
		{
			Sprite newSprite = LevelEditorUtil.GetSpriteForBlockType(entry.Key);
			if(newSprite != null && GoalIcon != null)
			{
				GoalIcon.sprite = newSprite;
			}
			GoalCount.text = "+" + entry.Amount;

			// The popup slides left by its own width, waits one second, then slides back. For
			// example, a 200-wide rect at x 0 moves to -200, then back to 0.
			Vector2 offStageAnchoredPos = ThisRect.anchoredPosition - new Vector2(ThisRect.sizeDelta.x, 0);
			LeanTween.move(ThisRect, offStageAnchoredPos, 0.7f).setEase(LeanTweenType.easeOutBack).setOnComplete(() => {
				if(ThisRect != null)
				{
					Vector2 anchoredPos = ThisRect.anchoredPosition + new Vector2(ThisRect.sizeDelta.x, 0);
					LeanTween.move(ThisRect, anchoredPos, 0.3f).setDelay(1f).setEase(LeanTweenType.easeInBack).setOnComplete(() => {
						MyState = State.WAITING;
					});
				}
			});
		}
	}

	private void Update() {
		if(MyState == State.WAITING && collects != null && collects.Count > 0) {
			animate(collects.Dequeue());
		}
	}

	private void setCollectionEvent() {
		_teamCollectionEvents = null;
		List<SocialEvent> teamEvents = ServiceManager.SocialEventsManager.GetTeamEvents();
		if(teamEvents != null) {
			for(int i = 0; i < teamEvents.Count; i ++) {
				TeamCollectionEvent teamCollection = teamEvents[i] as TeamCollectionEvent;
				if(teamCollection != null && teamCollection.IsActive()) {
					if(_teamCollectionEvents == null) {
						_teamCollectionEvents = new List<TeamCollectionEvent>();
					}
					teamCollection.RegisterForSendFeedbackEvent(Collect);
					_teamCollectionEvents.Add(teamCollection);
				}
			}
			// Any non-null team list, even one with no active events, activates the object here;
			// it is hidden only when neither kind of event was found.
			gameObject.SetActive(true);
		}
		_collectionEvent = ServiceManager.SocialEventsManager.GetActiveEvent<CollectionEvent>();
		if(_collectionEvent != null) {
			_collectionEvent.RegisterForSendFeedbackEvent(Collect);
			gameObject.SetActive(true);
		}
		if(_collectionEvent == null && _teamCollectionEvents == null) {
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The optional parameter lets this match the world event callback; the payload is ignored.
	/// </summary>
	private void onCollectionEventChange(object param = null) {
		setCollectionEvent();
	}

	private void OnDestroy()
	{
		LeanTween.cancel(gameObject);
		if(ThisRect != null)
		{
			LeanTween.cancel(ThisRect.gameObject);
		}
		if(_collectionEvent != null) {
			_collectionEvent.UnregisterForSendFeedbackEvent(Collect);
		}
		if(_teamCollectionEvents != null) {
			foreach(TeamCollectionEvent teamCollection in _teamCollectionEvents) {
				teamCollection.UnregisterForSendFeedbackEvent(Collect);
			}
		}
		WorldEventManager.UnRegisterForEvent(WorldEventType.COLLECTION_EVENT_CHANGED, onCollectionEventChange);
		WorldEventManager.UnRegisterForEvent(WorldEventType.TEAM_COLLECTION_EVENT_CHANGED, onCollectionEventChange);
	}

	private class FeedbackEntry
	{
		public string Key;
		public int Amount;

		public FeedbackEntry(string key, int amount)
		{
			Key = key;
			Amount = amount;
		}
	}
}
