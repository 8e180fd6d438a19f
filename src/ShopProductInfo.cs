using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Contains information about a purchasable product.
/// </summary>
public class ShopProductInfo
{
	/// <summary>
	/// RedeemableItems is built only when a definition exists. Without one it stays null, so every
	/// Has* property and IsBundle checks for null first.
	/// </summary>
	public ShopProductInfo(StoreProduct storeProduct, ProductDefinition definition, ShopProductDisplayInfo displayInfo)
	{
		StoreProduct = storeProduct;
		ProductDefinition = definition;
		DisplayInfo = displayInfo;
		if (ProductDefinition != null)
		{
			RedeemableItems = RedeemableItem.Create(ProductDefinition.Items);
		}
	}
	
	/// <summary>
	/// Gets the app store product definition.
	/// </summary>
	public StoreProduct StoreProduct { get; private set; }
	
	/// <summary>
	/// Gets the product product definition.
	/// </summary>
	public ProductDefinition ProductDefinition { get; private set; }

	/// <summary>
	/// Gets the display info.
	/// </summary>
	public ShopProductDisplayInfo DisplayInfo { get; private set; }

	/// <summary>
	/// Gets the redeemable items.
	/// </summary>
	public List<RedeemableItem> RedeemableItems { get; private set; }

	/// <summary>
	/// Returns the best available "display" cost of the shop item,
	/// or <see cref="string.Empty"/> if the cost is not available.
	/// </summary>
	public string GetDisplayPrice()
	{
		string retVal;
		// The store's localized price wins. A null price means store data is still being fetched,
		// so the definition's canvas cost is used instead.
		if (StoreProduct != null && StoreProduct.LocalizedPrice != null)
		{
			retVal = StoreProduct.LocalizedPrice;
		}
		else if (ProductDefinition != null)
		{
			int amt = ProductDefinition.CanvasCostPennies;
			// The "0.##" format drops trailing zeros: 199 pennies gives "1.99", 150 gives "1.5"
			// and 200 gives "2".
			string frac = (amt / 100f).ToString("0.##");
			retVal = "$" + frac;
		}
		else
		{
			retVal = string.Empty;
			Log.Warning(this, "Shop product info has no product definition");
		}
		return retVal;
	}

	/// <summary>
	/// Returns whether or not this shop item has boosters.
	/// </summary>
	public bool HasBoosters
	{
		get
		{
			return RedeemableItems != null && RedeemableItems.Any(item => item is BoosterItem);
		}
	}

	/// <summary>
	/// Returns whether or not this shop item has a piggy bank.
	/// </summary>
	public bool HasPiggyBank
	{
		get
		{
			return RedeemableItems != null && RedeemableItems.Any(item => item is PiggyBankItem);
		}
	}

	/// <summary>
	/// Returns whether or not this shop item has unlimited lives.
	/// </summary>
	public bool HasUnlimitedLives
	{
		get
		{
			return RedeemableItems != null && RedeemableItems.Any(item => item is UnlimitedLivesItem);
		}
	}

	/// <summary>
	/// Returns whether or not this shop item is a bundle.
	/// </summary>
	public bool IsBundle
	{
		get
		{
			// A single item is not a bundle; it takes two or more.
			return RedeemableItems != null && RedeemableItems.Count > 1;
		}
	}
}
