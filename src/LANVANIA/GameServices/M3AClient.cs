using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using LANVANIA.GameServices;

namespace LANVANIA.GameServices
{
    /// <summary>
    /// This is the internal GameService for M3A
    /// </summary>
    public class M3AClient : MonoBehaviour, M3AClientInterface
    {
        private static readonly gs.log.Logger _logger = gs.LoggerFactory.GetLogger<M3AClient>();
        private static readonly gs.log.Logger _cheatLogger = gs.LoggerFactory.GetLogger("cheat");
        private bool _didWarnOnStorageFailure = false;

        private IPersistableMap _persistence;
        /// <summary>
        /// Game State
        /// </summary>
        public IPersistableMap Persistence
        {
            // Null until GS init completes. Callers must check for null or wait for InitService's
            // callback.
            get
            {
                IPersistableMap persistence = null;

                if (IsGSInitialized)
                    persistence = _persistence;

                return persistence;
            }
        }

        /// <summary>
        /// Clan Manager for all clan data
        /// </summary>
        public ClanManagerAccess ClanAccess { get; private set; }

        public ChatManagerAccess ChatAccess { get; private set; }

        /// <summary>
        /// The GS Quest Manager
        /// </summary>
        public gs.quest.QuestManager QuestManager
        {
            // Null until GS init completes.
            get
            {
                gs.quest.QuestManager questManager = null;

                if (IsGSInitialized)
                    questManager = gs.GS.Api.QuestManager;

                return questManager;
            }
        }

        public GiftingAccess GiftingAccess { get; private set; }

        public IPlayerIdentityAccess PlayerIdAccess { get; private set; }

        public IChallengeManager ChallengeManager { get; private set; }

        // Events
        /// <summary>
        /// State Changed Event
        /// Called when the GS state changes
        /// </summary>
        public LANVANIAEvent StateChangedEvent { get; private set; }

        /// <summary>
        /// Config changed Event
        /// Called when the GS config changes
        /// </summary>
        public LANVANIAEvent ConfigChangedEvent { get; private set; }

        /// <summary>
        /// Server Events
        /// </summary>
        public LANVANIAEvent<string, IDictionary<string, object>> ServerEvent { get; private set; }

        public LANVANIAEvent SocialConnectEvent { get; private set; }

        /// <summary>
        /// Whether this service has been initialized or not.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Whether the underlying GS client is ready for use or not.
        /// </summary>
        public bool IsGSInitialized { get; private set; }

        /// <summary>
        /// Convenience method for checking local clock validity
        /// </summary>
        /// <value>True if the clock is valid.</value>
        public bool IsClockValid{
            get
            {
                bool clockValid = false;

                // False before GS init, whatever the device clock is.
                if (IsGSInitialized)
                    clockValid = gs.GS.Api.ServerTime.IsClockValid();
                
                return clockValid;
            }
        }

        public string AppId
        {
            get
            {
                string appId = null;
                appId = "2168";
                return appId;
            }
        }

        private LANVANIAEvent OnInitCallbacks { get; set; }

        private static SocialFriend _admin;

        private void Awake()
        {
            // _admin is static and is rebuilt in every Awake. The admin name is read from
            // localization at that moment. IsAdmin and Admin need Awake to have run.
            _admin = new SocialFriend("admin", I2.Loc.ScriptLocalization.admin_name, new LocalPictureLoader("Textures/ProfilePictures/Admin"), true);

            // The events are created here, so InitService and the GS handlers rely on Awake having
            // already run.
            StateChangedEvent = new LANVANIAEvent();
            ConfigChangedEvent = new LANVANIAEvent();
            ServerEvent = new LANVANIAEvent<string, IDictionary<string, object>>();
            SocialConnectEvent = new LANVANIAEvent();
            OnInitCallbacks = new LANVANIAEvent();
        }

        public void InitService(Action callback)
        {
            if (callback != null)
            {
                // Callbacks are queued here and run once, from the GS init completion below. That
                // queue is invoked and cleared only there, so a callback registered after
                // initialization has finished is not run by this class.
                OnInitCallbacks.Register(() =>
                {
                    Util.SafeInvoke(callback);
                });
            }

            // IsInitialized is set before init() runs, so a second InitService call only queues
            // its callback and never starts the backend a second time.
            if (!IsInitialized)
            {
                IsInitialized = true;
                init();
            }
        }


        private void init()
        {
            // LaxParse accepts the single-quoted literal. "di" maps interface names to the
            // implementation names the GS library should build.
            var descriptor = gs.data.JSON.LaxParse<IDictionary<string, object>>(@"{
                    'gameId' : 'safarismash',
                    'version' : 2,
                    'di' : {
                        'gs.quest.QuestManager': 'BulletproofQuestManager',
                        'gs.metrics.MetricsService': 'gs.metrics.NullMetricsService'
                    }
                }");

            // setGSEndpoint adds entries to "di", so the descriptor must still hold the parsed
            // "di" dictionary when this runs.
            setGSEndpoint(descriptor);
            setCRMEndpoint(descriptor);
            setConfig0(descriptor);
            setState0(descriptor);
            //Default to no local reset
            descriptor["reset"] = false;

            setAppVersion(descriptor);
            setAppId(descriptor);
            setLocale(descriptor);
            setStore(descriptor);
            setSocialId(descriptor);
            setPlatform(descriptor);
            setDeviceIdentifier(descriptor);
            setIDFA(descriptor);

            // "di" comes from the literal above and may already hold the soak-mode null backend
            // entries from setGSEndpoint. The authentication mapping is added for every mode.
            IDictionary<string, object> di = gs.data.Data.Get<IDictionary<string, object>>(descriptor, "di");
            di["gs.security.Authentication"] = "gs.security.HMACAuthentication";

            // This check runs after setDeviceIdentifier, so a device id stored under this
            // PlayerPrefs key replaces the system identifier in the descriptor.
            if (PlayerPrefs.HasKey("player_obfuscation_id"))
            {
                string obfuscatedKey = PlayerPrefs.GetString("player_obfuscation_id");
                descriptor["deviceIdentifier"] = obfuscatedKey;
                Log.Warning(this, "Signed in with obfuscated device id '" + obfuscatedKey + "'");
            }

            
            Log.Debug(this, "Initializing GS w/descriptor\n" + gs.data.JSON.Stringify(descriptor));
            gs.GS.Init(descriptor, () =>
            {
                // This must be set first. SetIdentifier and every guarded property check it, and
                // SetIdentifier on the next line would otherwise do nothing.
                IsGSInitialized = true;

                SetIdentifier(ClientRecordType.store, ServiceManager.AppStore.Name);
                gs.GS.Api.OnStateChange += HandleOnStateChange;
                gs.GS.Api.OnConfigChange += HandleOnConfigChange;
                gs.GS.Api.ServerEvents.OnEvent += HandleOnServerEvent;
                gs.GS.Api.OnSocialConnect += HandleSocialConnectEvent;

                // The access wrappers must exist before HandleOnConfigChange runs. CheckClanFlag
                // skips its work while ClanAccess is null and calls ChatAccess when the flag
                // differs.
                _persistence = new PersistableState(gs.GS.Api.Persistence);
                ClanAccess = new ClanManagerAccess(gs.GS.Api.ClanManager);
                ChatAccess = new ChatManagerAccess(gs.GS.Api.ChatManager);
                GiftingAccess = new GiftingAccess(gs.GS.Api.Gifting);
                PlayerIdAccess = new PlayerIdentityAccess(gs.GS.Api.IdentityManager);

                ChallengeManager = new AsyncOpChallengeManager(gs.GS.Api);

                // The config handler is called by hand so GameConfig is built and the clan flag
                // applied for the first config. This happens before ChallengeService.Init and
                // before waiting callbacks run.
                HandleOnConfigChange(this, EventArgs.Empty);
                ServiceManager.ChallengeService.Init();

                ServiceManager.PlayerDisplayDataTracker.Init();

                //Any class waiting to hear when GS is initialized gets called here.
                if (OnInitCallbacks != null)
                {
                    // Invoke, then Clear, so each queued callback fires exactly once.
                    OnInitCallbacks.Invoke();
                    OnInitCallbacks.Clear();
                }

            }, null);

            // This runs as soon as GS.Init has been called, which can be before the completion
            // callback above.
            ServiceManager.Analytics.AppInitStart();
        }

        private void setConfig0(IDictionary<string, object> descriptor)
        {
            IDictionary<string, object> config0 = GameConfig.LoadJsonToObj();
            descriptor["config0"] = config0;
        }

        private void setState0(IDictionary<string, object> descriptor)
        {
            object state0 = gs.data.JSON.Parse<object>(Resources.Load<TextAsset>("GameServices/state0").text);
            descriptor["state0"] = state0;
        }

        private void setPlatform(IDictionary<string, object> descriptor)
        {
            string platform = gs.util.PlatformUtils.GetPlatform();
            // The "platform" key is left out when the platform is unknown.
            if (platform != null)
            {
                descriptor["platform"] = platform;
            }
        }

        private void setDeviceIdentifier(IDictionary<string, object> descriptor)
        {
            string deviceIdentifier = SystemInfo.deviceUniqueIdentifier;


            descriptor["deviceIdentifier"] = deviceIdentifier;
        }

        private void setAppVersion(IDictionary<string, object> descriptor)
        {
            descriptor["appVersion"] = Application.version;
        }

        private void setSocialId(IDictionary<string, object> descriptor)
        {
        }

        private void setAppId(IDictionary<string, object> descriptor)
        {
            string appId = this.AppId;
            if (appId != null)
            {
                descriptor["appId"] = appId;
                Log.Info(this, "Using appId " + appId);
            }
        }

        public void setGSEndpoint(IDictionary<string, object> descriptor)
        {
            // Soak runs swap the backend and analytics for null implementations and set no
            // http.url.
            if (GameManager.TrueSoakActive)
            {
                IDictionary<string, object> di = gs.data.Data.Get<IDictionary<string, object>>(descriptor, "di");
                di["gs.backend.Backend"] = "gs.backend.NullBackend";
                di["gs.analytics.Analytics"] = "gs.analytics.NullAnalytics";
            }
            else
            {
                string endpointURL = ServiceManager.Environment.GSEndpoint;

                string endpointTag = ServiceManager.Environment.Tag;

                if (endpointURL != null)
                {
                    Log.Info(this, string.Format("GS is connecting to {0} server at {1}", endpointTag, endpointURL));
                    // The dotted key sets the nested path under "http".
                    gs.data.Data.Set(descriptor, "http.url", endpointURL);
                }
                else
                {
                    Log.Error(this, "GS Endpoint is not defined!");
                }
            }
        }

        private void setCRMEndpoint(IDictionary<string, object> descriptor)
        {
            string endpointURL = ServiceManager.Environment.CrmEndpoint;

            if (endpointURL != null)
            {
                // The "crm.url" key is left out entirely when no CRM endpoint is configured.
                Log.Info(this, string.Format("CRM is connecting at {0}", endpointURL));
                gs.data.Data.Set(descriptor, "crm.url", endpointURL);
            }
        }

        private static void setLocale(IDictionary<string, object> descriptor)
        {
            descriptor["locale"] = Locale.GetLocale();
        }

        private static void setStore(IDictionary<string, object> descriptor)
        {
            string storeName = ServiceManager.AppStore.Name;

            descriptor["store"] = storeName;
        }

        private static void setIDFA(IDictionary<string, object> descriptor)
        {
            // An empty string is used in place of null, so "idfa" is always present in the
            // descriptor.
            string idfa = ServiceManager.AttributionService.AdvertiserId ?? string.Empty;

            descriptor["idfa"] = idfa;
        }

        private void HandleOnStateChange(object sender, EventArgs e)
        {
            Log.Debug(this, "gs handle state change");
            StateChangedEvent.Invoke();
        }

        private void HandleOnConfigChange(object sender, EventArgs e)
        {
            Log.Debug(this, "gs handle config change");
            // GameConfig must be rebuilt before CheckClanFlag reads GameConfig.instance and before
            // listeners hear the change.
            GameConfig.CreateInstance();
            CheckClanFlag();
            ConfigChangedEvent.Invoke();
        }

        private void HandleStorageFailure(object sender, EventArgs e)
        {
            // The warning shows once per failure streak. HandleStorageAvailable re-arms it.
            if (!_didWarnOnStorageFailure)
            {
                // An A/B test flag picks the plain Okay dialog over the one with a Help button
                // that opens SupportLink.
                if (GameConfig.instance.AbTests.HideStorageSupportLink)
                    MenuManager.ShowWarning(Localizer.Key("storage_failure_title"), Localizer.Key("storage_failure_message"), WarningController.ButtonCategories.Okay);
                else
                    MenuManager.ShowWarning(Localizer.Key("storage_failure_title"), Localizer.Key("storage_failure_message"), WarningController.ButtonCategories.HelpClose, () => { SupportLink(); }, null);
                _didWarnOnStorageFailure = true;
            }
        }

        private void HandleStorageAvailable(object sender, EventArgs e)
        {
            _didWarnOnStorageFailure = false;
        }

        private void HandleOnServerEvent(object sender, EventArgs e)
        {
            Log.Debug(this, "gs handle server event");
            // Event args that are not a GSServerEvent are ignored and not forwarded.
            var gsServerEvent = e as gs.GSServerEvent;
            if (gsServerEvent != null)
            {
                ServerEvent.Invoke(gsServerEvent.Type, gsServerEvent.Data);
            }
        }

        private void HandleSocialConnectEvent(object sender, EventArgs eventArgs)
        {
            Log.Debug(this, "gs handle social connect");
            SocialConnectEvent.Invoke();
        }

        public void CheckClanFlag()
        {
            var clansEnabled = GameConfig.instance.Mode.ClansEnabled;

            // Clan, chat and challenge services are switched only when the config flag differs
            // from the current clan state. Before GS init, ClanAccess is null and nothing happens.
            if (ClanAccess != null && ClanAccess.IsEnabled != clansEnabled)
            {
                if (clansEnabled)
                {
                    ClanAccess.Enable();
                    ChatAccess.Enable();
                    ServiceManager.ChallengeService.Enable();
                }
                else
                {
                    ClanAccess.Disable();
                    ChatAccess.Disable();
                    ServiceManager.ChallengeService.Disable();
                    // The world event is raised only on disable, so game systems can drop clan UI.
                    WorldEventManager.TriggerEvent(WorldEventType.CLANS_DISABLED);
                }
            }
        }

        // M3AClientInterface Implementation

        public string ClientId
        {
            get
            {
                string id = null;
                if (IsGSInitialized)
                    id = gs.GS.Api.ClientId;
                return id;
            }
        }

        public IDictionary<string, object> State
        {
            get
            {
                IDictionary<string, object> state = null;

                if (IsGSInitialized)
                    state = gs.GS.Api.State;

                return state;
            }
        }

        public IDictionary<string, object> Config
        {
            get
            {
                IDictionary<string, object> config = null;
                if (IsGSInitialized)
                    config = gs.GS.Api.Config;
                return config;
            }
        }



        public string SocialId
        {
            get
            {

                // Unlike the other guarded getters, this returns an empty string, not null, before
                // GS init. The setter drops the value in that case.
                string socialId = string.Empty;
                if (IsGSInitialized) socialId = gs.GS.Api.SocialId;

                return socialId;
            }
            set
            {
                if (IsGSInitialized)
                {
                    gs.GS.Api.SocialId = value;
                }
            }
        }

        public SocialFriend Admin
        {
            get { return _admin; }
        }

        public void SetIdentifier(ClientRecordType type, string value)
        {
            // Ignored before GS init. The store identifier is set again on completion for that
            // reason.
            if (IsGSInitialized)
            {
                gs.GS.Api.SetIdentifier(type.ToString(), value);
                Log.Debug(this, string.Format("Client record '{0}' set to: {1}", type.ToString(), value));
            }
        }

        public T GetIdentifier<T>(string target)
        {
            // default(T) until GS init completes.
            T result = default(T);

            if (IsGSInitialized)
            {
                result = gs.GS.Api.GetIdentifier<T>(target);
            }

            return result;
        }

        /// <summary>
        /// Executes an asynchronous operation given a request payload and a continuation callback.
        /// </summary>
        /// <param name="opInfo">The operation to run: its endpoint, its parameters, the key of its data and how to process a successful response.</param>
        /// <param name="callback">Callback to fire with the response code and the processed result, or null on failure.</param>
        public void AsyncOp<TRaw, VProcessed>(Op<TRaw, VProcessed> opInfo, Action<ResponseCode, VProcessed> callback) where VProcessed : class
        {
            if (IsGSInitialized)
            {
                // With a null callback the request is not sent at all. When GS is not initialized,
                // nothing is sent and the callback is never called.
                if (callback != null)
                {
                    gs.GS.Api.AsyncOp(opInfo.Endpoint, opInfo.Params,
                    delegate (IDictionary<string, object> res)
                    {
                        IntermediateOpResponse<TRaw> parsedResponse = ParseResponse<TRaw>(res, opInfo.DataKey);

                        if (parsedResponse.Status == ResponseCode.Ok)
                        {
                            // ProcessSuccessfulResponse runs only on Ok. On failure the callback
                            // gets null, which is why VProcessed is constrained to a reference
                            // type.
                            VProcessed processedResult = opInfo.ProcessSuccessfulResponse(parsedResponse.Data);
                            Log.Debug(this, String.Format("GS:{0} Successful \nresponse{1} \nargs{2}", opInfo.Endpoint, gs.data.JSON.Stringify(res), gs.data.JSON.Stringify(opInfo.Params)));
                            callback(parsedResponse.Status, processedResult);
                        }
                        else
                        {
                            Log.Warning(this, String.Format("GS:{0} {1} \nresponse{2} \nargs{3}", opInfo.Endpoint, parsedResponse.ErrorDetails, gs.data.JSON.Stringify(res), gs.data.JSON.Stringify(opInfo.Params)));

                            // Every failed async op is also reported to analytics under
                            // "backend_async_op".
                            ServiceManager.Analytics.AppError("backend_async_op", parsedResponse.ErrorDetails);
                            callback(parsedResponse.Status, null);
                        }
                    });
                }
                else
                {
                    Log.Warning(this, "Executing an async op with a null callback, probably unintended.");
                }
            }
        }

        private bool _updateServer = false;
        private Coroutine _updateServerCoroutine;

        public void UpdateServer()
        {
            _updateServer = true;
            checkUpdateServer();
        }

        public void ResetState()
        {
        }

        private static IntermediateOpResponse<T> ParseResponse<T>(IDictionary<string, object> res, string dataKey)
        {
            ResponseCode status = ResponseCode.Failed;
            string errorDetails = null;
            T data = default(T);

            IDictionary<string, object> r;
            bool requestIsValidLoop;
            // A response counts only when it has an "r" dictionary and a bool "status" at the top
            // level. For example, {"status":true,"r":{"status":"ok","items":[...]}} with dataKey
            // "items" gives Ok and the items. Only the presence of r.status is checked, not its
            // value.
            if (Util.TryGetValue<IDictionary<string, object>>(res, "r", out r) && Util.TryGetValue<bool>(res, "status", out requestIsValidLoop))
            {
                string responseMessage;
                if (requestIsValidLoop && Util.TryGetValue<string>(r, "status", out responseMessage))
                {
                    // A null dataKey means the caller wants no payload, so Ok comes back with
                    // default(T) data.
                    if (dataKey == null)
                    {
                        status = ResponseCode.Ok;
                    }
                    else if (Util.TryGetValue<T>(r, dataKey, out data))
                    {
                        status = ResponseCode.Ok;
                    }
                    else
                    {
                        errorDetails = "Error parsing gs data object with key \"" + dataKey + "\"";
                    }
                }
                else
                {
                    errorDetails = "Error in gs response " + status;
                }
            }

            // Message for very specific errors
            if (gs.data.Data.Has<string>(res, "_error.message"))
            {
                errorDetails = gs.data.Data.Get<string>(res, "_error.message");
            }
            return new IntermediateOpResponse<T>(status, data, errorDetails);
        }


        public bool IsAdmin(string id)
        {
            return id == _admin.Id;
        }

        /// <summary>
        /// Track an event with an id and optional associated data
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="values"></param>
        public void TrackEvent(string eventId, IDictionary<string, object> values = null)
        {
            // TrackEvent, TrackMTX and FlushAnalytics do not check IsGSInitialized and go straight
            // to gs.GS.Api.
            gs.GS.Api.Analytics.TrackEvent(eventId, values);
        }

        /// <summary>
        /// This calls into the GS abstraction for MTX events.
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="values"></param>
        public void TrackMTX(string productId, IDictionary<string, object> values = null)
        {
            // Each listed key is copied from values into the tracking record, and Quantity is read
            // as an int.
            gs.analytics.MTXTrackingData trackingData = new gs.analytics.MTXTrackingData(productId);
            trackingData.LoccountryCd = gs.data.Data.Get<string>(values, "loccountry_cd");
            trackingData.LoccurrCd = gs.data.Data.Get<string>(values, "loccurr_cd");
            trackingData.LoccurrVal = gs.data.Data.Get<string>(values, "loccurr_val");
            trackingData.MarketId = gs.data.Data.Get<string>(values, "market_id");
            trackingData.ProductDetails = gs.data.Data.Get<Dictionary<string, object>>(values, "product_details");
            trackingData.Quantity = gs.data.Data.Get<int>(values, "quantity");
            trackingData.ResponseCode = gs.data.Data.Get<string>(values, "response_code");
            trackingData.StoreTransactionId = gs.data.Data.Get<string>(values, "store_transaction_id");
            gs.GS.Api.Analytics.TrackMTX(trackingData, null);
        }

        /// <summary>
        /// Flush all analytics events to be sent to the server
        /// </summary>
        public void FlushAnalytics()
        {
            gs.GS.Api.Analytics.Flush();
        }

        public gs.crm.CustomerRelationshipEvent CheckForCRMEvent(string trigger)
        {
            gs.crm.CustomerRelationshipEvent crmEvent = null;

            if (IsGSInitialized)
                crmEvent = gs.GS.Api.CRM.checkForEvent(trigger);

            return crmEvent;
        }

        /// <summary>
        /// Overlays a delta onto a json object. If the delta was not found, produces the original json object.
        /// If the delta could not be overlayed, produces an empty string -- whatever the original delta path in config was, it was 
        /// too malformed to be used.  
        /// 
        /// This will allow failure in live, but prints warnings along the way.
        /// </summary>
        /// <param name="deltaName"> Use the leaf name of the delta field in dictionary. </param>
        /// <param name="originalLevelJson"> Json level file string.</param>
        /// <returns> A string level file with the delta overlayed onto it, </returns>
        public string OverlayLevelDelta(string deltaName, string originalLevelJson)
        {
            // For example, deltaName "level12" is looked up in Config at "deltaConfigs.level12".
            string wholeDeltaPath = "deltaConfigs." + deltaName;
            string json = OverlayDeltaFromDictionary(Config, wholeDeltaPath, originalLevelJson);
            return json;
        }

        /// <summary>
        /// Overlays a delta onto a json object. If the delta was not found, produces the original json object.
        /// If the delta could not be overlayed, produces an empty string -- whatever the original delta path in config was, it was 
        /// too malformed to be used.  
        /// 
        /// This will allow failure in live, but prints warnings along the way.
        /// </summary>
        /// <param name="deltaDictionary"> Any dictionary containing delta data at the given deltaPath.  EX. A config dictionary.</param>
        /// <param name="deltaPath"> A qualified name to a delta in a delta dictionary.</param>
        /// <param name="originalJson"> Json string you want changed.  This case is specific to level json files</param>
        /// <returns> A string file with the delta overlayed onto it, </returns>
        public static string OverlayDeltaFromDictionary(IDictionary<string, object> deltaDictionary, string deltaPath, string originalJson)
        {
            // The original JSON is returned unchanged when the path is null, absent, or holds
            // something that is not a list.
            string json = originalJson;

            //Delta found
            if (deltaPath != null && gs.data.Data.Has(deltaDictionary, deltaPath))
            {
                IList<object> deltaObj = gs.data.Data.Get<IList<object>>(deltaDictionary, deltaPath);
                if (deltaObj != null)
                {
                    json = OverlayDeltaFromRawObject(deltaObj, originalJson);
                }
                else
                {
                    Log.Warning(typeof(M3AClient), "The Config 'has' the given delta, but it could not be parsed." +
                    "The delta is probably malformed: " + deltaPath);
                    _logger.Error("The Config 'has' the given delta, but it could not be parsed." +
                    "The delta is probably malformed: " + deltaPath);
                }
            }
            //Delta does not exist, normal flow.
            else
            {
                Log.Debug(typeof(M3AClient), "Path not found in config: " + deltaPath);
            }
            return json;
        }

        /// <summary>
        /// Overlays an IList that modifies a JSON onto the originalString.
        /// </summary>
        /// <param name="deltaObj">Delta C# Object Modifying the Original String.</param>
        /// <param name="originalJson">The original String to be modified by the delta.</param>
        /// <returns> If the original is not valid json, an empty string; otherwise a json string that has the delta overlayed on it. </returns>
        public static string OverlayDeltaFromRawObject(IList<object> deltaObj, string originalJson)
        {
            IDictionary<string, object> originalDictionary = null;
            // If the level json was able to be parsed
            try
            {
                // Only ArgumentException is caught here. Any other parse exception reaches the
                // caller.
                originalDictionary = gs.data.JSON.Parse<IDictionary<string, object>>(originalJson);
            }
            catch (ArgumentException e)
            {
                Log.Warning(typeof(M3AClient), "Delta could not be overlayed, the original isn't valid json." + e);
                _logger.Error("Delta could not be overlayed, the original isn't valid json." + e);
            }

            // Stays empty when the original could not be parsed, so callers get "" rather than the
            // unmodified level.
            string stringJSON = string.Empty;

            if (originalDictionary != null)
            {
                IDictionary<string, object> result = gs.data.Data.ApplyDelta(originalDictionary, deltaObj);
                stringJSON = gs.data.JSON.Stringify(result);
            }

            return stringJSON;
        }


        /// <summary>
        /// Generates a delta, with the given subdirectory as root of both json files.
        /// ex. If subDir is "levelInfo", the root of the delta is 'levelInfo'.
        /// The data from the differences will then be a value of the levelInfo subDir.
        /// </summary>
        /// <param name="subDir">Root subdirectory of both files.</param>
        /// <param name="originalJson">Original Json file name to be changed into the second file, file as a string.</param>
        /// <param name="newJson">New Json file name to be diffed from the original, file as a string.</param>
        /// <returns>An IList that is a valid GS delta.</returns>
        public static IList<object> GenerateDeltaFromSubDir(string subDir, string originalJson, string newJson)
        {
            IDictionary<string, object> resultOrig = getFileDelta(subDir, originalJson);
            IDictionary<string, object> resultNew = getFileDelta(subDir, newJson);
            return gs.data.Data.GetDelta(resultOrig, resultNew);
        }

        /// <summary>
        /// Gets a delta of a single file.
        /// </summary>
        /// <param name="subDir">Subdirectory to be saved under for root.</param>
        /// <param name="json">Json file name to be added to dictionary.</param>
        /// <returns></returns>
        private static IDictionary<string, object> getFileDelta(string subDir, string json)
        {
            // Each side is wrapped under subDir before diffing. For example, with subDir
            // "levelInfo" and json {"moves":20} this gives {"levelInfo":{"moves":20}}, so every
            // delta path starts with "levelInfo".
            IDictionary<string, object> jsonDictionary = gs.data.JSON.Parse<IDictionary<string, object>>(json);
            // use the subdir as the root
            var result = new Dictionary<string, object>();
            result.Add(subDir, jsonDictionary);
            return result;
        }


        /// <summary>
        /// Generates a delta for only strings that have been given. Returns whatever GS tells me back basically.
        /// Does have an error checking when it tries to parse the json, by defining null objects at the start of the method
        /// and then catching when GS parsing fails.
        /// </summary>
        /// <param name="originalJson">Original Json file name to be changed into the second file, file as a string.</param>
        /// <param name="newJson">New Json file name to be diffed from the original, file as a string.</param>
        /// <returns>An IList, should be valid GS delta, if there are no problems parsing the json string. Otherwise produces null object.</returns>
        public static IList<object> GenerateDelta(string originalJson, string newJson)
        {
            IDictionary<string, object> originalDict = null;

            try
            {
                originalDict = gs.data.JSON.Parse<IDictionary<string, object>>(originalJson);
            }
            catch (ArgumentException e)
            {
                Log.Warning(typeof(M3AClient), "Delta could not be generated, the original isn't valid json." + e);
                _logger.Error("Delta could not be generated, the original isn't valid json." + e);
            }


            IDictionary<string, object> newDict = null;
            try
            {
                newDict = gs.data.JSON.Parse<IDictionary<string, object>>(newJson);
            }
            catch (ArgumentException e)
            {
                Log.Warning(typeof(M3AClient), "Delta could not be generated, the new isn't valid json." + e);
                _logger.Error("Delta could not be generated, the new isn't valid json." + e);
            }

            IList<object> delta = null;

            // Returns null if either side failed to parse, so no delta is built from one valid
            // side.
            if (originalDict != null && newDict != null)
            {
                delta = gs.data.Data.GetDelta(originalDict, newDict);
            }

            return delta;
        }

        /// <summary>
        /// Logs a message to the cheat monitoring service
        /// </summary>
        /// <param name="fmt">The message to log</param>
        /// <param name="args">Parameters format into the message using placeholders (ex: {0})</param>
        public void LogCheater(string fmt, params object[] args)
        {
            _cheatLogger.Warn(fmt, args);
        }

        public void SupportLink()
        {
            string url = GameConfig.instance.SupportUrl;

            string clientId = ClientId;

            string fbid;
            string clientVersion;

            // fbid
            fbid = "Guest";
            clientVersion = DeviceManager.GetClientVersion();
            if (ServiceManager.SocialService.IsSocialConnected)
            {
                fbid = ServiceManager.SocialService.SocialId;
            }

            // The query is added straight to SupportUrl. Before GS init, clientId is null and
            // string.Format writes it as empty.
            url = string.Format(url + "?fbid={0}&clientId={1}&version={2}", fbid, clientId, clientVersion);
            Util.OpenUrl(url);
        }

        public void GoToStore()
        {
            string url = string.Empty;
            url = @"market://details?id=com.lanvania.safarismash.gp";
            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
        }

        public void RegisterForWarnings()
        {
            // Removing first keeps repeated RegisterForWarnings calls from adding the handlers
            // twice. Removing a handler that is not subscribed does nothing.
            gs.GS.Api.OnStorageAvailable -= HandleStorageAvailable;
            gs.GS.Api.OnStorageFailure -= HandleStorageFailure;

            gs.GS.Api.OnStorageAvailable += HandleStorageAvailable;
            gs.GS.Api.OnStorageFailure += HandleStorageFailure;
        }

        /// <summary>
        /// Exposes the GS event method on the GS library to the rest of the game.
        /// </summary>
        /// <param name="trigger">String id of the game event that happened.</param>
        public void FireEvent(string trigger)
        {
            if (IsGSInitialized)
            {
                gs.GS.Api.FireGameEvent(trigger);
            }
        }

        private void checkUpdateServer()
        {
            if (_updateServer && _updateServerCoroutine == null)
                _updateServerCoroutine = StartCoroutine(sendServerUpdate());
        }

        private IEnumerator sendServerUpdate()
        {
            // Waiting for the end of the frame lets several UpdateServer calls in one frame share
            // one gs Update. A second coroutine is not started while _updateServerCoroutine is
            // set.
            yield return new WaitForEndOfFrame();
            if (IsGSInitialized)
            {
                // The pending flag is cleared only when the Update was actually sent.
                gs.GS.Api.Update();
                _updateServer = false;
            }
            // The handle is cleared either way, so a later UpdateServer starts a new coroutine.
            _updateServerCoroutine = null;
        }

        public void GetPVPEvents(Action<IDictionary<string, object>> success, Action<gs.APIError> failure)
        {
            if (IsGSInitialized)
            {
                gs.GS.Api.pvp.getEvents(success, failure);
            }
        }

        public void GetPVPGroup(string eventId, Action<IDictionary<string, object>> success, Action<gs.APIError> failure)
        {
            if (IsGSInitialized)
            {
                gs.GS.Api.pvp.getGroup(eventId, success, failure);
            }
        }

        public void UpdatePVPScore(string eventId, Action<IDictionary<string, object>> success, Action<gs.APIError> failure)
        {
            if (IsGSInitialized)
            {
                gs.GS.Api.pvp.updateScore(eventId, success, failure);
            }
        }

        public void CalculatePVPReward(string eventId, Action<IDictionary<string, object>> success, Action<gs.APIError> failure)
        {
            if (IsGSInitialized)
            {
                gs.GS.Api.pvp.calculateReward(eventId, success, failure);
            }
        }

        public void ClaimPVPReward(string eventId, Action<IDictionary<string, object>> success, Action<gs.APIError> failure)
        {
            if (IsGSInitialized)
            {
                gs.GS.Api.pvp.ackReward(eventId, success, failure);
            }
        }
    }


    /// <summary>
    /// Holds the game's key/value state for gs persistence. It keeps its own dictionary and
    /// exchanges clones with the library.
    /// </summary>
    public class PersistableState : gs.persist.Persistable, IPersistableMap
    {
        private gs.persist.Persistence _persistence;
        private IDictionary<string, object> _data;

        public PersistableState(gs.persist.Persistence persistence)
        {
            _data = new Dictionary<string, object>();
            _persistence = persistence;
            // Registration happens in the constructor, so this instance takes part in persistence
            // from creation on.
            _persistence.register(this, null);
        }

        #region IPersistable Implementation

        public uint PersistableVersion
        {
            // The stored version is always 0, and recover does not look at storedVersion.
            get { return 0; }
        }

        public void recover(string key, uint storedVersion, IDictionary<string, object> blob)
        {
            // The blob is cloned so later changes by the library do not reach _data.
            _data = gs.data.Data.Clone(blob);
        }

        public IDictionary<string, object> persist(string key)
        {
            // A clone is returned so the library's copy cannot be changed through later Set or Del
            // calls.
            return gs.data.Data.Clone(_data);
        }

        #endregion

        #region IPersistableMap Implementation
        public bool Has<T>(string key)
        {
            return gs.data.Data.Has<T>(_data, key);
        }

        public T Get<T>(string key)
        {
            return gs.data.Data.Get<T>(_data, key);
        }

        /**
     * set a property, automatically trigger persistence
     */
        public void Set(string key, object value)
        {
            // Every Set or Del flushes at once, so a batch of changes causes one flush per key.
            // Both do nothing while _data is null.
            if (_data != null)
            {
                gs.data.Data.Set(_data, key, value);
                _persistence.flush(this);
            }
        }

        /**
     * delete a property, automatically trigger persistence
     */
        public void Del(string key)
        {
            if (_data != null)
            {
                gs.data.Data.Del(_data, key);
                _persistence.flush(this);
            }
        }

        #endregion
    }
}
