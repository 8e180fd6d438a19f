/// <summary>
/// Shop layouts; Standard, not Default, is the zero default value.
/// </summary>
public enum ShopLayoutType
{
	Standard,
	Default,
	Dynamic,
}
