/*
 * Exposes user state and full state as dictionaries, a social connection with its id and network,
 * and events for change, recovery, exceptions, social connect and disconnect and full update
 * requests. Named operations run either synchronously or asynchronously.
 */
using System;
using System.Collections.Generic;

namespace gs.state
{
	public interface StateManager
    {
		void Update();

        IDictionary<string,object> UserState{ get; }

        event EventHandler OnChange;
        event EventHandler OnRecovered;
        event EventHandler OnChangeInternal;
        event EventHandler OnStateException;
        event EventHandler OnSocialConnect;
        event EventHandler OnSocialDisconnect;
        event EventHandler OnFullUpdateRequested;

        string SocialId{ get; set; }
        IDictionary<string,object> State{ get; }
        bool IsSocialConnected { get; }
        string SocialNetwork { get; }
        string SocialNetworkId { get; }
        void SyncOp(string name, IDictionary<string, object> data = null);
        /// <summary>
        /// data and callback default to null, so an operation can run with only its name; the
        /// callback receives a bool.
        /// </summary>
        void AsyncOp(string name, IDictionary<string, object> data = null, System.Action<bool> callback = null);
    }
}
