/*
 * Declares sending a typed message to an untyped target, listing messages with paging and an
 * optional clear, and deleting by ids.
 */
using System;
using System.Collections.Generic;
using gs.util;


namespace gs.inbox
{
	public interface Inbox
	{
		void Send(object target, string type, string subject, IDictionary<string, object> parameters, Action<bool> callback = null);
		/// <summary>
		/// clear defaults to false, and offset and max default to 0.
		/// </summary>
		void List(Action<List<object>> callback, bool clear = false, int offset = 0, int max = 0);
		void Del(object ids, Action<bool> callback = null);
	}
}
