/// <summary>
/// Two join modes; Public is 0, so it is the default value.
/// </summary>
public enum ClanJoinPermission
{
	Public,
	Protected
}
