/*
 * Picks a graphics quality tier for the running device and applies it to Unity's QualitySettings.
 * The config asset is loaded from Resources on first access to instance or Current, and loading
 * immediately runs SetQualityLevelForDevice. Selection first tries lists of model-name substrings,
 * then falls back to a heuristic based on the Android SDK level and screen DPI, with Medium as the
 * final fallback. The chosen QualityData is kept in the static Current, and its Name must match a
 * Unity quality level name for SetUnityQuality to find it. Cycle and SetLowPower change the tier
 * later, while the static helpers gate video and precaching by device model.
 */
using System;
using UnityEngine;

[System.Serializable]
public class QualityConfig : JamConfig
{
	/// <summary>
	/// Settings for one tier. Name is both the value Cycle switches on and the Unity quality level
	/// name passed to SetUnityQuality.
	/// </summary>
	[System.Serializable]
	public class QualityData
	{
		public string Name;
		public bool LimitMapCharacters;
		public bool LimitLeaderboards;
		public bool UseLowParticles;
		public bool HalfRenderTextures;
		public bool LeanMemory;
	}

	public QualityData UltraHigh = new QualityData();
	public QualityData High = new QualityData();
	public QualityData Medium = new QualityData();
	public QualityData Low = new QualityData();
	public QualityData Web = new QualityData();

	/// <summary>
	/// These names tie the Cycle switch to Unity quality level names. If Current has a Name that is
	/// none of these, Cycle does nothing.
	/// </summary>
	const string QUALITY_LOW 	= "Low";
	const string QUALITY_MEDIUM 	= "Medium";
	const string QUALITY_HIGH 	= "High";
	const string QUALITY_ULTRAHIGH	= "UltraHigh";

	[System.NonSerialized]
	private static QualityData _current;
	/// <summary>
	/// Reading Current forces the asset to load, so callers need not touch instance first. If the
	/// asset cannot be loaded, Current stays null.
	/// </summary>
	public static QualityData Current
	{
		get
		{
			if (_instance == null)
			{
				CreateInstance();
			}

			return _current;
		}
		private set { _current = value; }
	}

	/// <summary>
	/// Once SetLowPower sets this, it stays true for the rest of the run and keeps the DPI
	/// heuristic from choosing High.
	/// </summary>
	private static bool _lowPower;

	/// <summary>
	/// Returns false only when the device model contains a listed substring. A null model is
	/// treated as empty, which matches nothing.
	/// </summary>
	public static bool CanPlayVideo() 
	{
		bool playVideos = true;

		string deviceModel = string.Empty;
		deviceModel = SystemInfo.deviceModel != null ? SystemInfo.deviceModel : string.Empty;
		Log.Info(typeof(QualityConfig), "Device: " + deviceModel);

		string[] noVideoList = new string[]
		{
			"samsung GT-I819"
		};
		for (int index = 0; index < noVideoList.Length; index++)
		{
			if (deviceModel.Contains(noVideoList[index]))
			{
				playVideos = false;
				break;
			}
		}

		return playVideos;
	}

	#region SINGLETON PATTERN
	private static QualityConfig _instance;
	/// <summary>
	/// Gets the instance of the configs defined in Resources/QualityConfig
	/// </summary>
	public static QualityConfig instance
	{
		get
		{
			if (_instance == null)
			{
				CreateInstance();
			}
			return _instance;
		}
	}
	
	
	public static void CreateInstance()
	{
		// Loading is followed at once by tier selection, so Current is already set when the
		// getters return a loaded instance.
		_instance = Resources.Load("QualityConfig") as QualityConfig;
		if( _instance != null )
		{
			_instance.SetQualityLevelForDevice();
		}
	}
	#endregion

	public void Cycle()
	{
		string deviceModel = SystemInfo.deviceModel != null ? SystemInfo.deviceModel : string.Empty;
		Log.Info(
			typeof(QualityConfig),
			"Device: " + deviceModel);

		// Steps Low to Medium to High to UltraHigh and back to Low, updating Current and Unity's
		// level together.
		switch (Current.Name)
		{
			case QUALITY_LOW:
				Current = Medium;
				SetUnityQuality(QUALITY_MEDIUM);
				break;

			case QUALITY_MEDIUM:
				Current = High;
				SetUnityQuality(QUALITY_HIGH);
				break;

			case QUALITY_HIGH:
				Current = UltraHigh;
				SetUnityQuality(QUALITY_ULTRAHIGH);
				break;

			case QUALITY_ULTRAHIGH:
				Current = Low;
				SetUnityQuality(QUALITY_LOW);
				break;
		}
	}

	public void SetLowPower()
	{
		_lowPower = true;
		Application.targetFrameRate = 30;
		// Clearing Current and rerunning selection lets the new _lowPower value take effect in the
		// DPI heuristic. A model-list match still takes precedence over it.
		Current = null;
		SetQualityLevelForDevice();
	}

	public void SetQualityLevelForDevice()
	{
		QualityData quality = null;

		quality = GetAndroidQuality();
		Current = quality;

		if (Current == null)
		{
			Current = _instance.Medium;
		}

		if (Current != null)
		{
			SetUnityQuality(Current.Name);
			Log.Info(typeof(QualityConfig), "Setting quality to " + Current.Name);
		}
	}

	private QualityData GetAndroidQuality()
	{
		string deviceModel = SystemInfo.deviceModel != null ? SystemInfo.deviceModel : string.Empty;
		Log.Info(typeof(QualityConfig), "Current device is " + deviceModel);

		// A model-list match takes priority over the SDK and DPI heuristic below.
		QualityData quality = GetAndroidQualityByDevice();
		if (quality == null)
		{
			bool is64bit = false;

			// Any failure in the JNI lookup is logged at debug level and leaves is64bit false, so
			// the device is then placed in Medium or Low by DPI alone.
			try
			{
				IntPtr versionClass = AndroidJNI.FindClass("android/os/Build$VERSION");
				if (versionClass != IntPtr.Zero)
				{
					IntPtr sdkIntField = AndroidJNI.GetStaticFieldID(versionClass, "SDK_INT", "I");
					if (sdkIntField != IntPtr.Zero)
					{
						int sdkIntNum = AndroidJNI.GetStaticIntField(versionClass, sdkIntField);
						Log.Info(typeof(QualityConfig), "Android Version: " + sdkIntNum);
						is64bit = (sdkIntNum >= 21); //5.0 Lollipop
					}
				}
			}
			catch(System.Exception e)
			{
				Log.Debug(typeof(QualityConfig), e.ToString());
			}

			Log.Info(typeof(QualityConfig), "DPI: " + Screen.dpi + " 64Bit:" + is64bit);
			
			// Example: SDK_INT 23 with dpi 560 and low power off gives High. The same device with
			// dpi 400 gives Medium, and with dpi 160 gives Low.
			if (is64bit && Screen.dpi >= 534 && !_lowPower) /* Ex: Galaxy S7*/
			{
				quality = _instance.High;
			}
			else if (Screen.dpi >= 220)/* Ex: Apple iPhone4 */
			{
				quality = _instance.Medium;
			}
			else
			{
				quality = _instance.Low;
			}
		}

		return quality;
	}

	/// <summary>
	/// Lists are checked in the order medium, high, then ultra-high, and the first listed substring
	/// contained in the model wins. A model that matches entries in two lists therefore gets the
	/// earlier list's tier, and no match returns null.
	/// </summary>
	private static QualityData GetAndroidQualityByDevice()
	{
		string[] mediumDeviceList = new string[]
		{
			"SM-G92",	//Samsung Galaxy S6 - Edge
			"LG-D8",	//LG G4
			"LG-VS985",	//LG G4 - Verizon (VS985)
			"LG-LS990",	//LG G4 - Sprint (LS990)
			"LG-US990",	//LG G4 - T-mobile, AT&T (US990, H819)
			"LG-AS985",	//LG G4 - AT&T (AS985?)
			"KFFOWI",	//Amazon Kindle Fire HDX
		};
		string[] highDeviceList = new string[]
		{
			"Pixel",	//Google Pixel, Pixel XL
			"SM-G93",	//Samsung Galaxy S7, S7 Edge
			"Nexus 9",	//Acer Nexus 9
			"KFTBWI", //Kindle HDX
			"KFGIWI",	//Kindle Fire HDX 7.0
		};
		string[] ultraHighDeviceList = new string[]
		{
			"SM-G95",	//Samsung Galaxy S8 & S8+
		};

		QualityData quality = null;
		string deviceModel = SystemInfo.deviceModel != null ? SystemInfo.deviceModel : string.Empty;

		// Medium level
		for (int deviceIndex = 0; deviceIndex < mediumDeviceList.Length; ++deviceIndex )
		{
			if( deviceModel.Contains(mediumDeviceList[deviceIndex]) )
			{
				quality = _instance.Medium;
				break;
			}
		}

		// High level
		if( quality == null ) {
			for( int deviceIndex = 0; deviceIndex < highDeviceList.Length; ++deviceIndex ) {
				if( deviceModel.Contains(highDeviceList[deviceIndex]) ) {
					quality = _instance.High;
					break;
				}
			}
		}

		//Ultrahigh
		if (quality == null)
		{
			for (int deviceIndex = 0; deviceIndex < ultraHighDeviceList.Length; ++deviceIndex)
			{
				if (deviceModel.Contains(ultraHighDeviceList[deviceIndex]))
				{
					quality = _instance.UltraHigh;
					break;
				}
			}
		}

		return quality;
	}

	/// <summary>
	/// Returns false only when the device model contains a listed substring. A null model is
	/// treated as empty.
	/// </summary>
	public static bool CanPrecache()
	{
		bool precache = true;

		string[] dontPrecacheList = new string[]
		{
			"SM-N90"
		};

		string	deviceModel = SystemInfo.deviceModel != null ? SystemInfo.deviceModel : string.Empty;
		for(int i = 0; i < dontPrecacheList.Length; i++)
		{
			if(deviceModel.Contains(dontPrecacheList[i]))
			{
				precache = false;
				break;
			}
		}

		return precache;
	}

	/// <summary>
	/// Finds the Unity level index by exact name. If the name is not found, it warns and falls back
	/// to level index 2, then applies the level with expensive changes enabled.
	/// </summary>
	private static void SetUnityQuality(string name)
	{
		string[] levels = QualitySettings.names;

		int level = -1;
		if (levels != null && levels.Length > 0)
		{
			for(int i = 0; i < levels.Length; i++)
			{
				if(levels[i] == name)
				{
					level = i;
					break;
				}
			}
		}

		if (level == -1)
		{
			Log.Warning(typeof(QualityConfig), "Unity quality level '" + name + "' not found.");
			level = 2;
		}

		QualitySettings.SetQualityLevel(level, true);
	}
}
