using System;

/// <summary>
/// An event in which broken blocks are collected toward a goal. Collect counts this level's
/// pieces; the count is handed in when the level ends, and feedback listeners hear of each batch.
/// </summary>
[Serializable]
public abstract class BaseCollectionEvent : SocialEvent
{
	protected int _levelProgress;
	protected int _collectedForFeedbackCount;

	private LANVANIAEvent<string, int> _sendFeedbackEvent = new LANVANIAEvent<string, int>();

	public virtual void Collect(string blockName)
	{
	}

	public virtual void ResetCollectedForFeedback()
	{
		_collectedForFeedbackCount = 0;
	}

	/// <summary>
	/// A new level starts with nothing collected.
	/// </summary>
	public virtual void StartLevel(int levelId, bool isContent)
	{
		_levelProgress = 0;
		_collectedForFeedbackCount = 0;
	}

	public void RegisterForSendFeedbackEvent(LANVANIAEvent<string, int>.EventHandler handler)
	{
		_sendFeedbackEvent.Register(handler);
	}

	public void UnregisterForSendFeedbackEvent(LANVANIAEvent<string, int>.EventHandler handler)
	{
		_sendFeedbackEvent.UnRegister(handler);
	}

	protected void SendFeedbackEvent(string goalName, int count)
	{
		_sendFeedbackEvent.Invoke(goalName, count);
	}

	/// <summary>
	/// Pieces count only while the event runs.
	/// </summary>
	protected bool canCollect()
	{
		return IsActive();
	}
}
