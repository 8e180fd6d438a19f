using System;
using System.Collections.Generic;
using gs.async;
using gs.configuration;
using gs.data;
using gs.di;
using gs.state;
using gs.system;

namespace gs.quest
{
	/// <summary>
	/// Quests from the config's "quests", keyed by id:
	/// {"unlock": req, "completion": {reqId: req}, "rewards": {...}, "expire": {"at": epoch ms}, "manual": bool},
	/// where a req is {"eval": path, "target": n}. The eval is a dotted path into the player's
	/// state, and the req is met once the number there (true counts as 1) reaches the target
	/// (1 when left out). A quest's state is kept in the player's state under "quests.&lt;id&gt;.state":
	/// Locked until unlocked, then Available; ActivateQuest makes it InProgress; once every
	/// completion req is met it is Completed (a manual quest is AbleToComplete until
	/// CompleteManualQuest); after "expire.at" an unfinished quest is Expired.
	/// </summary>
	public class DefaultQuestManager : QuestManager, Lifecycle
	{
		public const int LOCKED = 0;
		public const int AVAILABLE = 1;
		public const int IN_PROGRESS = 2;
		public const int ABLE_TO_COMPLETE = 3;
		public const int COMPLETED = 4;
		public const int REWARDS_GRANTED = 5;
		public const int EXPIRED = 6;

		protected const string CompletionRequirementsStr = "completion";

		protected log.Logger logger = LoggerFactory.GetLogger("quest");

		/// <summary>
		/// The quests' config, keyed by quest id; null when there are none.
		/// </summary>
		protected IDictionary<string, object> questsConfigData;

		private StateManager _stateManager;

		public DefaultQuestManager(SystemServices sys, Configuration config, StateManager stateManager, gs.expr.Parser parser, AsyncOpManager asyncOpManager, gs.environment.Environment env)
		{
			_stateManager = stateManager;
			questsConfigData = Data.Opt<IDictionary<string, object>>(config.data, "quests");
			config.OnChange += ReConfigureQuests;
			stateManager.OnChange += OnStateChange;
			stateManager.OnRecovered += getFreshUserQuestState;
		}

		public event EventHandler OnQuestStateChanged;

		protected IDictionary<string, object> UserState { get { return _stateManager.UserState; } }

		public void OnStartup()
		{
			InitQuests();
			RunChecks();
		}

		public void OnStateChange(object sender, EventArgs e)
		{
			RunChecks();
		}

		protected virtual void ReConfigureQuests(object sender, EventArgs e)
		{
			InitQuests();
			RunChecks();
		}

		protected virtual void getFreshUserQuestState(object sender, EventArgs e)
		{
			InitQuests();
			RunChecks();
		}

		/// <summary>
		/// Gives every configured quest a state, Locked when it has none yet.
		/// </summary>
		protected void InitQuests()
		{
			if (!Data.Has<IDictionary<string, object>>(UserState, "quests"))
			{
				UserState["quests"] = new Dictionary<string, object>();
			}
			foreach (string id in questIds())
			{
				if (GetQuestState(id) == null)
				{
					quests()[id] = Data.Obj("state", LOCKED);
				}
			}
		}

		public IDictionary<string, object> GetQuestConfig(string identifier)
		{
			object quest = null;
			if (identifier == null)
			{
				return questsConfigData;
			}
			return questsConfigData != null && questsConfigData.TryGetValue(identifier, out quest) ? Data.As(quest) : null;
		}

		public IDictionary<string, object> GetQuestState(string identifier)
		{
			object state = null;
			IDictionary<string, object> all = quests();
			return all != null && all.TryGetValue(identifier, out state) ? Data.As(state) : null;
		}

		public IDictionary<string, object> GetQuestStates(int state)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			foreach (string id in questIds())
			{
				if (stateOf(id) == state)
				{
					result[id] = GetQuestState(id);
				}
			}
			return result;
		}

		public IDictionary<string, object> GetReward(string identifier)
		{
			return Data.Opt<IDictionary<string, object>>(GetQuestConfig(identifier), "rewards");
		}

		/// <summary>
		/// Each completion requirement's current value: {reqId: {"progress": value}}.
		/// </summary>
		public IDictionary<string, object> GetProgress(string identifier)
		{
			Dictionary<string, object> progress = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> req in requirements(identifier))
			{
				Dictionary<string, object> item = new Dictionary<string, object>();
				ParseAndEvalReq(Data.As(req.Value), GetCompletionUState(identifier), item);
				progress[req.Key] = item;
			}
			return progress;
		}

		public bool IsCompleted(string identifier)
		{
			int state = stateOf(identifier);
			return state == COMPLETED || state == REWARDS_GRANTED;
		}

		public void ResetQuest(string identifier)
		{
			setState(identifier, LOCKED);
		}

		public bool CompleteManualQuest(string identifier)
		{
			return changeState(identifier, ABLE_TO_COMPLETE, COMPLETED);
		}

		/// <summary>
		/// An activated quest whose requirements are already met completes at once.
		/// </summary>
		public bool ActivateQuest(string Id)
		{
			bool activated = changeState(Id, AVAILABLE, IN_PROGRESS);
			if (activated)
			{
				RunCompletionRequirementsCheck();
			}
			return activated;
		}

		public bool ForceComplete(string id)
		{
			bool known = GetQuestState(id) != null;
			if (known)
			{
				setState(id, COMPLETED);
			}
			return known;
		}

		public void RunChecks()
		{
			RunUnlockRequirementsCheck();
			RunCompletionRequirementsCheck();
			RunExpireRequirementsCheck();
			RunRevertCompletionCheck();
		}

		public void RunUnlockRequirementsCheck()
		{
			foreach (string id in questIds())
			{
				if (stateOf(id) == LOCKED && CheckUnlockedRequirements(id, UserState))
				{
					setState(id, AVAILABLE);
				}
			}
		}

		public void RunCompletionRequirementsCheck()
		{
			foreach (string id in questIds())
			{
				if (stateOf(id) == IN_PROGRESS && requirementsMet(id))
				{
					setState(id, Data.Opt(GetQuestConfig(id), "manual", false) ? ABLE_TO_COMPLETE : COMPLETED);
				}
			}
		}

		public void RunExpireRequirementsCheck()
		{
			foreach (string id in questIds())
			{
				int state = stateOf(id);
				if (state != COMPLETED && state != REWARDS_GRANTED && state != EXPIRED && CheckExpireRequirements(id, UserState))
				{
					setState(id, EXPIRED);
				}
			}
		}

		/// <summary>
		/// A manual quest whose requirements no longer hold goes back to InProgress.
		/// </summary>
		public void RunRevertCompletionCheck()
		{
			foreach (string id in questIds())
			{
				if (stateOf(id) == ABLE_TO_COMPLETE && !requirementsMet(id))
				{
					setState(id, IN_PROGRESS);
				}
			}
		}

		/// <summary>
		/// Milliseconds until the quest expires; long.MaxValue for a quest that never does.
		/// </summary>
		public long GetTimeToExpiration(string id)
		{
			long at = Data.Opt<long>(GetQuestConfig(id), "expire.at");
			return at > 0 ? at - now() : long.MaxValue;
		}

		/// <summary>
		/// A quest without an unlock requirement is unlocked.
		/// </summary>
		protected bool CheckUnlockedRequirements(string id, IDictionary<string, object> state)
		{
			IDictionary<string, object> unlock = Data.Opt<IDictionary<string, object>>(GetQuestConfig(id), "unlock");
			return unlock == null || ParseAndEvalReq(unlock, state, null);
		}

		protected bool CheckExpireRequirements(string id, IDictionary<string, object> state)
		{
			long at = Data.Opt<long>(GetQuestConfig(id), "expire.at");
			return at > 0 && now() >= at;
		}

		/// <summary>
		/// Whether the requirement is met in state; its value is written to progress["progress"]
		/// when progress is given. A requirement without an eval, or whose value is no number or
		/// bool, throws.
		/// </summary>
		protected bool ParseAndEvalReq(IDictionary<string, object> req, IDictionary<string, object> state, IDictionary<string, object> progress)
		{
			string eval = Data.Get<string>(req, "eval");
			if (string.IsNullOrEmpty(eval))
			{
				throw new ArgumentException("Quest requirement has no eval");
			}
			object found = Data.Opt<object>(state, eval);
			double value = found is bool ? ((bool)found ? 1 : 0) : Convert.ToDouble(found ?? 0);
			if (progress != null)
			{
				progress["progress"] = value;
			}
			return value >= Convert.ToDouble(Data.Opt<object>(req, "target", 1));
		}

		/// <summary>
		/// The state the completion requirements are checked against: the player's state.
		/// </summary>
		protected IDictionary<string, object> GetCompletionUState(string id)
		{
			return UserState;
		}

		private bool requirementsMet(string id)
		{
			foreach (KeyValuePair<string, object> req in requirements(id))
			{
				if (!ParseAndEvalReq(Data.As(req.Value), GetCompletionUState(id), null))
				{
					return false;
				}
			}
			return true;
		}

		private IDictionary<string, object> requirements(string id)
		{
			return Data.Opt<IDictionary<string, object>>(GetQuestConfig(id), CompletionRequirementsStr) ?? new Dictionary<string, object>();
		}

		private List<string> questIds()
		{
			return questsConfigData == null ? new List<string>() : new List<string>(questsConfigData.Keys);
		}

		private IDictionary<string, object> quests()
		{
			return Data.Opt<IDictionary<string, object>>(UserState, "quests");
		}

		private int stateOf(string id)
		{
			return Data.Opt<int>(GetQuestState(id), "state", LOCKED);
		}

		private bool changeState(string id, int from, int to)
		{
			bool change = GetQuestState(id) != null && stateOf(id) == from;
			if (change)
			{
				setState(id, to);
			}
			return change;
		}

		private void setState(string id, int state)
		{
			IDictionary<string, object> quest = GetQuestState(id);
			if (quest == null)
			{
				return;
			}
			quest["state"] = state;
			if (OnQuestStateChanged != null)
			{
				OnQuestStateChanged(this, new QuestEventArgs(id));
			}
		}

		private static long now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}
	}
}
