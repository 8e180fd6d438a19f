/*
 * Declares calls to list players and blocked players and to update, remove, block and unblock
 * them. Each reports a result dictionary to success or an APIError to failure.
 */
using System;
using System.Collections.Generic;

namespace gs.friend
{
	public interface FriendManager
	{
        /// <summary>
        /// None of these calls returns a value, so callers must wait for one of the two actions.
        /// </summary>
        void getPlayers(Action<IDictionary<string, object>> success, Action<APIError> failure);

		void getBlockedPlayers(Action<IDictionary<string, object>> success, Action<APIError> failure);

		void update(IDictionary<string, object> ids, Action<IDictionary<string, object>> success, Action<APIError> failure);
		
		/// <summary>
		/// remove and unblock take a List of ids, while update and block take a dictionary.
		/// </summary>
		void remove(List<object> ids, Action<IDictionary<string, object>> success, Action<APIError> failure);
		
		void block(IDictionary<string, object> ids, Action<IDictionary<string, object>> success, Action<APIError> failure);
		
		void unblock(List<object> ids, Action<IDictionary<string, object>> success, Action<APIError> failure);
	}
}
