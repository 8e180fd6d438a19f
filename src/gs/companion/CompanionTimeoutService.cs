using System;

namespace gs.companion
{
    /// <summary>
    /// Used to trigger everytime the Companion App doesn't respond
    /// </summary>
    public interface CompanionTimeoutService
    {
        /// <summary>
        /// Raised each time the Companion App fails to respond.
        /// </summary>
        event Action OnTimeout;
        void CancelTimeout();
    }
}
