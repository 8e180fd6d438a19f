/*
 * Singleton MonoBehaviour that tracks network reachability and exposes screen and device queries.
 * Awake seeds the cached reachability. Update polls it every 128 frames and raises
 * ReachabilityChangedEvent when it differs. The connectivity properties read that cached value, or
 * query Unity directly when no instance exists. The static screen helpers work out their answers
 * from Screen dimensions alone.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

public class DeviceManager : MonoBehaviour
{
    /// <summary>
    /// Invoked from Update with the new value, only on frames where the polled reachability differs
    /// from the cached one.
    /// </summary>
    public readonly LANVANIAEvent<NetworkReachability> ReachabilityChangedEvent = new LANVANIAEvent<NetworkReachability>();
    public readonly LANVANIAEventStub<bool> DeviceOrientationChangedEvent = new LANVANIAEventStub<bool>();
    public readonly LANVANIAEventStub<bool> DevicePostOrientationChangedEvent = new LANVANIAEventStub<bool>();

    public static bool PortraitOnly                 = false;
    private bool _allowDeviceRotation               = true;

    /// <summary>
    /// Set by the first instance to run Awake. Any later instance destroys its own GameObject.
    /// </summary>
    public static DeviceManager instance            { get; private set; }
	public NetworkReachability Reachability			{ get; private set; }

	private void Awake()
    {
        // Destroy is deferred until the end of the frame, so a duplicate instance still runs the
        // rest of Awake on itself.
        if (instance == null)
            instance = this;
        else
            Destroy(gameObject);

        AllowDeviceRotation(true);

	    // NetworkReachability's default value is NotReachable. Seeding the cache here means a
	    // connected device does not report a false change on the first poll.
	    Reachability = Application.internetReachability;
	}



	public static ScreenOrientation GetStartupOrientation()
    {
		return ScreenOrientation.AutoRotation;
	}

	public static bool IsTallScreenRatio()
    {
		bool result = false;
		if (Screen.width > 0)
			result = ((float)Screen.height / (float)Screen.width) >= 2.0f;
		return result;
	}

	private void Update()
    {
        //check these every 128 frames
        if ((Time.frameCount & 0x00000007f) == 0x0000007f)
        {
		    // Compare before overwriting the cache, or the change could never be detected.
		    bool reachabilityChanged = Reachability != Application.internetReachability;
		    Reachability = Application.internetReachability;

		    if (reachabilityChanged)
		    {
			    ReachabilityChangedEvent.Invoke(Reachability);
		    }
	    }
	}

	public static bool CanRotateUpsideDown()
    {
		// Upside-down rotation is allowed only on screens that are not tall by IsTallScreenRatio's
		// 2:1 test.
		return !IsTallScreenRatio();
	}

	public void AllowDeviceRotation(bool allow)
    {
		_allowDeviceRotation = allow;
	}

	public static void PrintDeviceInfo()
    {
		// Guards against a null model name before it is concatenated into the log text.
		string devModel = SystemInfo.deviceModel ?? string.Empty;
		Log.Info (typeof(DeviceManager), "Device: " + devModel);
		Log.Info (typeof(DeviceManager), string.Format ("Resolution: {0}x{1}", Screen.width, Screen.height));
	}

	public bool IsOnPortrait()
    {
		return IsPortrait( Screen.orientation );
	}

	private bool IsPortrait(ScreenOrientation so)
    {
		return so == ScreenOrientation.Portrait || so == ScreenOrientation.PortraitUpsideDown;
	}

	private ScreenOrientation DeviceToScreen(DeviceOrientation deviceOrientation, ScreenOrientation defaultOrientation)
    {
		ScreenOrientation screenOrientation = defaultOrientation;
		// FaceUp, FaceDown and Unknown have no screen equivalent, so they fall through and return
		// defaultOrientation.
		switch (deviceOrientation)
        {
			case DeviceOrientation.LandscapeLeft:
				screenOrientation = ScreenOrientation.LandscapeLeft;
				break;
			case DeviceOrientation.LandscapeRight:
				screenOrientation = ScreenOrientation.LandscapeRight;
				break;
			case DeviceOrientation.Portrait:
				screenOrientation = ScreenOrientation.Portrait;
				break;
			case DeviceOrientation.PortraitUpsideDown:
				screenOrientation = ScreenOrientation.PortraitUpsideDown;
				break;
		}
		return screenOrientation;
	}

	public static string GetClientVersion()
    {
        return LANVANIA.Plugin.GetBuildVersion();
	}

	public static bool IsIOS103OrGreater()
    {
		bool result = false;
		
		return result;
	}

	public static bool HasTopScreenBar()
    {
		bool result = false;

		return result;
	}

    /// <summary>
    /// Reads the cached value, so a change can take up to 128 frames to show here.
    /// </summary>
    public bool IsConnectedToNetwork
    {
        get
        {
            var deviceReability = Reachability;
            var isConnected = false;
            if (deviceReability == NetworkReachability.ReachableViaCarrierDataNetwork || deviceReability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                isConnected = true;
            }
            return isConnected;
        }
    }

    public static bool IsDeviceConnectedToNetwork
    {
        get
        {
            var isConnected = false;
            // With no instance, this asks Unity directly: anything other than NotReachable counts
            // as connected.
            if (instance != null)
            {
                isConnected = instance.IsConnectedToNetwork;
            }
            else 
            {
                isConnected = Application.internetReachability != NetworkReachability.NotReachable;
            }
            
            return isConnected;

            
        }
    }
}
