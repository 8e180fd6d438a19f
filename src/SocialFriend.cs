using UnityEngine;

/// <summary>
/// A player as the social layer shows them: id, name and picture.
/// </summary>
public class SocialFriend
{
	public SocialFriend(string id = null, string name = null, ILoader<Texture2D> imageLoader = null, bool isLocalImage = false)
	{
		Id = id;
		Name = name;
		ImageLoader = imageLoader;
		IsLocalImage = isLocalImage;
	}

	public string Id { get; private set; }
	public string Name { get; private set; }
	public ILoader<Texture2D> ImageLoader { get; private set; }

	/// <summary>
	/// The picture ships with the game rather than coming from the network.
	/// </summary>
	public bool IsLocalImage { get; private set; }

	public override string ToString()
	{
		return "[SocialFriend Id=" + Id + ", Name=" + Name + "]";
	}
}
