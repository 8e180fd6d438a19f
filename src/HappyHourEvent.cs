using System;
using LitJson;

/// <summary>
/// Unlimited lives while it runs. Besides the configured happy hours, SocialEventsManager makes
/// one for the unlimited lives a player was granted; that one runs until the end time kept in
/// PlayerState and shows no intro.
/// </summary>
[Serializable]
public class HappyHourEvent : SocialEvent
{
	private const string UNLIMITED_LIVES_END_KEY = "UnlimitedLivesEndTime";

	private bool _isUnlimitedLives;

	public HappyHourEvent()
	{
	}

	[JsonIgnore]
	public override string Name
	{
		get { return "Happy Hour Event"; }
	}

	public static HappyHourEvent Get()
	{
		return ServiceManager.SocialEventsManager.GetActiveEvent<HappyHourEvent>();
	}

	public override void Init()
	{
	}

	public void SetAsUnlimitedLives()
	{
		_isUnlimitedLives = true;
		EventId = "UnlimitedLives";
		_minLevel = 0;
		_endTime = Math.Max(_endTime, PlayerState.GetLong(UNLIMITED_LIVES_END_KEY));
	}

	public override void SetActive(bool flag)
	{
		base.SetActive(flag);
		WorldEventManager.TriggerEvent(WorldEventType.HAPPY_HOUR_EVENT_CHANGED, flag);
	}

	public override bool CanShowIntroDialog()
	{
		return !_isUnlimitedLives && base.CanShowIntroDialog();
	}

	public override void ShowIntroDialog()
	{
		base.ShowIntroDialog();
		MenuManager.ChainMenuState(new ActionMenu("EventLivesIntroMenu", GameStateGroup.WORLD));
	}

	public override string GetEventTrackingName()
	{
		return "happy_hour_" + EventId;
	}
}
