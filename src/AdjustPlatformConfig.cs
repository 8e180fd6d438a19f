using System;

/// <summary>
/// The Adjust app token and event tokens of one platform: GameConfig's Adjust section.
/// </summary>
[Serializable]
public class AdjustPlatformConfig
{
	public string AppToken;
	public string SaleToken;
	public string SignupToken;
	public string Signup2Token;
	public string SocialToken;
}
