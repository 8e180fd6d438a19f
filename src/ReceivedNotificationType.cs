/// <summary>
/// Whether a received notification was local or remote.
/// </summary>
public enum ReceivedNotificationType
{
    Local,
    Remote
}
