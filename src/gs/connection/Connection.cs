/*
 * Declares a connection that posts named requests with a response callback, returns a uint id for
 * each post, and cancels by that id.
 */
using gs.util;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace gs.connection
{
	public delegate void ConnectionCallback(IDictionary<string, object> response);

	public interface Connection
	{
		string ClientId { get; }
        
        /// <summary>
        /// timeout defaults to 0 and immediate to false.
        /// </summary>
        uint post(string name, IDictionary<string, object> parameters, ConnectionCallback callback, int timeout = 0, bool immediate = false);

        void cancel(uint requestId);
    }
}
