/// <summary>
/// Safari dialog setup kinds: basic, custom or scenery.
/// </summary>
public enum SafariDialogSetupType
{
    Basic,
    Custom,
    Scenery
}
