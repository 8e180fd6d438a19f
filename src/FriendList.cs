using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Represents the status of all of the players friends in our game.
/// </summary>
public class FriendList<T> : IEnumerable<T> where T : SocialFriend
{
	Dictionary<string, T> _friendsById;
	
	/// <summary>
	/// Null entries are skipped, and a repeated Id keeps the last friend seen. Count can therefore
	/// be lower than the input length.
	/// </summary>
	public FriendList(IEnumerable<T> friends)
	{
		Dictionary<string, T> friendsById = new Dictionary<string, T>();
		foreach (T friend in friends)
		{
			if (friend != null)
			{
				friendsById[friend.Id] = friend;
			}
		}
		_friendsById = friendsById;
	}

	public int Count { get { return _friendsById.Count; } }

	public bool TryGetFriend(string playerId, out T friend)
	{
		return _friendsById.TryGetValue(playerId, out friend);
	}

	public override string ToString()
	{
		return "[FriendList count=" + this.Count + "]";
	}

	public IEnumerator<T> GetEnumerator()
	{
		// Order follows the dictionary's values, not the order the friends were given in.
		foreach (T friend in _friendsById.Values)
		{
			yield return friend;
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	/// <summary>
	/// Gets an object representing an empty list.
	/// </summary>
	public static FriendList<T> Empty
	{
		get
		{
			// Each read builds a new empty list, so callers never share one instance.
			return new FriendList<T>(new T[0]);
		}
	}
}
