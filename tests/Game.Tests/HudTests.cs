namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using UnityEngine;
	using UnityEngine.UI;
	using Xunit;

	/// <summary>
	/// The map's HUD and what it opens: lives, balances, the store, the piggy bank, chests, settings, the calendar
	/// and win streaks, through the game's menus and services as the launch starts them.
	/// </summary>
	public class HudTests
	{
		public HudTests()
		{
			Launch.WithServices();
			new GameObject("DeviceManager").AddComponent<DeviceManager>();
			MenuManager.Init();
			GameManager.ActionFSM = FSMManager.CreateFSM();
		}

		[Fact]
		public void StoreListsTheShopProductsAndTheBillingRefusesPayment()
		{
			ServiceManager.PurchaseService.Init();
			EngineHost.RunFrames(2);
			int coins = PlayerState.GetHardCurrency();

			GameManager.ActionFSM.PushState(new ActionStoreMenu("OutOfMovesMenu", GameStateGroup.WORLD));
			EngineHost.RunFrames(2);
			GameObject store = MenuManager.GetMenu("StoreMenu");
			Assert.Equal(GameConfig.instance.Product.StandardLayoutItems.Length, store.GetComponentsInChildren<StoreItemController>().Length);

			Assert.True(EngineHost.Tap("BuyButton"));
			EngineHost.RunFrames(30);
			Assert.Equal(coins, PlayerState.GetHardCurrency());
			Assert.Null(MenuManager.GetMenu("WaitingMenu"));
			Assert.Equal(Localizer.Key("popup_purchase_cancelled_desc"), MenuManager.GetMenu("WarningPopup").GetComponent<WarningController>().MessageLabel.Label.text);
		}
	}
}
