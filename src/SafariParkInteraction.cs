/// <summary>
/// Safari park interactions passed to IAnalytics.SafariParkInteract; Select is the only one.
/// </summary>
public enum SafariParkInteraction
{
    Select
}
