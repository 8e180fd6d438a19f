/// <summary>
/// Two social networks, the first at value 0 as the default.
/// </summary>
public enum SocialNetwork {Facebook, Weibo}
