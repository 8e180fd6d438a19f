/*
 * Defines the client side of player-versus-player events. Calls take an event id where needed plus
 * success and failure callbacks, with success receiving a dictionary and failure an APIError. The
 * user id is a read-only property, and OnUserIdChange is its change signal.
 */
using System.Collections.Generic;

namespace gs.pvp
{
    public interface PVPEventManager
    {

        /**
         * Event that is dispatched every time userId is changed
         * */
        event System.EventHandler OnUserIdChange;

        /**
         * return the user's Id
         * */
        string UserId { get; }

        /// <summary>
        /// Besides taking callbacks, these three methods also return a dictionary directly; the
        /// signatures do not tie that value to the one passed to success.
        /// </summary>
        IDictionary<string,object> getEvents(System.Action<IDictionary<string,object>> success, System.Action<APIError> failure);
        IDictionary<string, object> getGroup(string eventId, System.Action<IDictionary<string, object>> success, System.Action<APIError> failure);
        IDictionary<string, object> updateScore(string eventId, System.Action<IDictionary<string, object>> success, System.Action<APIError> failure);

        [System.Obsolete]
        /**
         * This function has been deprecated.
         * */
        void claimReward(string eventId, System.Action<IDictionary<string, object>> success, System.Action<APIError> failure);
        /// <summary>
        /// calculateReward and ackReward return nothing, so their results arrive only through the
        /// callbacks.
        /// </summary>
        void calculateReward(string eventId, System.Action<IDictionary<string, object>> success, System.Action<APIError> failure);
        void ackReward(string eventId, System.Action<IDictionary<string, object>> success, System.Action<APIError> failure);
    }
}
