/*
 * Declares gift requests, fulfilment, acceptance and item listing, each keyed by a group id and
 * each with an optional callback.
 */
using System;
using System.Collections.Generic;
using gs.util;


namespace gs.gifting
{
	public interface Gifting
	{
		/// <summary>
		/// parameters and callback default to null. This callback also receives a string along with
		/// the bool.
		/// </summary>
		void Request(string groupId, string type, IDictionary<string, object> parameters = null, Action<bool, string> callback = null);
		void Fulfill(string groupId, string requestId, Action<bool> callback = null);
		void Accept(string groupId, string requestId, Action<bool> callback = null);
		/// <summary>
		/// GetItems passes back a List of untyped items together with a bool.
		/// </summary>
		void GetItems(string groupId, Action<bool, List<object>> callback = null);
	}
}
