/*
 * Store contract: Init returns a bool, shop items come as a list, and Purchase returns a string
 * while reporting its result through a callback.
 */
using System;
using System.Collections.Generic;

public interface IPurchaseService
{
	bool IsSupressingErrorMessaging { get; }
	bool AreUnlimitedLivesEnabled { get; }

	bool Init();

	List<ShopProductInfo> GetShopItems();

	string Purchase(StoreProduct item, Action<PurchaseResult> callback, bool promptErrors);
}
