using UnityEngine;

/// <summary>
/// The launch object that SplashController spawns once the services are up. It lives for the whole
/// run (CommonRoot), holds what the scenes share (the board root, the level node, the UI
/// materials), and starts the game: player state, the lives, events, achievement, store, ads,
/// attribution and notification services, the game manager, then the main menu.
/// </summary>
public class CommonStartup : MonoBehaviour
{
	private const string MAIN_MENU = "MainMenu";
	private const string TITLE_SCREEN = "Prefabs/TitleScreen";

	public static CommonStartup instance { get; private set; }
	public static GameObject CommonRoot { get; private set; }
	public static bool AppIsPaused { get; private set; }
	public static bool AppIsShuttingDown { get; private set; }

	private static GameObject _titleScreen;

	public GameObject BoardRootRef;
	public GameObject LevelNodePrefab;
	public Material UI_Mask_Mat;
	public Material UI_Color_Mat;
	public Material UI_RawImage_Mat;

	public LANVANIAEvent<bool> PausedEvent { get; private set; }

	private void Awake()
	{
		PausedEvent = new LANVANIAEvent<bool>();
		if (instance != null)
		{
			return;
		}
		instance = this;
		CommonRoot = gameObject;
		DontDestroyOnLoad(gameObject);

		LitJson.UnityTypeBindings.Register();
		DeviceSetup();
	}

	private void Start()
	{
		if (instance != this)
		{
			// GameMain was loaded again (GameManager.ReturnToSplash): the first launch object keeps
			// running and the game comes back to its main menu.
			Destroy(gameObject);
			GameManager.Init();
			MenuManager.PushMenu(MAIN_MENU);
			return;
		}

		Log.Info(typeof(CommonStartup), "Starting the game");
		PlayerState.Init();
		ServiceManager.LifeManager.Init();
		ServiceManager.SocialEventsManager.Init();
		ServiceManager.Achievement.Init();
		ServiceManager.PurchaseService.Init();
		ServiceManager.AdService.Initialize();
		ServiceManager.AttributionService.Init();
		ServiceManager.NotificationService.Init();
		GameManager.Init();
		MenuManager.PushMenu(MAIN_MENU);
	}

	private void OnApplicationPause(bool paused)
	{
		AppIsPaused = paused;
		PausedEvent.Invoke(paused);
	}

	private void OnApplicationQuit()
	{
		AppIsShuttingDown = true;
	}

	/// <summary>
	/// The orientations the game allows once past the splash, which starts portrait only.
	/// </summary>
	public static void DeviceSetup()
	{
		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = DeviceManager.CanRotateUpsideDown();
		Screen.autorotateToLandscapeLeft = !DeviceManager.PortraitOnly;
		Screen.autorotateToLandscapeRight = !DeviceManager.PortraitOnly;
	}

	/// <summary>
	/// Shows the title backdrop behind the splash and the main menu, once.
	/// </summary>
	public static void SpawnTitleScreen()
	{
		if (_titleScreen == null)
		{
			GameObject prefab = Resources.Load<GameObject>(TITLE_SCREEN);
			if (prefab != null)
			{
				_titleScreen = Instantiate(prefab);
				DontDestroyOnLoad(_titleScreen);
			}
		}
	}

	public static void KillTitleScreen()
	{
		if (_titleScreen != null)
		{
			Destroy(_titleScreen);
			_titleScreen = null;
		}
	}
}
