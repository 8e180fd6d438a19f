/*
 * Declares a manager that finds customer events by trigger name, and the events themselves. Each
 * event has data, a popup, an expiry, a type, and seen, complete and hasNext calls.
 */
using gs.popup;
using System.Collections.Generic;

namespace gs.crm
{
    public interface CustomerRelationshipEvent
    {
        IDictionary<string, object> data { get; }
        Popup popup { get; }
        long expireAt { get; }
        string type { get; }

        void seen();
        void complete();
        bool hasNext();
    }

    public interface CustomerRelationshipManager
    {
        /// <summary>
        /// checkForEvent returns an event object. isEventAvailable only answers yes or no for the
        /// same trigger string.
        /// </summary>
        CustomerRelationshipEvent checkForEvent(string trigger);
        bool isEventAvailable(string trigger);
        List<string> GetAvailableTriggers();
    }
}
