using UnityEngine;

public class ServiceFactory
{
	private static T AddPersistentComponent<T>(string name = null) where T : Component
	{
		if (string.IsNullOrEmpty(name))
		{
			System.Type t = typeof (T);
			name = t.Name;
		}
		GameObject managerObject = new GameObject(name);
		managerObject.transform.parent = ServiceManager.MyGameObject.transform;
		return managerObject.AddComponent<T>();
	}
	
	public static ISocialService CreateDefaultSocialService()
	{
	   return CreateSocialService();
	}

	public static SocialNetworkLayer.ISocialLogin CreateDefaultSocialLoginService()
	{
		SocialNetworkLayer.ISocialLogin retVal = AddPersistentComponent<SocialNetworkLayer.FacebookLogin>("SocialLoginService");
		return retVal;
	}
	
	public static LANVANIA.GameServices.M3AClientInterface CreateDefaultGSService()
	{
		LANVANIA.GameServices.M3AClientInterface gsService = AddPersistentComponent<LANVANIA.GameServices.M3AClient>("GSService");
		return gsService;
	}

	public static TimeManager CreateTimeManager()
	{
		return AddPersistentComponent<TimeManager>("TimeManager");
	}

	public static SocialService CreateSocialService()
	{
		return AddPersistentComponent<SocialService>("SocialService");
	}

	public static IMailService CreateDefaultMailService()
	{
		return CreateMailService();
	}
	
	public static MailService CreateMailService()
	{
		return AddPersistentComponent<MailService>("MailService");
	}
	
	public static IAnalytics CreateDefaultAnalytics()
	{
		return AddPersistentComponent<LANVANIA.GameServices.GSAnalytics>("Analytics");
	}
	
	public static ICrm CreateDefaultCrm()
	{
		return AddPersistentComponent<LANVANIA.GameServices.GSCustomerRelationshipManager>("CRM");
	}
	
	public static ClanService CreateClanService()
	{
		return AddPersistentComponent<ClanService>("ClanService");
	}

	public static ChatService CreateChatService()
	{
		return AddPersistentComponent<ChatService>("ChatService");
	}

	public static ChallengeService CreateChallengeService()
	{
		return AddPersistentComponent<ChallengeService>("ChallengeService");
	}
	public static ClanGiftingService CreateClanGiftingService()
	{
		return AddPersistentComponent<ClanGiftingService>("ChatGiftingService");
	}

	public static PlayerDisplayDataTracker CreatePlayerDisplayTracker()
	{
		return AddPersistentComponent<PlayerDisplayDataTracker>("PlayerDisplayDataTracker");
	}

	public static IEnvironment CreateEnvironmentConfig()
	{
		IEnvironment environment = new LANVANIA.EnvironmentConfig.EnvironmentProd();

		// Facebook determines the "appID" from the AssetStore settings.
		Facebook.Unity.Settings.FacebookSettings.SelectedAppIndex = Facebook.Unity.Settings.FacebookSettings.AppIds.FindIndex(
			s => s.Equals(environment.FacebookAppId));

		return environment;
	}

	#if DEV
	private static LANVANIA.EnvironmentConfig.EnvironmentCustom CreateLocalhostConfig()
	{
		LANVANIA.EnvironmentConfig.EnvironmentCustom retVal = new LANVANIA.EnvironmentConfig.EnvironmentCustom();
		retVal.CopyFrom(new LANVANIA.EnvironmentConfig.EnvironmentDevNew());

		retVal.CrmEndpoint = "http://localhost:8090";
		retVal.GSEndpoint = "http://localhost:8080/gs/";
		retVal.Tag = "LOCALHOST";
		
		return retVal;
	}
	#endif

	public static IPurchaseService CreatePurchaseService()
	{
		return AddPersistentComponent<PurchaseService>();
	}

	public static LANVANIA.Purchasing.IAppStore CreateAppStore()
	{
		LANVANIA.Purchasing.IAppStore appStore = null;
		


		#if UNITY_ANDROID
        	appStore = AddPersistentComponent<LANVANIA.Purchasing.GoogleAppStore>();
        	Log.Info(typeof(ServiceFactory), "Using Google Play Store");
		#elif UNITY_IPHONE
			appStore = AddPersistentComponent<LANVANIA.Purchasing.AppleAppStore>();
			Log.Info(typeof(ServiceFactory), "Using Apple App Store");
		#elif UNITY_AMAZON
			appStore = AddPersistentComponent<LANVANIA.Purchasing.AmazonAppStore>();
			Log.Info(typeof(ServiceFactory), "Using Amazon App Store");
		#else
			Log.Error("Building for unknown platform, can't create app store.");
		#endif

		return appStore;
	}

	public static IAuditLogger CreateAuditLogger()
	{
		return AddPersistentComponent<AuditLogger>();
	}

	public static IAchievementService CreateDefaultAchievementService()
	{
		return AddPersistentComponent<AchievementService>("AchievementService");
	}

	public static LANVANIA.AssetManager.AssetManager CreateAssetManager()
	{
		return AddPersistentComponent<LANVANIA.AssetManager.AssetManager>("AssetManager");
	}

	public static NotificationService CreateDefaultNotificationService()
	{
		return AddPersistentComponent<NotificationService>("NotificationService");
	}

	public static AttributionService CreateDefaultAttributionService()
	{
		return AddPersistentComponent<AttributionService>("AttributionService");
	}

	public static IAttributionProvider CreateDefaultAttributionProvider()
	{
		IAttributionProvider provider;

		if (Application.isEditor || !Application.isMobilePlatform || Debug.isDebugBuild)
		{
			provider = AddPersistentComponent<StubAttributionProvider>();
		}
		else
		{
			provider = AddPersistentComponent<AdjustAttributionProvider>();
		}

		return provider;
	}

	public static AdService CreateDefaultAdService()
	{
		return AddPersistentComponent<AdService>("AdService");
	}

	public static IAdProvider CreateDefaultAdProvider()
	{
		IAdProvider provider = null;
		AdProviderType type = GameConfig.instance.AdProvider;
		switch (type)
		{
			case AdProviderType.IronSource:
				provider = AddPersistentComponent<IronSourceAdProvider>("AdProvider");
				break;
			case AdProviderType.AdColony:
				provider = new AndroidAdcolonyProvider();
				break;
			default:
				if (GameConfig.instance.Adcolony.FeatureEnabled)
				{
					provider = new AndroidAdcolonyProvider();
				}
				else
				{
					provider = new StubAdProvider();
				}
				break;
		}

		return provider;
	}

	public static GachaService CreateGachaService()
	{
		return AddPersistentComponent<GachaService>();
	}
	public static IPlatformAchievementService CreatePlatformAchievementService()
	{
		return AddPersistentComponent<GoogleAchievementService>();
	}

}
