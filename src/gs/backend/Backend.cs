/*
 * Declares a backend that connects with a success action and an error action taking a message
 * string. It sends requests and cancels them by uint id, reports responses and disconnects to a
 * settable delegate, and raises events when its client id or connection status changes.
 */
using System;
using gs.connection;
using System.Collections.Generic;

namespace gs.backend
{
	public interface Backend
	{	
		string ClientId { get; }
		BackendDelegate Delegate { get; set; }

		bool isConnected();
		void connect(Action success, Action<string> error);

		void sendRequest(Request request);
		void cancelRequest(uint requestId);

		event EventHandler OnClientIdChange;
		event EventHandler OnConnectionStatusChange;
	}

	public interface BackendDelegate
	{
	    void onResponse(uint requestId, IDictionary<string, object> parameters);
		void onDisconnect();
	}
}
