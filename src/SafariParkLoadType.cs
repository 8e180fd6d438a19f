/// <summary>
/// What a safari park load is for: park, content event or dialog scene.
/// </summary>
public enum SafariParkLoadType
{
	SAFARI_PARK,
	CONTENT_EVENT,
	DIALOG_SCENE
}
