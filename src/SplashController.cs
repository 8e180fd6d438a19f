/*
 * Boots the app from the splash screen. It sets orientation and logging, spawns persistent startup
 * prefabs once per process, starts caching the shared asset bundles, and animates a progress bar
 * until loading is done. Awake counts bundles as they are requested and _bundleLoaded counts them
 * down. Update holds the bar at 90% until that count reaches zero and either the service client is
 * initialized or five seconds have passed since Start. At 100% it instantiates the launch prefab
 * once and deactivates itself.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31;
using System.Collections.Generic;

public class SplashController : MonoBehaviour
{
    /// <summary>
    /// Static, so it survives scene reloads; once Start sets it, later runs of Awake and Start skip
    /// the one-time setup.
    /// </summary>
    private static bool _initialized = false;
    public Image ProgressBar;
    public Text LoadingText;
    /// <summary>
    /// Seconds after Start before the bar stops waiting for IsGSInitialized.
    /// </summary>
    private const float GSTimeOut = 5.0f;

    private float _startTime;
    private float _percentLoaded = 0;
    /// <summary>
    /// Added once per frame, so progress depends on frames, not time: 11 frames reach 0.88 and the
    /// 12th is clamped to the 0.9 cap.
    /// </summary>
    private const float FAKE_INCR = 0.08f;
    private int _bundlesLoading = 0;

    /// <summary>
    /// Progress cap, recomputed every frame as either 0.9 or 1.
    /// </summary>
    private float _waitPercent = 0.9f;
    
    public GameObject[] _startupPrefabs;
    public GameObject _gameLaunchPrefab;
    
    private bool _gameLoading = false;

    void Awake()
    {
        ProfileTimer.StartTimer("Startup");

        // Setup basic platform requirements!
        DeviceManager.PortraitOnly = GameConfig.instance.Mode.PortraitOnly;
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = DeviceManager.CanRotateUpsideDown();
        Screen.orientation = DeviceManager.GetStartupOrientation();

        CommonStartup.SpawnTitleScreen();

        Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);

        //  setup our quality config
        QualityConfig.CreateInstance();

        GsCrashReporting.Instance.Init();

        if (this.ProgressBar != null)
        {
            this.ProgressBar.fillAmount = 0;
        }

        if (LoadingText != null)
        {
            LoadingText.text = "0%";
        }

        if (!_initialized && _startupPrefabs != null)
        {
            for (int i = 0; i < _startupPrefabs.Length; i++)
            {
                if (_startupPrefabs[i] != null)
                {
                    // Each spawned instance is kept across scene loads.
                    DontDestroyOnLoad(Instantiate(_startupPrefabs[i]));
                }
            }
        }

        System.Collections.Generic.Dictionary<string, string> bundle = GameManager.GetBundleInfo(true);
        if (bundle != null)
        {
            foreach (KeyValuePair<string, string> kvp in bundle)
            {
                // Only bundles whose value contains "shared" are cached, and the "Comment" entry
                // is skipped. If none match, the count stays 0 and Update treats bundles as loaded
                // at once.
                if (kvp.Key != "Comment" && kvp.Value.Contains("shared"))
                {
                    _bundlesLoading++;
                    ServiceManager.AssetManager.CacheBundle(kvp.Key, true, _bundleLoaded);
                }
            }
        }
    }

    void _bundleLoaded(string bundleName)
    {
        // One decrement per completed request; Update tests the count with <= 0.
        _bundlesLoading--;
    }

    // Use this for initialization
    void Start()
    {
        if (!_initialized)
        {
            _initialized = true;
			ServiceManager.M3AClient.InitService(null);	
            MenuManager.Init();

            _startTime = Time.realtimeSinceStartup;

            _gameLoading = false;

            // Check for language option here
            if (GameConfig.instance.Mode.EnglishOnly || !CanLocalize(I2.Loc.LocalizationManager.CurrentLanguage))
            {
                // Falls back to English when the mode is English-only or CanLocalize rejects the
                // current language.
                if (I2.Loc.LocalizationManager.CurrentLanguage != "English")
                {
                    I2.Loc.LocalizationManager.CurrentLanguage = "English";
                }
            } 
        }

    }

	// Check if we can localize to the currently chosen language
	private bool CanLocalize(string language) {
		bool localize = false;    
        // Accepts only language names containing "Japanese"; every other non-English language is
        // switched to English.
        if (language.Contains("Japanese")) {
			localize = true;
		}
        
		return localize;
	}
	
	// Update is called once per frame
	void Update()
    {
        bool bundlesLoaded = _bundlesLoading <= 0;
        // The timeout lets startup continue without the service client.
        bool gsIsReady = ServiceManager.M3AClient.IsGSInitialized ||
            Time.realtimeSinceStartup > _startTime + GSTimeOut;

        _waitPercent = 0.9f;

        if (bundlesLoaded)
        {
            if (gsIsReady)
            {
                _waitPercent = 1f;
            }
        }

        if (_percentLoaded < _waitPercent)
        {
            _percentLoaded += FAKE_INCR;
            // The clamp keeps the last step from overshooting; for example, 0.88 + 0.08 becomes
            // 0.9.
            _percentLoaded = Mathf.Clamp(_percentLoaded, 0, _waitPercent);

            if (this.ProgressBar != null)
            {
                this.ProgressBar.fillAmount = _percentLoaded;
            }

            if (LoadingText != null)
            {
                // The percentage is truncated toward zero, not rounded.
                string amt = ((int)(_percentLoaded * 100)).ToString() + "%";
                LoadingText.text = amt;
            }
        }

        // _gameLoading stops the launch prefab from being instantiated twice, and deactivating
        // this object stops Update afterwards.
        if (!_gameLoading && _percentLoaded >= 1f)
        {
            _gameLoading = true;
            // we wait until the very end to boot up the game.
            Instantiate(_gameLaunchPrefab);
            this.gameObject.SetActive(false);
        }
    }
}
