/*
 * Configures an endless-run PVP event from JSON, picks each next level from several pools, records
 * the player's best run and pays rank rewards after the event ends. InitFromJson fills the pools
 * and thresholds. GetLevelName then checks the pools in a fixed priority order against the live
 * board in BoardUtil.InGameModel, keeping the last pick and a desperation flag between calls.
 * CompleteLevel stores the run's step count as the score. After the end time, SetActive(false) in
 * the world state can show the reward dialog, and successClaimReward grants the reward and clears
 * the score. Play and start cutoffs are EndGameBuffer and StartGameBuffer seconds before the end.
 */
using System;
using System.Collections.Generic;
using gs.util;
using gs.data;
using gs;

[System.Serializable]
public class EndOfContentEvent : PVPEvent {
  public const string START_LEVELS = "start_levels";
  public const string SECOND_LEVELS = "second_levels";
  public const string HARD_LEVELS = "hard_levels";
  public const string DEFAULT_LEVELS = "levels";
  public const string DESPERATION_LEVEL = "desperation_level";
  public const string LOW_MOVES = "low_moves";
  public const string MOVES_TRIGGER = "moves_trigger";

  public List<string> Levels;
  public List<string> HardLevels;
  public List<string> StartLevels;
  public List<string> SecondLevels;
  public int MovesTrigger;
  public int LowMoves;
  public string DesperationLevel;
  /// <summary>
  /// Set when the desperation pool is chosen and cleared only when a start level is chosen, so the
  /// desperation level is served at most once between start-level picks.
  /// </summary>
  private bool usedDesperation;
  public int Moves;
  public int EndGameBuffer;
  public int StartGameBuffer;
  /// <summary>
  /// Last level returned. It is dropped from the next pool when that pool has more than one entry,
  /// and it is returned again unchanged when the chosen pool is empty.
  /// </summary>
  string prevLevel = string.Empty;

  public override string Name { get { return Localizer.Key("turtle_tracks_event_name"); } }
  public int BestScore { get { return PlayerState.GetEventScore(EventId); } }

  public override void Init() {
    // currently does nothing
  }

  public override void InitFromJson(string eventId, IDictionary<string, object> json) {
    base.InitFromJson(eventId, json);
    StartLevels = parseLevelsToList(json, START_LEVELS);
    SecondLevels = parseLevelsToList(json, SECOND_LEVELS);
    Levels = parseLevelsToList(json, DEFAULT_LEVELS);
    HardLevels = parseLevelsToList(json, HARD_LEVELS);
    DesperationLevel = Data.Opt(json, DESPERATION_LEVEL, string.Empty);
    LowMoves = Data.Opt(json, LOW_MOVES, 0);
    // With no config, LowMoves is 0 and MovesTrigger is 30. The desperation level then needs 0
    // moves left, and hard levels need at least 30 moves left.
    MovesTrigger = Data.Opt(json, MOVES_TRIGGER, 30);
    Moves = Data.Opt(json, "moves", 10);
    EndGameBuffer = Data.Opt(json, "end_buffer", 30);
    StartGameBuffer = Data.Opt(json, "start_buffer", 60);
    // Defaults to GameManager.MaxPlayableLevel, which IsActive compares against the player's
    // highest completed level.
    _minLevel = Data.Opt(json, "min_level", GameManager.MaxPlayableLevel);
  }

  /// <summary>
  /// Returns an empty list, never null, when the key is absent. The foreach casts each element to
  /// string, so a non-string entry throws InvalidCastException.
  /// </summary>
  private List<string> parseLevelsToList(IDictionary<string, object> json, string key) {
    var outLevels = new List<string>();
    var jsonLevels = Data.Opt(json, key, (IList<object>)null);
    if (jsonLevels != null) {
      foreach (string level in jsonLevels) {
        outLevels.Add(level);
      }
    }

    return outLevels;
  }

  /// <summary>
  /// movesLeft starts at int.MaxValue, so with no board or moves model the comparison fails.
  /// Example: LowMoves 0 and 0 moves left gives true if the level is configured and not yet used.
  /// </summary>
  private bool canUseDesperationLevel() {
    // Make sure we only get the desperation level at the end of a board, in case something bad
    // happened before it ended (like unforeseen powerups interacting or moves being stolen)
    int movesLeft = int.MaxValue;
    if (BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyMovesModel != null) {
      movesLeft = BoardUtil.InGameModel.MyMovesModel.MovesLeft;
    }

    return !string.IsNullOrEmpty(DesperationLevel) && !usedDesperation && movesLeft <= LowMoves;
  }

  /// <summary>
  /// True from the menu (no in-game model) or before the first step of the current run. If a board
  /// exists but has no path tracker, this is false.
  /// </summary>
  private bool canUseStartLevels() {
    bool exists = StartLevels != null && StartLevels.Count > 0;
    bool isMenu = BoardUtil.InGameModel == null; // started a game from the menu
    bool isCurrentGame = BoardUtil.InGameModel != null
        && BoardUtil.InGameModel.MyInfinitePathTracker != null
        && BoardUtil.InGameModel.MyInfinitePathTracker.StepsTaken == 0;

    return exists && (isMenu || isCurrentGame);
  }

  /// <summary>
  /// Checked after the start and desperation pools, so in practice it applies once steps have been
  /// taken but before the first board is cleared.
  /// </summary>
  private bool canUseSecondLevels() {
    bool isCurrentGame = BoardUtil.InGameModel != null
        && BoardUtil.InGameModel.MyInfinitePathTracker != null
        && BoardUtil.InGameModel.MyInfinitePathTracker.BoardsCleared == 0;
    bool exists = SecondLevels != null && SecondLevels.Count > 0;

    return isCurrentGame && exists;
  }

  /// <summary>
  /// Missing models leave boardsCleared at 0, which fails the boardsCleared &gt; 1 check. Hard
  /// levels therefore need a live board with at least two boards cleared.
  /// </summary>
  private bool canUseHardLevels() {
    int movesLeft = 0, boardsCleared = 0;
    if (BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyMovesModel != null) {
      movesLeft = BoardUtil.InGameModel.MyMovesModel.MovesLeft;
      if (BoardUtil.InGameModel.MyInfinitePathTracker != null) {
        boardsCleared = BoardUtil.InGameModel.MyInfinitePathTracker.BoardsCleared;
      }
    }

    return movesLeft >= MovesTrigger && HardLevels != null && HardLevels.Count > 0 && boardsCleared > 1;
  }

  /// <summary>
  /// Priority order is start, desperation, second, hard, then default. Each pool is copied so
  /// removing prevLevel never alters the configured lists. Example: pool {a, b} with prev a leaves
  /// {b}, so b is returned. Pool {a} keeps a.
  /// </summary>
  public string GetLevelName() {
    List<string> levelsPool;
    if (canUseStartLevels()) {
      usedDesperation = false;
      levelsPool = new List<string>(StartLevels);
    } else if (canUseDesperationLevel()) {
      usedDesperation = true;
      levelsPool = new List<string>() { DesperationLevel };
    } else if (canUseSecondLevels()) {
      levelsPool = new List<string>(SecondLevels);
    } else if (canUseHardLevels()) {
      levelsPool = new List<string>(HardLevels);
    } else {
      levelsPool = new List<string>(Levels);
    }

    if (levelsPool.Count > 1) {
      // Don't give players the same level back to back to back
      levelsPool.Remove(prevLevel);
    }
    if (levelsPool != null && levelsPool.Count > 0) {
      // The integer Range excludes its maximum, so every index from 0 to Count-1 can be picked.
      int choice = UnityEngine.Random.Range(0, levelsPool.Count);
      prevLevel = levelsPool[choice];
    }

    return prevLevel;
  }

  /// <summary>
  /// All four conditions must hold. The schedule window is half-open: active at _startTime,
  /// inactive at _endTime.
  /// </summary>
  public override bool IsActive() {
    long now = Util.GetUTCSeconds();
    bool isScheduled = now >= _startTime && now < _endTime;
    bool isCurrent = !string.IsNullOrEmpty(EventId) && ServiceManager.SocialEventsManager.HasPVPEvent(EventId);
    bool isMinLevel = PlayerState.MaxLevelCompleted >= _minLevel;
    bool isConfigEnabled = GameConfig.instance.TurtleTracksEnabled;

    return (isConfigEnabled && isScheduled && isCurrent && isMinLevel);
  }

  /// <summary>
  /// The end argument is ignored. Only the id and two default levels are set.
  /// </summary>
  public override void SetFakeEvent(long end) {
    EventId = "FAKE";
    Levels = new List<string>() { "0_0_ip", "0_1_ip" };
  }

  public override void TurnOff() {
    EventId = string.Empty;
  }

  public override void PrintEventStatus() {
    Log.Debug(typeof(EndOfContentEvent), Name + " is " + (IsActive() ? "ON" : "OFF"));
  }

  /// <summary>
  /// The broadcast lets listeners such as the badge refresh. Turning off while in the world, after
  /// the end time and with a stored score, opens the reward dialog.
  /// </summary>
  public override void SetActive(bool flag) {
    base.SetActive(flag);
    WorldEventManager.TriggerEvent(WorldEventType.END_OF_CONTENT_EVENT_CHANGED, null);
    if (!flag && GameManager.State == GameState.WORLD && CanShowRewardDialog()) {
      ShowRewardDialog();
    }
  }

  /// <summary>
  /// The intro is shown only while no score is recorded and before the StartGameBuffer cutoff.
  /// </summary>
  public override void ShowIntroDialog() {
    if (PlayerState.GetEventScore(EventId) == 0 && !IsStartTimeOver()) {
      base.ShowIntroDialog();
      GameManager.ActionFSM.Chain(new ActionEndOfContentEventMenu(firstTime: true, replay: false));
    }
  }

  /// <summary>
  /// The score is steps taken. It is stored only when strictly greater than the best, so a tie
  /// keeps the old value. UpdateScore runs in either case.
  /// </summary>
  public void CompleteLevel(InfinitePathTracker goalTracker) {
    if (goalTracker != null) {
      ServiceManager.Analytics.MatchMarathonRoundEnd(goalTracker.StepsTaken, goalTracker.BoardsCleared);
      GameManager.PostGameInfo.score = goalTracker.StepsTaken;
      GameManager.PostGameInfo.oldHighScore = BestScore;
      GameManager.PostGameInfo.infinitePath = true;
      bool newHighScore = GameManager.PostGameInfo.score > GameManager.PostGameInfo.oldHighScore;
      GameManager.PostGameInfo.newHighScore = newHighScore;
      if (newHighScore) {
        PlayerState.SetEventScore(EventId, GameManager.PostGameInfo.score);
      }
      UpdateScore();
    }
  }

  /// <summary>
  /// Needs both the end time reached and a stored score. successClaimReward removes that score.
  /// </summary>
  public override bool CanShowRewardDialog() {
    bool isComplete = IsComplete() && PlayerState.HasEventScore(EventId);
    return isComplete;
  }

  protected override void successClaimReward(IDictionary<string, object> data) {
    Log.Debug(typeof(EndOfContentEvent), "CLAIM REWARD FOR EOC EVENT");
    Log.Debug(typeof(EndOfContentEvent), JSON.Stringify(data));

    // Parse rewards
    int rank = getRank();

    // If the player's Rank did not enter in any one of the 5 (or whatever they configure) rank buckets,
    // then they get nothing.
    if (PVPRewards != null && rank > 0 && rank <= PVPRewards.Count) {
      // Rank starts at 1 and goes up, but PVPRewards is 0 - index'ed, so...
      var rewards = PVPRewards[rank-1];
      if (rewards != null) {
        var pvpLoot = RedeemableItem.Create(rewards);
        if (pvpLoot != null) {
          GiveRewards(pvpLoot);
          // HUD hide, rewards menu and HUD restore are appended to the end of the action queue in
          // that order.
          GameManager.ActionFSM.PushLast(new ActionSetHUDState(HUDState.NONE));
          GameManager.ActionFSM.PushLast(new ActionRewardsMenu(
            pvpLoot,
            Localizer.Key("turtle_tracks_event_name"),
            Localizer.Key("you_placed", rank.ToString()),
            GetGiftBoxTypeFromRank(rank)));
          GameManager.ActionFSM.PushLast(new ActionSetHUDState(HUDState.ALL));
        }
      }
    }

    // Runs whether or not a reward was granted, including for ranks outside the configured range.
    PlayerState.RemoveEventScore(EventId);
  }

  /// <summary>
  /// Same granting path as a claim, but the stored score is kept.
  /// </summary>
  public void DEBUG_GiveRewards(int rank) {
    if (PVPRewards != null && rank > 0 && rank <= PVPRewards.Count) {
      var rewards = PVPRewards[rank - 1];
      if (rewards != null) {
        var pvpLoot = RedeemableItem.Create(rewards);
        if (pvpLoot != null) {
          GiveRewards(pvpLoot);
          GameManager.ActionFSM.PushLast(new ActionSetHUDState(HUDState.NONE));
          GameManager.ActionFSM.PushLast(new ActionRewardsMenu(
            pvpLoot,
            Localizer.Key("turtle_tracks_event_name"),
            Localizer.Key("you_placed", rank.ToString()),
            GetGiftBoxTypeFromRank(rank)));
          GameManager.ActionFSM.PushLast(new ActionSetHUDState(HUDState.ALL));
        }
      }
    }
  }

  /// <summary>
  /// Ranks 1 to 3 map to gold, silver and bronze. Any other rank gets the default box.
  /// </summary>
  private GiftBoxType GetGiftBoxTypeFromRank(int rank) {
    GiftBoxType type;
    switch (rank) {
      case 1: type = GiftBoxType.GOLD; break;
      case 2: type = GiftBoxType.SILVER; break;
      case 3: type = GiftBoxType.BRONZE; break;
      default: type = GiftBoxType.DEFAULT; break;
    }

    return type;
  }

  public override bool IsComplete() {
    var now = Util.GetUTCSeconds();

    return now >= _endTime;
  }

  public bool IsPlayTimeOver() {
    var now = Util.GetUTCSeconds();
    // Example: end 10000 with buffer 30 makes play time over from 9970.
    return now >= _endTime - EndGameBuffer;
  }

  /// <summary>
  /// Returns zero outside [start, end - EndGameBuffer). Example: now 9900, end 10000, buffer 30
  /// gives 70 seconds.
  /// </summary>
  public virtual TimeSpan PlayTimeLeft() {
    long difference = 0;

    long startTime = GetStartTime();
    long endTime = GetEndTime() - EndGameBuffer;
    long now = Util.GetUTCSeconds();

    if (now >= startTime && now < endTime) {
      difference = endTime - now;
    }

    return new TimeSpan(0, 0, 0, (int)difference);
  }

  public bool IsStartTimeOver() {
    var now = Util.GetUTCSeconds();
    // With the default buffer of 60, this becomes true one minute before the end.
    return now >= _endTime - StartGameBuffer;
  }

  /// <summary>
  /// Same calculation as PlayTimeLeft, but with StartGameBuffer as the cutoff.
  /// </summary>
  public virtual TimeSpan StartTimeLeft() {
    long difference = 0;

    long startTime = GetStartTime();
    long endTime = GetEndTime() - StartGameBuffer;
    long now = Util.GetUTCSeconds();

    if (now >= startTime && now < endTime) {
      difference = endTime - now;
    }

    return new TimeSpan(0, 0, 0, (int)difference);
  }

  public static EndOfContentEvent Get() {
    return ServiceManager.SocialEventsManager.GetActiveEvent<EndOfContentEvent>();
  }
}
