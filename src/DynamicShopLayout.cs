/*
 * JSON-readable list of products and their display info for the shop.
 */
using LitJson;

[System.Serializable]
public class DynamicShopLayout
{
	[JsonInclude]
	public ShopProductDisplayInfo[] Items;
}
