namespace gs.companion
{
    /// <summary>
    /// Gets notified when Companion messages arrive
    /// </summary>
    public interface CompanionMessagesNotifier
    {
        /// <summary>
        /// Registration is per message type, so one receiver can register several times under
        /// different types.
        /// </summary>
        void Register(CompanionDataReceiver receiver, string messageType);

        void Unregister(CompanionDataReceiver receiver, string messageType);

        void Notify(string messageType, object data);
    }
}
