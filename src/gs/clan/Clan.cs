/*
 * Declares clan enums and a clan contract. The contract exposes read-only clan details and member
 * dictionaries, plus calls that change membership, ranks, bans and clan fields. Each call reports
 * either a result dictionary to success or an APIError to failure, and returns void, so every
 * result arrives only through those actions.
 */
using System;
using System.Collections.Generic;

namespace gs.clan
{
	public enum Visibility
	{
		Private,
		Public
	}

	public enum JoinPermission
	{
		Public,
		Protected,
		Private
	}

	/// <summary>
	/// NotAssigned is declared first, so it is the default value of an unset Region.
	/// </summary>
	public enum Region
	{
		NotAssigned,
		NorthAmerica,
		SouthAmerica,
		Europe,
		Africa,
		Asia,
		Oceania
	}

	/// <summary>
	/// Ranks are numbered in declaration order, from Leader at 0 down to Recruit at 4, so any
	/// numeric comparison follows that order.
	/// </summary>
	public enum Rank
	{
		Leader,
		Master,
		Admin,
		Member,
		Recruit
	}
		
	public interface Clan
	{
		/// <summary>
		/// OnChange carries ClanEventArgs to listeners.
		/// </summary>
		event EventHandler<ClanEventArgs> OnChange;

		/// <summary>
		/// The identity, audit and display fields below are all read-only. They can be changed only
		/// through the calls further down.
		/// </summary>
		string id { get; }

		bool connected { get; }

		string createdBy { get; }

		/// <summary>
		/// createdAt and updatedAt are longs; this interface fixes no unit for them.
		/// </summary>
		long createdAt { get; }

		string updatedBy { get; }

		long updatedAt { get; }

		string displayName { get; }

		string displayImage { get; }

		string motto { get; }

		string description { get; }

		Visibility visibility { get; }

		JoinPermission joinPermission { get; }

		string language { get; }

		string country { get; }

		Region region { get; }

		/// <summary>
		/// players, pending, banned and data are untyped string-keyed dictionaries. The shape of
		/// their values is not set here.
		/// </summary>
		IDictionary<string, object> players { get; }

		IDictionary<string, object> pending { get; }

		IDictionary<string, object> banned { get; }

		IDictionary<string, object> data { get; }

		/// <summary>
		/// join and leave take no target id, so they act for the current user. Most calls below
		/// take the id of another member.
		/// </summary>
		void join(IDictionary<string, object> obj, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void leave(Action<IDictionary<string, object>> success, Action<APIError> failure);

		void accept(string id, IDictionary<string, object> obj, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void invite(string id, IDictionary<string, object> obj, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void uninvite(string id, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void decline(string id, Action<IDictionary<string, object>> success, Action<APIError> failure);

		/// <summary>
		/// promote and demote both take the target Rank explicitly rather than moving one step.
		/// </summary>
		void promote(string id, Rank rank, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void demote(string id, Rank rank, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void kick(string id, Action<IDictionary<string, object>> success, Action<APIError> failure);

		/// <summary>
		/// ban is the only call with a duration. It is a long with no unit fixed by this signature,
		/// and it comes with an extra dictionary.
		/// </summary>
		void ban(string id, long duration, IDictionary<string, object> obj, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void unban(string id, Action<IDictionary<string, object>> success, Action<APIError> failure);

		/// <summary>
		/// update takes a member id, while updateData and the change calls take none and act on the
		/// clan itself.
		/// </summary>
		void update(string id, IDictionary<string, object> obj, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void updateData(IDictionary<string, object> obj, Action<IDictionary<string, object>> success, Action<APIError> failure);

		/// <summary>
		/// change takes a whole dictionary of fields. Each changeX call below sets one typed field.
		/// </summary>
		void change(IDictionary<string, object> obj, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void changeName(string name, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void changeImage(string image, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void changeMotto(string motto, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void changeDescription(string description, Action<IDictionary<string, object>> success, Action<APIError> failure);

		/// <summary>
		/// Visibility, JoinPermission and Region are passed as enums, so only their declared values
		/// can be sent.
		/// </summary>
		void changeVisibility(Visibility visibility, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void changeJoinPermission(JoinPermission joinPermission, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void changeLanguage(string language, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void changeCountry(string country, Action<IDictionary<string, object>> success, Action<APIError> failure);

		void changeRegion(Region region, Action<IDictionary<string, object>> success, Action<APIError> failure);
	}
}
