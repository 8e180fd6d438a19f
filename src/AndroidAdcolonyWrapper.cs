/// <summary>
/// Configures the shared mobile AdColony wrapper with the Google store version string and the
/// Android app and zone IDs from config.
/// </summary>
public class AndroidAdcolonyWrapper : MobileAdcolonyWrapper
{
    private const string android_app_version = "version:1.0,store:google";

    public AndroidAdcolonyWrapper()
    : base(android_app_version, GameConfig.instance.Adcolony.AndroidAppId, GameConfig.instance.Adcolony.AndroidOutOfLivesVideoZone, GameConfig.instance.Adcolony.AndroidOutOfMovesVideoZone)
    {}
}
