/*
 * Declares the current user's display name, image and data, connection state and user id. It also
 * declares calls that change display fields, manage accounts and passwords, and fetch friends or
 * display info. Every call returns void and reports a result dictionary to success or an APIError
 * to failure.
 */
using System;
using System.Collections.Generic;

namespace gs.id
{
	public interface IdentityManager
	{
		/// <summary>
		/// These properties are read-only. They change only through the ChangeDisplay calls below.
		/// </summary>
		string DisplayName { get; }
		string DisplayImage { get; }
		IDictionary<string, object> DisplayData { get; }

		bool Connected { get; }
		string UserId { get; }

		/// <summary>
		/// Each ChangeDisplay call updates one field: name, image url or a data dictionary.
		/// </summary>
		void ChangeDisplayName(string name, Action<IDictionary<string, object>> success, Action<APIError> failure);		
		void ChangeDisplayImage(string url, Action<IDictionary<string, object>> success, Action<APIError> failure);		
		void ChangeDisplayData(IDictionary<string, object> data, Action<IDictionary<string, object>> success, Action<APIError> failure);		

		/// <summary>
		/// Verify takes only a userId, while Create and Login also take a password.
		/// </summary>
		void Verify(string userId, Action<IDictionary<string, object>> success, Action<APIError> failure);
		
		void Create(string userId, string password, Action<IDictionary<string, object>> success, Action<APIError> failure);

		/// <summary>
		/// Validate takes only a code. ValidatePassword takes a code and a password.
		/// </summary>
		void Validate(string code, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void Login(string userId, string password, Action<IDictionary<string, object>> success, Action<APIError> failure);

		/// <summary>
		/// Logout takes no user id.
		/// </summary>
		void Logout(Action<IDictionary<string, object>> success, Action<APIError> failure);

		/// <summary>
		/// ResetPassword takes the userId whose password is to be reset.
		/// </summary>
		void ResetPassword(string userId, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void ValidatePassword(string code, string password, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void GetFriends(Action<IDictionary<string, object>> success, Action<APIError> failure);

        /// <summary>
        /// GetDisplayInfo takes a dictionary of ids and returns its results through success.
        /// </summary>
        void GetDisplayInfo(IDictionary<string, object> ids, Action<IDictionary<string, object>> success, Action<APIError> failure);
	}
}
