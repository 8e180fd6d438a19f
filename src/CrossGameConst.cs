/// <summary>
/// Holds string constants for a bundle configuration: the JSON file's full and short asset paths,
/// its file name without extension, and the key names read inside it, such as lzma, resident,
/// shared, critical, priority and ondemand.
/// </summary>
public class CrossGameConst
{
    public const string BUNDLE_CONFIG_PATH = "Assets/Resources/BundleConfig.json";
    public const string BUNDLE_CONFIG_SHORT_PATH = "/Resources/BundleConfig.json";
    public const string BUNDLE_CONFIG = "BundleConfig";
    public const string BUNDLE_KEY_COMMENT = "Comment";
    public const string BUNDLE_KEY_LZMA = "lzma";
    public const string BUNDLE_KEY_RESIDENT = "resident";
    public const string BUNDLE_KEY_RESIDENT150 = "res150";
    public const string BUNDLE_KEY_SHARED = "shared";
    public const string BUNDLE_KEY_CRITICAL = "critical";
    public const string BUNDLE_KEY_PRIORITY = "priority";
    public const string BUNDLE_KEY_ONDEMAND = "ondemand";
}
