/*
 * Declares callback statuses, request results and methods, and a callback that takes a status and
 * untyped data. It also declares a network that sends get and post requests with query
 * dictionaries and a float timeout, loads a NetworkRequest and cancels by uint id.
 */
using System.Collections.Generic;

namespace gs.net
{
	public enum NetworkCallbackStatus
	{
		/// <summary>
		/// Success is declared first in both enums, so it is their zero value.
		/// </summary>
		Success,
		Error,
		BadRequest,
	}

	public enum NetworkResult
	{
		Success, 
		Timeout, 
		ConnectFailure,
		Unknown
	}

	public enum NetworkRequestMethod
	{
		Get, 
		Post,
	}

	public delegate void NetworkCallback(NetworkCallbackStatus status, object data);
	public interface Network
	{
		void Get(string id, string url, IDictionary<string, object> query, float timeOut, NetworkCallback callback);
		/// <summary>
		/// Post is the only call that takes a postData dictionary in addition to the query.
		/// </summary>
		void Post(string id, string url, IDictionary<string, object> query, IDictionary<string, object> postData, float timeOut, NetworkCallback callback);

		void Load(NetworkRequest request);
		void Cancel(uint requestId);
	}
}
