/*
 * Gives global, lazily created access to the game's services through static properties. Each
 * getter checks its static field and, on first read, builds the service through ServiceFactory and
 * caches it for later reads. Most factory methods add the service as a component on a new child
 * GameObject of MyGameObject, so the first such read also creates the single ServiceManager
 * object, which is kept across scene loads. A few managers are built with new instead and belong
 * to no GameObject. Cached services live in static fields, apart from the manager instance.
 */
using UnityEngine;

using LANVANIA.EnvironmentConfig;
using LANVANIA.Purchasing;


/// <summary>
/// This class provides access to services.
/// </summary>
public class ServiceManager : MonoBehaviour
{	
	/// <summary>
	/// The single live manager, stored by Awake and cleared in OnDestroy.
	/// </summary>
	private static ServiceManager _instance;
	
	private static ISocialService _socialService;
	private static SocialNetworkLayer.ISocialLogin _socialLoginService;
	private static IMailService _mailService;
	private static LANVANIA.GameServices.M3AClientInterface _m3aClient;
	private static IAnalytics _analyticsService;
	private static IAuditLogger _auditLogger;
	private static IAchievementService _achievementService;
	private static ICrm _crmService;
	private static IEnvironment _environment;
	private static LANVANIA.Purchasing.IAppStore _appStore;
	private static IPurchaseService _purchaseService;
	private static IClanService _clanService;
	private static IClanGiftingService _clanGiftingService;
	private static IChatService _chatService;
	private static IChallengeService _challengeService;
	private static PlayerDisplayDataTracker _playerDisplayDataTracker;
	private static LANVANIA.AssetManager.AssetManager _AssetManager;
	private static SocialEventsManager _socialEventsManager;
	private static TimeManager _timeManager;
	private static LifeManager _lifeManager;
	private static TimedChestManager _timedChestManager;
	private static NotificationService _notificationService;
	private static AttributionService _attributionService;
	private static IAttributionProvider _attributionProvider;
	private static AdService _adService;
	private static IAdProvider _adProvider;
	private static GachaService _gachaService;
	private static IPlatformAchievementService _platformAchievementService;

	/// <summary>
	/// Parent for every component-based service. When no manager exists, AddComponent runs Awake at
	/// once, which stores the new component and marks it DontDestroyOnLoad before the assignment
	/// below stores it again; service children parented here therefore survive scene loads too.
	/// </summary>
	public static GameObject MyGameObject
	{
		get
		{
			if (_instance == null)
			{
				GameObject parentObject = new GameObject("Service Manager");
				_instance = parentObject.AddComponent<ServiceManager>();
			}
			return _instance.gameObject;
		}
	}

	/// <summary>
	/// The first manager to wake becomes the singleton; any later one destroys its whole GameObject
	/// so that services stay under one parent.
	/// </summary>
	void Awake()
	{		
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Clears the singleton so the next MyGameObject read builds a new manager object; the static
	/// service fields keep their values.
	/// </summary>
	void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// Every service property follows this pattern: a null field triggers the matching
	/// ServiceFactory call on first read, and later reads return the cached instance.
	/// </summary>
	public static ISocialService SocialService
	{
		get
		{
			if(_socialService == null)
			{
				_socialService = ServiceFactory.CreateDefaultSocialService();
			}
			return _socialService;
		}
		set
		{
			hotswap("social", ref _socialService, value);
		}
	}

	public static SocialNetworkLayer.ISocialLogin SocialLogin
	{
		get
		{
			if(_socialLoginService == null)
			{
				_socialLoginService = ServiceFactory.CreateDefaultSocialLoginService ();
			}
			return _socialLoginService;
		}
		set
		{
			hotswap("Social Login", ref _socialLoginService, value);
		}
	}

	public static LANVANIA.GameServices.M3AClientInterface M3AClient
	{
		get
		{	
			if (_m3aClient == null)
			{
				_m3aClient = ServiceFactory.CreateDefaultGSService();
			}
			return _m3aClient;
		}
		set
		{
			hotswap("m3a client", ref _m3aClient, value);
		}
	}
	
	/// <summary>
	/// Mail.Accept and Mail.Sender both go through here, so the first of those calls creates
	/// MailService under the manager object.
	/// </summary>
	public static IMailService Mail
	{
		get
		{
			if(_mailService == null)
			{
				_mailService = ServiceFactory.CreateDefaultMailService();
			}
			return _mailService;
		}
		set
		{
			hotswap("mail", ref _mailService, value);
		}
	}

	/// <summary>
	/// Names the runtime types on both sides, writing "null" for a missing one, so ("mail", null, a
	/// MailService) logs "The mail service was hotswapped from null to MailService".
	/// </summary>
	private static void logHotswap(string serviceName, object oldObject, object newObject)
	{
		string oldName = "null";
		string newName = "null";
		
		if (oldObject != null)
		{
			oldName = oldObject.GetType().Name;
		}
		if (newObject != null)
		{
			newName = newObject.GetType().Name;
		}
		
		Log.Debug(typeof(ServiceManager), string.Format("The {0} service was hotswapped from {1} to {2}",
			serviceName, oldName, newName));
	}

	public static IAnalytics Analytics
	{
		get
		{
			if(_analyticsService == null)
			{
				_analyticsService = ServiceFactory.CreateDefaultAnalytics();
			}
			return _analyticsService;
		}
		set
		{
			hotswap("analytics", ref _analyticsService, value);
		}
	}

	public static ICrm CRM
	{
		get
		{
			if(_crmService == null)
			{
				_crmService = ServiceFactory.CreateDefaultCrm();
			}
			return _crmService;
		}
		set
		{
			hotswap("crm", ref _crmService, value);
		}
	}

	/// <summary>
	/// The first read also sets the Facebook SDK's selected app index to the position of the
	/// production environment's app id in its configured list; FindIndex gives -1 when the id is
	/// not listed.
	/// </summary>
	public static IEnvironment Environment
	{
		get
		{
			if(_environment == null)
			{
				_environment = ServiceFactory.CreateEnvironmentConfig();
			}
			return _environment;
		}
		set
		{
			hotswap("environment", ref _environment, value);
		}
	}

	/// <summary>
	/// Read only. On a build that is not Android, iPhone or Amazon, the factory logs an error and
	/// returns null, so the field stays null and every read tries again.
	/// </summary>
	public static IAppStore AppStore
	{
		get 
		{
			if (_appStore == null) 
			{
				_appStore = ServiceFactory.CreateAppStore ();
			}
			return _appStore;
		}
	}

	/// <summary>
	/// Read only; created without a name, so its GameObject takes the class name PurchaseService.
	/// </summary>
	public static IPurchaseService PurchaseService
	{
		get
		{
			if (_purchaseService == null)
			{
				_purchaseService = ServiceFactory.CreatePurchaseService();
			}
			return _purchaseService;
		}
	}

	public static IAuditLogger AuditLogger
	{
		get
		{
			if(_auditLogger == null)
			{
				_auditLogger = ServiceFactory.CreateAuditLogger();
			}
			return _auditLogger;
		}
		set
		{
			hotswap("auditLogger", ref _auditLogger, value);
		}
	}
	
	public static IAchievementService Achievement
	{
		get
		{
			if(_achievementService == null)
			{
				_achievementService = ServiceFactory.CreateDefaultAchievementService();
			}
			return _achievementService;
		}
		set
		{
			hotswap("achievement", ref _achievementService, value);
		}
	}

	/// <summary>
	/// Always built as the Google implementation, whatever the platform.
	/// </summary>
	public static IPlatformAchievementService PlatformAchievement
	{
		get
		{
			if(_platformAchievementService == null)
			{
				_platformAchievementService = ServiceFactory.CreatePlatformAchievementService();
			}
			return _platformAchievementService;
		}
	}


	public static IClanService ClanService
	{
		get
		{
			if(_clanService == null)
			{
				_clanService = ServiceFactory.CreateClanService();
			}
			return _clanService;
		}
		set
		{
			hotswap("clan", ref _clanService, value);
		}
	}

	/// <summary>
	/// The factory names this service's GameObject ChatGiftingService, not ClanGiftingService.
	/// </summary>
	public static IClanGiftingService ClanGiftingService
	{
		get
		{
            if (_clanGiftingService == null)
            {
                _clanGiftingService = ServiceFactory.CreateClanGiftingService();
            }
            return _clanGiftingService;
		}
        set
        {
            hotswap("clanGifts", ref _clanGiftingService, value);
        }
	}

	public static IChatService ChatService
	{
		get
		{
			if(_chatService == null)
			{
				_chatService = ServiceFactory.CreateChatService();
			}
			return _chatService;
		}
		set
		{
			hotswap("chat", ref _chatService, value);
		}
	}

	public static IChallengeService ChallengeService
	{
		get
		{
			if(_challengeService == null)
			{
				_challengeService = ServiceFactory.CreateChallengeService();
			}
			return _challengeService;
		}
		set
		{
			hotswap("challenge", ref _challengeService, value);
		}
	}

	public static LANVANIA.AssetManager.AssetManager AssetManager
	{
		get{
			if(_AssetManager == null)
			{
				_AssetManager = ServiceFactory.CreateAssetManager();
			}
			return _AssetManager;
		}
	}

	/// <summary>
	/// This and the next two managers are built with new rather than through ServiceFactory, so no
	/// child GameObject is added for them here.
	/// </summary>
	public static SocialEventsManager SocialEventsManager
	{
		get
		{
			if (_socialEventsManager == null)
			{
				_socialEventsManager = new SocialEventsManager();
			}
			return _socialEventsManager;
		}
	}

	public static LifeManager LifeManager
	{
		get
		{
			if ( _lifeManager == null )
			{
				_lifeManager = new LifeManager();
			}
			return _lifeManager;
		}
	}

	public static TimedChestManager TimedChestManager
	{
		get
		{
			if ( _timedChestManager == null )
			{
				_timedChestManager = new TimedChestManager();
			}
			return _timedChestManager;
		}
	}

	public static PlayerDisplayDataTracker PlayerDisplayDataTracker
	{
		get
		{
			if(_playerDisplayDataTracker == null)
			{
				_playerDisplayDataTracker = ServiceFactory.CreatePlayerDisplayTracker();
			}
			return _playerDisplayDataTracker;
		}
	}


	public static TimeManager TimeManager
	{
		get
		{
			if (_timeManager == null)
			{
				_timeManager = ServiceFactory.CreateTimeManager();
			}
			return _timeManager;
		}
	}

	public static NotificationService NotificationService
	{
		get
		{
			if(_notificationService == null)
			{
				_notificationService = ServiceFactory.CreateDefaultNotificationService();
			}
			return _notificationService;
		}
	}

	public static AttributionService AttributionService
	{
		get
		{
			if (_attributionService == null)
			{
				_attributionService = ServiceFactory.CreateDefaultAttributionService();
			}
			return _attributionService;
		}
	}

	/// <summary>
	/// Gives the stub provider in the editor, on non-mobile platforms and in debug builds; the
	/// other provider is used only on a release mobile build.
	/// </summary>
	public static IAttributionProvider AttributionProvider
	{
		get
		{
			if( _attributionProvider == null)
			{
				_attributionProvider = ServiceFactory.CreateDefaultAttributionProvider();
			}

			return _attributionProvider;
		}
	}

	public static AdService AdService
	{
		get
		{
			if(_adService == null)
			{
				_adService = ServiceFactory.CreateDefaultAdService();
			}
			return _adService;
		}
		set
		{
			hotswap("AdService", ref _adService, value);
		}
	}

	/// <summary>
	/// The choice follows GameConfig.instance.AdProvider: only the first enum case yields a
	/// component named AdProvider, while the second case and the default build plain objects, the
	/// default choosing a stub unless the config's feature flag is on.
	/// </summary>
	public static IAdProvider AdProvider
	{
		get
		{
			if(_adProvider == null)
			{
				_adProvider = ServiceFactory.CreateDefaultAdProvider();
			}
			return _adProvider;
		}
		set
		{
			hotswap("AdProvider", ref _adProvider, value);
		}
	}

	public static GachaService GachaService
	{
		get
		{
			if(_gachaService == null)
			{
				_gachaService = ServiceFactory.CreateGachaService();
			}
			return _gachaService;
		}
	}

	static void hotswap<T>(string name, ref T variable, T newService)
	{
	}
}
