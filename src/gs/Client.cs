using System;
using System.Collections.Generic;
using System.IO;
using gs.analytics;
using gs.async;
using gs.chat;
using gs.clan;
using gs.configuration;
using gs.crm;
using gs.data;
using gs.di;
using gs.gifting;
using gs.id;
using gs.oob;
using gs.persist;
using gs.pvp;
using gs.quest;
using gs.servertime;
using gs.services;
using gs.state;
using events = gs.events;

namespace gs
{
	/// <summary>
	/// The services runtime, built from the descriptor M3AClient writes. It runs locally: the
	/// state and every registered Persistable are kept on disk under the engine's persistent data
	/// path, the clock is the device's, the config is the descriptor's config0 and the first state
	/// its state0. What would go to the game's server (clans, chat, mail, gifts, friends, pvp,
	/// challenges, CRM, analytics) goes to the in-process server stand-in.
	/// The client id is the descriptor's device identifier. Each answer of the server carries its
	/// time, against which the device's clock is checked. A request goes at once; its answer, and
	/// what the answer raises, comes at a later frame, as over a network.
	/// </summary>
	public class Client : AsyncOpManager, Analytics, CustomerRelationshipManager, Gifting, IdentityManager,
		PVPEventManager, ServerTime, events.ServerEvents, OOBManager, Information
	{
		private DefaultStateManager _state;
		private DefaultConfiguration _config;
		private Dictionary<string, OOBSource> _oobSources = new Dictionary<string, OOBSource>();
		// The device's clock counts as valid while it is within this of the server's.
		private const long CLOCK_TOLERANCE_MS = 5 * 60 * 1000;
		private bool _connected;
		private long? _serverClockOffset;
		// Answers and pushes of the server with the frame they came in, handed on at a later frame as
		// a network's would come.
		private Queue<KeyValuePair<int, Action>> _answers = new Queue<KeyValuePair<int, Action>>();

		public Client(IDictionary<string, object> descriptor)
		{
			ClientId = Data.Opt(descriptor, "deviceIdentifier", "local");
			Persistence = new FilePersistence(Path.Combine(UnityEngine.Application.persistentDataPath, "gs"), storageChanged);
			_state = new DefaultStateManager(Persistence, this, Data.Opt<IDictionary<string, object>>(descriptor, "state0"));
			_config = new DefaultConfiguration(Data.Opt<IDictionary<string, object>>(descriptor, "config0") ?? new Dictionary<string, object>());
			// Connecting tells the server's time.
			Send("time", null);
			// The player's display data (its name), as the server keeps the player's record.
			DisplayData = Data.Opt<IDictionary<string, object>>(Send("id.display", Data.Obj("ids", Data.Obj(ClientId, true))), "r.info." + ClientId);
			ClanManager = new DefaultClanManager(this);
			ChatManager = new DefaultChatManager(this);

			// The quest manager is the class the descriptor's "di" names, built over this runtime.
			object questType;
			IDictionary<string, object> di = Data.Opt<IDictionary<string, object>>(descriptor, "di");
			Type type = di != null && di.TryGetValue("gs.quest.QuestManager", out questType) ? Type.GetType((string)questType) : null;
			QuestManager = (QuestManager)Activator.CreateInstance(type ?? typeof(DefaultQuestManager), null, _config, _state, null, this, null);
			if (QuestManager is Lifecycle)
			{
				((Lifecycle)QuestManager).OnStartup();
			}
		}

		public string ClientId { get; private set; }

		public Persistence Persistence { get; private set; }

		public QuestManager QuestManager { get; private set; }

		public ClanManager ClanManager { get; private set; }

		public ChatManager ChatManager { get; private set; }

		public IDictionary<string, object> State { get { return _state.State; } }

		public IDictionary<string, object> Config { get { return _config.data; } }

		public string SocialId
		{
			get { return _state.SocialId ?? string.Empty; }
			set { _state.SocialId = value; }
		}

		public Analytics Analytics { get { return this; } }
		public CustomerRelationshipManager CRM { get { return this; } }
		public Gifting Gifting { get { return this; } }
		public IdentityManager IdentityManager { get { return this; } }
		public PVPEventManager pvp { get { return this; } }
		public ServerTime ServerTime { get { return this; } }
		public events.ServerEvents ServerEvents { get { return this; } }
		public OOBManager OOB { get { return this; } }

		public event EventHandler OnStateChange { add { _state.OnChange += value; } remove { _state.OnChange -= value; } }
		public event EventHandler OnSocialConnect { add { _state.OnSocialConnect += value; } remove { _state.OnSocialConnect -= value; } }
		public event EventHandler OnConfigChange { add { _config.OnChange += value; } remove { _config.OnChange -= value; } }
		public event EventHandler OnStorageFailure;
		public event EventHandler OnStorageAvailable;

		/// <summary>
		/// Keeps the state on disk, then trades out-of-band data with the server.
		/// </summary>
		public void Update()
		{
			_state.Update();
			Dictionary<string, object> request = Data.Obj();
			processRequest(request);
			Send("oob", request, (IDictionary<string, object> response) => processResponse(Data.Opt<IDictionary<string, object>>(response, "r")));
		}

		/// <summary>
		/// Hands on what the server answered or pushed before this frame; what that brings on comes
		/// a frame later. GS.Init's runner calls this each frame.
		/// </summary>
		public void DeliverAnswers()
		{
			while (_answers.Count > 0 && _answers.Peek().Key < UnityEngine.Time.frameCount)
			{
				_answers.Dequeue().Value();
			}
		}

		/// <summary>
		/// Keeps an answer or a push of the server for a later frame.
		/// </summary>
		public void Later(Action answer)
		{
			_answers.Enqueue(new KeyValuePair<int, Action>(UnityEngine.Time.frameCount, answer));
		}

		/// <summary>
		/// Sends an op to the server stand-in at once; its answer goes to answer at a later frame.
		/// </summary>
		public void Send(string op, IDictionary<string, object> args, Action<IDictionary<string, object>> answer)
		{
			IDictionary<string, object> response = Send(op, args);
			Later(() => answer(response));
		}

		public void FireGameEvent(string trigger)
		{
			Send("event", Data.Obj("trigger", trigger));
		}

		/// <summary>
		/// Sends an op to the server stand-in and returns its answer; the answer tells whether the
		/// server is reached and what its clock says.
		/// </summary>
		public IDictionary<string, object> Send(string op, IDictionary<string, object> args)
		{
			IDictionary<string, object> response = GameServer.Server.Call(ClientId, op, args);
			_connected = response != null;
			if (Data.Has<long>(response, "time"))
			{
				_serverClockOffset = Data.Get<long>(response, "time") - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
				if (OnServerTimeUpdate != null) OnServerTimeUpdate(this, EventArgs.Empty);
			}
			return response;
		}

		/// <summary>
		/// Sends an op and, at a later frame, hands its "r" to success, or an APIError with the
		/// server's message to failure.
		/// </summary>
		public void Call(string op, IDictionary<string, object> args, Action<IDictionary<string, object>> success, Action<APIError> failure)
		{
			Send(op, args, (IDictionary<string, object> response) =>
			{
				if (Data.Opt(response, "status", false))
				{
					if (success != null) success(Data.Get<IDictionary<string, object>>(response, "r"));
				}
				else if (failure != null)
				{
					failure(new APIError(Data.Opt(response, "error", "unknown error")));
				}
			});
		}

		// AsyncOpManager

		/// <summary>
		/// The answer calls back at a later frame; the handler is the op's, and an op cancelled
		/// before then calls back no more.
		/// </summary>
		public AsyncOpHandler AsyncOp(string name, IDictionary<string, object> data = null, AsyncOpCallback callback = null)
		{
			AsyncOpCall op = new AsyncOpCall(callback);
			Send(name, data, op.Answer);
			return op;
		}

		// Analytics

		public void TrackEvent(string id, IDictionary<string, object> values = null)
		{
			Send("analytics.event", Data.Obj("id", id, "values", values));
		}

		public void TrackMTX(MTXTrackingData trackingData, Action<bool> callback = null)
		{
			Send("analytics.mtx", Data.Obj("productId", trackingData.ProductId, "quantity", trackingData.Quantity,
				"marketId", trackingData.MarketId, "storeTransactionId", trackingData.StoreTransactionId, "responseCode", trackingData.ResponseCode),
				(IDictionary<string, object> response) =>
				{
					if (callback != null)
					{
						callback(Data.Opt(response, "status", false));
					}
				});
		}

		public void Flush()
		{
		}

		// CustomerRelationshipManager: the server answers a trigger with the chain of events it holds for it.

		public CustomerRelationshipEvent checkForEvent(string trigger)
		{
			IList<object> events = crmEvents(trigger);
			return events.Count > 0 ? new ServerCRMEvent(this, events) : null;
		}

		public bool isEventAvailable(string trigger)
		{
			return crmEvents(trigger).Count > 0;
		}

		private IList<object> crmEvents(string trigger)
		{
			return Data.Opt<IList<object>>(Send("crm.check", Data.Obj("trigger", trigger)), "r.events") ?? new List<object>();
		}

		public List<string> GetAvailableTriggers()
		{
			return new List<string>();
		}

		// Gifting

		public void Request(string groupId, string type, IDictionary<string, object> parameters = null, Action<bool, string> callback = null)
		{
			Send("gift.request", Data.Obj("group", groupId, "type", type, "params", parameters), (IDictionary<string, object> response) =>
			{
				if (callback != null) callback(Data.Opt(response, "status", false), Data.Get<string>(response, "r.id"));
			});
		}

		public void Fulfill(string groupId, string requestId, Action<bool> callback = null)
		{
			giftOp("gift.fulfill", groupId, requestId, callback);
		}

		public void Accept(string groupId, string requestId, Action<bool> callback = null)
		{
			giftOp("gift.accept", groupId, requestId, callback);
		}

		public void GetItems(string groupId, Action<bool, List<object>> callback = null)
		{
			Send("gift.items", Data.Obj("group", groupId), (IDictionary<string, object> response) =>
			{
				if (callback != null) callback(Data.Opt(response, "status", false), Data.Get<List<object>>(response, "r.items"));
			});
		}

		private void giftOp(string op, string groupId, string requestId, Action<bool> callback)
		{
			Send(op, Data.Obj("group", groupId, "request", requestId), (IDictionary<string, object> response) =>
			{
				if (callback != null) callback(Data.Opt(response, "status", false));
			});
		}

		// IdentityManager: the player is the client id; display data is kept by the server.

		public string DisplayName { get { return Data.Get<string>(DisplayData, "name"); } }
		public string DisplayImage { get { return Data.Get<string>(DisplayData, "image"); } }
		public IDictionary<string, object> DisplayData { get; private set; }
		public bool Connected { get { return _connected; } }
		public string UserId { get { return ClientId; } }

		public void ChangeDisplayName(string name, Action<IDictionary<string, object>> success, Action<APIError> failure) { changeDisplay(Data.Obj("name", name), success, failure); }
		public void ChangeDisplayImage(string url, Action<IDictionary<string, object>> success, Action<APIError> failure) { changeDisplay(Data.Obj("image", url), success, failure); }
		public void ChangeDisplayData(IDictionary<string, object> data, Action<IDictionary<string, object>> success, Action<APIError> failure) { changeDisplay(Data.Obj("data", data), success, failure); }
		public void Verify(string userId, Action<IDictionary<string, object>> success, Action<APIError> failure) { Call("id.verify", Data.Obj("userId", userId), success, failure); }
		public void Create(string userId, string password, Action<IDictionary<string, object>> success, Action<APIError> failure) { Call("id.create", Data.Obj("userId", userId, "password", password), success, failure); }
		public void Validate(string code, Action<IDictionary<string, object>> success, Action<APIError> failure) { Call("id.validate", Data.Obj("code", code), success, failure); }
		public void Login(string userId, string password, Action<IDictionary<string, object>> success, Action<APIError> failure) { Call("id.login", Data.Obj("userId", userId, "password", password), success, failure); }
		public void Logout(Action<IDictionary<string, object>> success, Action<APIError> failure) { Call("id.logout", null, success, failure); }
		public void ResetPassword(string userId, Action<IDictionary<string, object>> success, Action<APIError> failure) { Call("id.reset", Data.Obj("userId", userId), success, failure); }
		public void ValidatePassword(string code, string password, Action<IDictionary<string, object>> success, Action<APIError> failure) { Call("id.password", Data.Obj("code", code, "password", password), success, failure); }
		public void GetFriends(Action<IDictionary<string, object>> success, Action<APIError> failure) { Call("id.friends", null, success, failure); }
		public void GetDisplayInfo(IDictionary<string, object> ids, Action<IDictionary<string, object>> success, Action<APIError> failure) { Call("id.display", Data.Obj("ids", ids), success, failure); }

		private void changeDisplay(IDictionary<string, object> change, Action<IDictionary<string, object>> success, Action<APIError> failure)
		{
			Call("id.change", change, (IDictionary<string, object> r) =>
			{
				DisplayData = Data.Get<IDictionary<string, object>>(r, "display");
				if (success != null) success(r);
			}, failure);
		}

		// PVPEventManager: the server holds the pvp events and their groups; an op on an event sends the player's
		// score for it as the state holds it (the state the game's server keeps of the player).

		public event EventHandler OnUserIdChange;

		public IDictionary<string, object> getEvents(Action<IDictionary<string, object>> success, Action<APIError> failure) { return pvpOp("pvp.events", null, success, failure); }
		public IDictionary<string, object> getGroup(string eventId, Action<IDictionary<string, object>> success, Action<APIError> failure) { return pvpOp("pvp.group", eventId, success, failure); }
		public IDictionary<string, object> updateScore(string eventId, Action<IDictionary<string, object>> success, Action<APIError> failure) { return pvpOp("pvp.score", eventId, success, failure); }
		public void claimReward(string eventId, Action<IDictionary<string, object>> success, Action<APIError> failure) { pvpOp("pvp.claim", eventId, success, failure); }
		public void calculateReward(string eventId, Action<IDictionary<string, object>> success, Action<APIError> failure) { pvpOp("pvp.calculate", eventId, success, failure); }
		public void ackReward(string eventId, Action<IDictionary<string, object>> success, Action<APIError> failure) { pvpOp("pvp.ack", eventId, success, failure); }

		/// <summary>
		/// The answer comes later, to success or failure; none is known on return.
		/// </summary>
		private IDictionary<string, object> pvpOp(string op, string eventId, Action<IDictionary<string, object>> success, Action<APIError> failure)
		{
			Call(op, Data.Obj("eventId", eventId, "score", eventId != null ? Data.Opt<object>(State, eventId + "Score", null) : null), success, failure);
			return null;
		}

		// ServerTime: the server's clock, as its last answer told it.

		public event EventHandler OnServerTimeUpdate;

		/// <summary>
		/// False until the server has told its time, and while the device's clock is set away from it.
		/// </summary>
		public bool IsClockValid()
		{
			return _serverClockOffset.HasValue && Math.Abs(_serverClockOffset.Value) <= CLOCK_TOLERANCE_MS;
		}

		// ServerEvents: the server pushes no events.

		public event EventHandler<GSServerEvent> OnEvent;

		// OOBManager

		public void register(string key, OOBSource source)
		{
			_oobSources[key] = source;
		}

		public void unregister(string key)
		{
			_oobSources.Remove(key);
		}

		public void processRequest(IDictionary<string, object> request)
		{
			foreach (KeyValuePair<string, OOBSource> pair in _oobSources)
			{
				object part = pair.Value.oobBuildRequest();
				if (part != null)
				{
					request[pair.Key] = part;
				}
			}
		}

		public void processResponse(IDictionary<string, object> response)
		{
			foreach (KeyValuePair<string, OOBSource> pair in new List<KeyValuePair<string, OOBSource>>(_oobSources))
			{
				if (response != null && response.ContainsKey(pair.Key))
				{
					pair.Value.oobProcessResponse(response[pair.Key]);
				}
			}
		}

		// Information: the client record is kept by the server.

		public void SetIdentifier<T>(string identifier, T value)
		{
			Send("client.set", Data.Obj("name", identifier, "value", value));
		}

		public T GetIdentifier<T>(string identifier)
		{
			return Data.Opt<IDictionary<string, object>>(Send("client.get", null), "r.identifiers").Opt<T>(identifier);
		}

		private void storageChanged(bool ok)
		{
			EventHandler handler = ok ? OnStorageAvailable : OnStorageFailure;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
