/*
 * Declares a receiver that is called with a message type string and an untyped data payload.
 */
namespace gs.companion
{
    public interface CompanionDataReceiver
    {
        void OnCompanionDataReceived(string messageType, object data);
    }
}
