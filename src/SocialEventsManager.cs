/*
 * Keeps the game's social events grouped by event type and forwards gameplay calls (level start,
 * level end, item collection) to the active ones. LoadData rebuilds the scheduled events from
 * GameConfig. It runs on Init and again on each config change. PVP events arrive later from an
 * asynchronous server call and are merged into the same dictionary. Team events are kept apart in
 * _liveEvents and replaced from the challenge service on every challenge update. Each world tick
 * switches events active or inactive, and the dialog methods queue reward and intro dialogs before
 * pushing the action chain.
 */
using System;
using System.Collections.Generic;
using gs;
using gs.data;
public class SocialEventsManager
{
    public SocialEventsManager()
    {
        // The dictionary is created before the tick handler is registered, so onTick never finds
        // it null, even if a tick fires before Init.
        _events = new Dictionary<Type, List<SocialEvent>>();
        WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
    }

    /// <summary>
    /// Either subscription is skipped when its event object is null; config changes or challenge
    /// updates then no longer reload anything, but LoadData still runs once here.
    /// </summary>
    public void Init()
    {
        if (ServiceManager.M3AClient.ConfigChangedEvent != null)
        {
            ServiceManager.M3AClient.ConfigChangedEvent.Register(onConfigChanged);
        }

        if (ServiceManager.ChallengeService.OnChallengeUpdate != null)
        {
            ServiceManager.ChallengeService.OnChallengeUpdate.Register(onEventsChanged);
        }

        LoadData();
    }

    /// <summary>
    /// Rebuilds the scheduled events, then pulls the current team events. When the game is in the
    /// world with no action running, it also shows their dialogs.
    /// </summary>
    public void LoadData()
    {
        LoadEventData();
        onEventsChanged();
    }

    /// <summary>
    /// Reads only the list stored under exactly typeof(T), so an event kept under another key, or a
    /// team event in _liveEvents, is never returned. Returns the first event in list order whose
    /// IsActive is true, or null when the key is missing, its list is null, or nothing is active.
    /// </summary>
    public T GetActiveEvent<T>() where T : SocialEvent
    {
        T result = null;
        if (_events.ContainsKey(typeof(T)))
        {
            List<SocialEvent> list = _events[typeof(T)];
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    SocialEvent socialEvent = list[i];
                    if (socialEvent != null && socialEvent.IsActive())
                    {
                        result = (socialEvent as T);
                        break;
                    }
                }
            }
        }

        return result;
    }

    public ProgressionEvent GetActiveProgressionEvent()
    {
        return GetActiveEvent<ProgressionEvent>();
    }

    public ContentEvent GetActiveContentEvent()
    {
        return GetActiveEvent<ContentEvent>();
    }

    /// <summary>
    /// Queues every pending event dialog and runs the queue.
    /// </summary>
    public void DisplayDialog()
    {
        ChainEventDialogs();
        GameManager.ActionFSM.PushChainLast();
    }

    /// <summary>
    /// Clear must come first because initEventType uses Dictionary.Add, which throws on an existing
    /// key. The unlimited-lives event is built after the HappyHour list exists because it appends
    /// to that list. The PVP request goes last; its reply is handled later and only fills types
    /// that are still absent.
    /// </summary>
    private void LoadEventData()
    {
        _events.Clear();
        EventConfig events = GameConfig.instance.Events;
        initEventType<HappyHourEvent>(events.HappyHour.Events);
        initEventType<ProgressionEvent>(events.Progression.Events);
        initEventType<ContentEvent>(events.Content.Events);
        initEventType<CollectionEvent>(events.Collection.Events);
        createUnlimitedLivesEvent();
        GetPVPEvents();
    }

    /// <summary>
    /// True only while the stored end time is strictly after now; an end equal to the current
    /// second already counts as over.
    /// </summary>
    public bool HasUnlimitedLives()
    {
        long utcSeconds = Util.GetUTCSeconds();
        long @long = PlayerState.GetLong("UnlimitedLivesEndTime");
        bool flag = @long > utcSeconds;
        return flag;
    }

    /// <summary>
    /// Adds a synthetic HappyHourEvent when PlayerState still grants unlimited lives but no
    /// configured happy hour is active, so the unlimited-lives state shows up as an event again
    /// after each reload.
    /// </summary>
    private void createUnlimitedLivesEvent()
    {
        HappyHourEvent happyHourEvent = GetActiveEvent<HappyHourEvent>();
        if (happyHourEvent == null && HasUnlimitedLives())
        {
            long utcSeconds = Util.GetUTCSeconds();
            happyHourEvent = new HappyHourEvent();
            happyHourEvent.SetStartTime(utcSeconds);
            happyHourEvent.SetEndTime(utcSeconds);
            happyHourEvent.SetAsUnlimitedLives();
            happyHourEvent.Init();
            _events[typeof(HappyHourEvent)].Add(happyHourEvent);
        }
    }

    /// <summary>
    /// Collection and team collection events hear about every level, while the content event hears
    /// only about content levels; progression events get no start call.
    /// </summary>
    public void StartLevel(int levelId, bool isContent)
    {
        CollectionEvent activeEvent = GetActiveEvent<CollectionEvent>();
        if (activeEvent != null)
        {
            activeEvent.StartLevel(levelId, isContent);
        }

        if (isContent)
        {
            ContentEvent activeEvent2 = GetActiveEvent<ContentEvent>();
            if (activeEvent2 != null)
            {
                activeEvent2.StartLevel();
            }
        }

        List<SocialEvent> teamEvents = GetTeamEvents();
        if (teamEvents != null)
        {
            for (int i = 0; i < teamEvents.Count; i++)
            {
                TeamCollectionEvent teamCollectionEvent = teamEvents[i] as TeamCollectionEvent;
                if (teamCollectionEvent != null)
                {
                    teamCollectionEvent.StartLevel(levelId, isContent);
                }
            }
        }
    }

    /// <summary>
    /// Random.Range with int arguments excludes its upper bound, so the fake event ends one or two
    /// days from now: now + 86400 or now + 172800 seconds.
    /// </summary>
    public void SetFakeEvent<T>() where T : SocialEvent, new()
    {
        long num = Util.GetUTCSeconds() + 86400L * UnityEngine.Random.Range(1, 3);
        SetFakeEvent<T>(num);
    }

    /// <summary>
    /// Replaces whatever is stored for T with one new instance ending at end; the Add relies on a
    /// list already stored under typeof(T).
    /// </summary>
    public void SetFakeEvent<T>(long end) where T : SocialEvent, new()
    {
        if (_events.ContainsKey(typeof(T)))
        {
            _events[typeof(T)].Clear();
        }

        T t = Activator.CreateInstance<T>();
        if (t != null)
        {
            t.SetFakeEvent(end);
            _events[typeof(T)].Add(t);
        }
    }

    /// <summary>
    /// Refills lives to the default count, then extends the stored end time. If that end is at or
    /// after now, the minutes stack on it; otherwise they count from now. With now 900, stored 1000
    /// and 30 minutes, the new end is 1000 + 1800 = 2800; with stored 800 it is 900 + 1800 = 2700.
    /// </summary>
    public void SetUnlimitedLives(int minutes)
    {
        DeviceState.SetLives(GameConfig.instance.DEFAULT_LIVES_COUNT);
        long utcSeconds = Util.GetUTCSeconds();
        long num = PlayerState.GetLong("UnlimitedLivesEndTime");
        if (num >= utcSeconds)
        {
            num += minutes * 60;
        }
        else
        {
            num = utcSeconds + minutes * 60;
        }

        PlayerState.SetValue("UnlimitedLivesEndTime", num);
        // An active happy hour has its end pushed back by the same minutes. Otherwise a new
        // unlimited-lives event is appended, which needs the HappyHourEvent list built by
        // LoadEventData.
        HappyHourEvent happyHourEvent = GetActiveEvent<HappyHourEvent>();
        if (happyHourEvent != null)
        {
            long num2 = happyHourEvent.GetEndTime() + 60 * minutes;
            happyHourEvent.SetEndTime(num2);
        }
        else
        {
            HappyHourEvent happyHourEvent2 = new HappyHourEvent();
            happyHourEvent2.SetStartTime(utcSeconds);
            happyHourEvent2.SetEndTime(utcSeconds);
            happyHourEvent2.SetAsUnlimitedLives();
            happyHourEvent2.Init();
            _events[typeof(HappyHourEvent)].Add(happyHourEvent2);
        }
    }

    /// <summary>
    /// Passes the result to the active collection, progression and content events and to each team
    /// collection event. Unlike StartLevel, the content event is called whether or not the level is
    /// content.
    /// </summary>
    public void CompleteLevel(bool wonGame, int levelNum, bool isContent)
    {
        CollectionEvent activeEvent = GetActiveEvent<CollectionEvent>();
        if (activeEvent != null)
        {
            activeEvent.CompleteLevel(wonGame, levelNum);
        }

        ProgressionEvent activeEvent2 = GetActiveEvent<ProgressionEvent>();
        if (activeEvent2 != null)
        {
            activeEvent2.CompleteLevel(wonGame, levelNum);
        }

        ContentEvent activeEvent3 = GetActiveEvent<ContentEvent>();
        if (activeEvent3 != null)
        {
            activeEvent3.CompleteLevel(wonGame, levelNum);
        }

        List<SocialEvent> teamEvents = GetTeamEvents();
        if (teamEvents != null)
        {
            for (int i = 0; i < teamEvents.Count; i++)
            {
                TeamCollectionEvent teamCollectionEvent = teamEvents[i] as TeamCollectionEvent;
                if (teamCollectionEvent != null)
                {
                    teamCollectionEvent.CompleteLevel(wonGame, levelNum);
                }
            }
        }
    }

    /// <summary>
    /// Each collection event decides for itself whether the key matches its goal.
    /// </summary>
    public void Collect(string key)
    {
        CollectionEvent activeEvent = GetActiveEvent<CollectionEvent>();
        if (activeEvent != null)
        {
            activeEvent.Collect(key);
        }

        List<SocialEvent> teamEvents = GetTeamEvents();
        if (teamEvents != null)
        {
            for (int i = 0; i < teamEvents.Count; i++)
            {
                TeamCollectionEvent teamCollectionEvent = teamEvents[i] as TeamCollectionEvent;
                if (teamCollectionEvent != null)
                {
                    teamCollectionEvent.Collect(key);
                }
            }
        }
    }

    /// <summary>
    /// Lets each collection event report and then reset the count it gathered since the last
    /// feedback call.
    /// </summary>
    public void CollectFeedback()
    {
        CollectionEvent activeEvent = GetActiveEvent<CollectionEvent>();
        if (activeEvent != null)
        {
            activeEvent.ResetCollectedForFeedback();
        }

        List<SocialEvent> teamEvents = GetTeamEvents();
        if (teamEvents != null)
        {
            for (int i = 0; i < teamEvents.Count; i++)
            {
                TeamCollectionEvent teamCollectionEvent = teamEvents[i] as TeamCollectionEvent;
                if (teamCollectionEvent != null)
                {
                    teamCollectionEvent.ResetCollectedForFeedback();
                }
            }
        }
    }

    /// <summary>
    /// Reports whether the intro was shown; a null event counts as not shown.
    /// </summary>
    private bool checkShowEventIntro(SocialEvent socialEvent)
    {
        bool flag = socialEvent != null && socialEvent.CanShowIntroDialog();
        if (flag)
        {
            socialEvent.ShowIntroDialog();
        }

        return flag;
    }

    /// <summary>
    /// Runs checkShowEventReward on every event of type t, even after one has already shown a
    /// dialog. Returns true if at least one reward dialog appeared; an unknown type returns false.
    /// </summary>
    public bool ShowRewardsForEventType(Type t)
    {
        bool flag = false;
        if (_events != null && _events.ContainsKey(t))
        {
            List<SocialEvent> list = _events[t];
            foreach (SocialEvent current in list)
            {
                if (!flag)
                {
                    flag = checkShowEventReward(current);
                }
                else
                {
                    checkShowEventReward(current);
                }
            }
        }

        return flag;
    }

    private bool checkShowEventReward(SocialEvent socialEvent)
    {
        bool flag = socialEvent != null && socialEvent.CanShowRewardDialog();
        if (flag)
        {
            socialEvent.ShowRewardDialog();
        }

        return flag;
    }

    /// <summary>
    /// For each event the reward check runs before the intro check; configured events come first
    /// and team events after.
    /// </summary>
    public void ChainEventDialogs()
    {
        if (_events != null)
        {
            foreach (List<SocialEvent> current in _events.Values)
            {
                for (int i = 0; i < current.Count; i++)
                {
                    checkShowEventReward(current[i]);
                    checkShowEventIntro(current[i]);
                }
            }

            if (_liveEvents != null)
            {
                foreach (SocialEvent current2 in _liveEvents)
                {
                    checkShowEventReward(current2);
                    checkShowEventIntro(current2);
                }
            }
        }
    }

    /// <summary>
    /// Returns true when an event put up a game-end warning, in which case that event now holds the
    /// accept and decline callbacks. Team events are checked first, and only the first event that
    /// wants to warn shows its popup. When none does, neither callback is called here.
    /// </summary>
    public bool WarnOnGameEnd(Action acceptCallback, Action declineCallback)
    {
        bool flag = false;
        List<SocialEvent> teamEvents = GetTeamEvents();
        if (teamEvents != null)
        {
            for (int i = 0; i < teamEvents.Count && !flag; i++)
            {
                if (teamEvents[i].ShouldWarnOnGameEnd())
                {
                    flag = true;
                    teamEvents[i].ShowWarningOnGameEnd(acceptCallback, declineCallback);
                    break;
                }
            }
        }

        if (!flag)
        {
            foreach (List<SocialEvent> current in _events.Values)
            {
                for (int j = 0; j < current.Count; j++)
                {
                    SocialEvent socialEvent = current[j];
                    if (socialEvent.ShouldWarnOnGameEnd())
                    {
                        flag = true;
                        socialEvent.ShowWarningOnGameEnd(acceptCallback, declineCallback);
                        break;
                    }
                }

                if (flag)
                {
                    break;
                }
            }
        }

        return flag;
    }

    public List<SocialEvent> GetTeamEvents()
    {
        return _liveEvents;
    }

    public void onTick(object param = null)
    {
        CheckForEventStarts();
        // Team events only get the start check; CheckForEventEnds walks _events alone.
        CheckForEventEnds();
    }

    public void CheckForEventStarts()
    {
        if (_events != null)
        {
            foreach (List<SocialEvent> current in _events.Values)
            {
                for (int i = 0; i < current.Count; i++)
                {
                    SocialEvent socialEvent = current[i];
                    if (socialEvent.CheckChangeToActive())
                    {
                        socialEvent.SetActive(true);
                    }
                }
            }

            // Team entries are cast to TeamCollectionEvent, and any other type in _liveEvents is
            // skipped.
            if (_liveEvents != null)
            {
                for (int j = 0; j < _liveEvents.Count; j++)
                {
                    TeamCollectionEvent teamCollectionEvent = _liveEvents[j] as TeamCollectionEvent;
                    if (teamCollectionEvent != null && teamCollectionEvent.CheckChangeToActive())
                    {
                        teamCollectionEvent.SetActive(true);
                    }
                }
            }
        }
    }

    public void CheckForEventEnds()
    {
        if (_events != null)
        {
            foreach (List<SocialEvent> current in _events.Values)
            {
                for (int i = 0; i < current.Count; i++)
                {
                    SocialEvent socialEvent = current[i];
                    if (socialEvent.CheckChangeToInactive())
                    {
                        socialEvent.SetActive(false);
                    }
                }
            }
        }
    }

    public string[] GetTrackingEventNamesArr()
    {
        List<string> list = new List<string>();
        return list.ToArray();
    }

    public int[] GetTrackingEventCompPctArr()
    {
        List<int> list = new List<int>();
        return list.ToArray();
    }

    /// <summary>
    /// Configured events are filtered by IsActive, but every team event is appended as it is,
    /// active or not.
    /// </summary>
    public SocialEvent[] GetActiveEvents()
    {
        List<SocialEvent> list = new List<SocialEvent>();
        foreach (List<SocialEvent> current in _events.Values)
        {
            for (int i = 0; i < current.Count; i++)
            {
                SocialEvent socialEvent = current[i];
                if (socialEvent.IsActive())
                {
                    list.Add(socialEvent);
                }
            }
        }

        List<SocialEvent> teamEvents = GetTeamEvents();
        if (teamEvents != null)
        {
            list.AddRange(teamEvents);
        }

        return list.ToArray();
    }

    /// <summary>
    /// Takes at most one event per type: the first in list order that is inactive and starts after
    /// now. Upcoming team events are copied straight from the challenge service.
    /// </summary>
    public SocialEvent[] GetUpcomingEvents()
    {
        List<SocialEvent> list = new List<SocialEvent>();
        foreach (List<SocialEvent> current in _events.Values)
        {
            for (int i = 0; i < current.Count; i++)
            {
                SocialEvent socialEvent = current[i];
                if (!socialEvent.IsActive() && socialEvent.GetStartTime() > Util.GetUTCSeconds())
                {
                    list.Add(socialEvent);
                    break;
                }
            }
        }

        List<SocialEvent> upcomingTeamEvents = ServiceManager.ChallengeService.UpcomingTeamEvents;
        if (upcomingTeamEvents != null)
        {
            list.AddRange(upcomingTeamEvents);
        }

        return list.ToArray();
    }

    /// <summary>
    /// Asynchronous. A success stores the raw reply and builds the PVP events in getEventsSuccess;
    /// a failure is only logged.
    /// </summary>
    public void GetPVPEvents()
    {
        ServiceManager.M3AClient.GetPVPEvents(getEventsSuccess, getEventsFail);
    }

    private void getEventsSuccess(IDictionary<string, object> data)
    {
        Log.Debug(typeof(SocialEventsManager), "GET EVENTS DATA");
        Log.Debug(typeof(SocialEventsManager), gs.data.JSON.Stringify(data));
        _pvpData = data;
        initPVPEvents();
    }

    private void getEventsFail(APIError data)
    {
        Log.Debug(typeof(SocialEventsManager), data.Message);
    }

    /// <summary>
    /// Both lookups read the "events" object of the last successful PVP reply, keyed by event id;
    /// before any reply they give false and null.
    /// </summary>
    public bool HasPVPEvent(string eventId)
    {
        bool flag = false;
        if (_pvpData != null)
        {
            IDictionary<string, object> dictionary = Data.Opt<IDictionary<string, object>>(_pvpData, "events", null);
            if (dictionary != null)
            {
                flag = dictionary.ContainsKey(eventId);
            }
        }

        return flag;
    }

    public IDictionary<string, object> GetPVPEvent(string eventId)
    {
        IDictionary<string, object> result = null;
        if (_pvpData != null)
        {
            IDictionary<string, object> dictionary = Data.Opt<IDictionary<string, object>>(_pvpData, "events", null);
            if (dictionary != null)
            {
                result = Data.Opt<IDictionary<string, object>>(dictionary, eventId, null);
            }
        }

        return result;
    }

    /// <summary>
    /// For each type in PVP_EVENT_TYPES, gathers the entries under "events" whose "type" string
    /// equals type.ToString(). Only EndOfContentEvent is constructed here, so a matching entry of
    /// any other listed type adds nothing. A list is stored only when its type has no key yet; a
    /// later reply can refill it only because LoadEventData clears the dictionary first.
    /// </summary>
    private void initPVPEvents()
    {
        if (_pvpData != null)
        {
            IDictionary<string, object> dictionary = Data.Opt<IDictionary<string, object>>(_pvpData, "events", null);
            if (dictionary != null)
            {
                foreach (Type type in PVP_EVENT_TYPES)
                {
                    List<SocialEvent> list = new List<SocialEvent>();
                    foreach (string current in dictionary.Keys)
                    {
                        IDictionary<string, object> dictionary2 = Data.Opt<IDictionary<string, object>>(dictionary, current, null);
                        if (dictionary2 != null)
                        {
                            string text = Data.Opt<string>(dictionary2, "type", null);
                            if (!string.IsNullOrEmpty(text))
                            {
                                if (text == type.ToString())
                                {
                                    if (text == typeof(EndOfContentEvent).ToString())
                                    {
                                        EndOfContentEvent endOfContentEvent = new EndOfContentEvent();
                                        endOfContentEvent.InitFromJson(current, dictionary2);
                                        list.Add(endOfContentEvent);
                                    }
                                }
                            }
                        }
                    }

                    if (!_events.ContainsKey(type))
                    {
                        _events.Add(type, list);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds reward items from the event's finalRewards list, looked up with the dotted key. An
    /// entry is kept only with a non-empty type and a positive amount, so an entry with amount 0 is
    /// dropped. The result is an empty list, not null, when the data, event or list is missing.
    /// </summary>
    public List<SerializedRedeemableItem> GetRewardsForPVPEvent(string eventId)
    {
        List<SerializedRedeemableItem> list = new List<SerializedRedeemableItem>();
        if (_pvpData != null)
        {
            IDictionary<string, object> dictionary = Data.Opt<IDictionary<string, object>>(_pvpData, "events", null);
            if (dictionary != null)
            {
                if (dictionary.ContainsKey(eventId))
                {
                    IList<object> list2 = Data.Opt<IList<object>>(dictionary, eventId + ".finalRewards", null);
                    if (list2 != null)
                    {
                        foreach (IDictionary<string, object> current in list2)
                        {
                            string text = Data.Opt<string>(current, "type", string.Empty);
                            int num = Data.Opt<int>(current, "amount", 0);
                            if (num > 0 && !string.IsNullOrEmpty(text))
                            {
                                SerializedRedeemableItem serializedRedeemableItem = new SerializedRedeemableItem();
                                serializedRedeemableItem.Id = text;
                                serializedRedeemableItem.Count = num;
                                list.Add(serializedRedeemableItem);
                            }
                        }
                    }
                }
            }
        }

        return list;
    }

    private void onConfigChanged()
    {
        LoadData();
    }

    /// <summary>
    /// Team events are replaced as a whole from the challenge service. Their dialogs are shown only
    /// in the world state with no action running; there the intro check runs before the reward
    /// check, and the chain is pushed even with no team events.
    /// </summary>
    private void onEventsChanged()
    {
        _liveEvents = ServiceManager.ChallengeService.CurrentTeamEvents;
        if (GameManager.State == GameState.WORLD)
        {
            if (GameManager.ActionFSM.GetState() == null)
            {
                if (_liveEvents != null && _liveEvents.Count > 0)
                {
                    foreach (SocialEvent current in _liveEvents)
                    {
                        checkShowEventIntro(current);
                        checkShowEventReward(current);
                    }
                }

                GameManager.ActionFSM.PushChainLast();
            }
        }
    }

    /// <summary>
    /// Calls Init and PrintEventStatus on the config's own instances and stores those same objects
    /// under typeof(T).
    /// </summary>
    private void initEventType<T>(List<T> events) where T : SocialEvent
    {
        List<SocialEvent> list = new List<SocialEvent>();
        foreach (T current in events)
        {
            current.Init();
            current.PrintEventStatus();
            list.Add(current);
        }

        _events.Add(typeof(T), list);
    }

    /// <summary>
    /// Configured and PVP events, one list per event type, looked up by exact type.
    /// </summary>
    private Dictionary<Type, List<SocialEvent>> _events;
    /// <summary>
    /// Team events from the challenge service; null until onEventsChanged first runs.
    /// </summary>
    private List<SocialEvent> _liveEvents;
    /// <summary>
    /// Raw reply from the last successful PVP request; null until one succeeds.
    /// </summary>
    private IDictionary<string, object> _pvpData;
    /// <summary>
    /// Types that initPVPEvents builds lists for; each entry's "type" is compared with
    /// Type.ToString().
    /// </summary>
    public static List<Type> PVP_EVENT_TYPES = new List<Type>
    {
        typeof(EndOfContentEvent)
    };
}
