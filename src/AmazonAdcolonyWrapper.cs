/// <summary>
/// Configures the shared mobile AdColony wrapper with the Amazon store version string and the
/// Amazon app and zone IDs from config.
/// </summary>
public class AmazonAdcolonyWrapper : MobileAdcolonyWrapper
{
    private const string amazon_app_version = "version:1.0,store:amazon";

    public AmazonAdcolonyWrapper()
        : base(amazon_app_version, GameConfig.instance.Adcolony.AmazonAppId, GameConfig.instance.Adcolony.AmazonOutOfLivesVideoZone, GameConfig.instance.Adcolony.AmazonOutOfMovesVideoZone)
    { }
}
