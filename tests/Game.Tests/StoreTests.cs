namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System.Collections.Generic;
	using Prime31;
	using UnityEngine;
	using Xunit;

	/// <summary>
	/// The store, rewarded ads and local notifications, through the game's services over the SDK
	/// stand-ins.
	/// </summary>
	public class StoreTests
	{
		public StoreTests()
		{
			Launch.WithServices();
		}

		[Fact]
		public void PurchaseGivesTheProductOnceAndOnlyWhenPaid()
		{
			ProductDefinition gems = new ProductDefinition { ProductId = "Gems_100" };
			gems.Items.Add(new SerializedRedeemableItem(ResourceType.HardCurrency.ToString(), 100));
			GameConfig.instance.Product.ProductDefinitions = new[] { gems };
			IPurchaseService store = ServiceManager.PurchaseService;
			store.Init();
			StoreProduct product = new StoreProduct(ServiceManager.AppStore.ToSku(gems.ProductId), "$0.99");
			int before = PlayerState.GetHardCurrency();
			List<PurchaseResult> results = new List<PurchaseResult>();

			// The billing stand-in answers unpaid.
			store.Purchase(product, results.Add, false);
			Assert.NotEqual(PurchaseResultType.Succeeded, Assert.Single(results).Type);
			Assert.Equal(before, PlayerState.GetHardCurrency());

			GoogleIAB.TestOnlySucceedNextPurchase();
			store.Purchase(product, results.Add, false);
			Assert.Equal(PurchaseResultType.Succeeded, results[1].Type);
			Assert.Equal(before + 100, PlayerState.GetHardCurrency());

			store.Purchase(product, results.Add, false);
			Assert.NotEqual(PurchaseResultType.Succeeded, results[2].Type);
			Assert.Equal(before + 100, PlayerState.GetHardCurrency());
		}

		[Fact]
		public void ChestNotificationIsKeptUntilTheScheduleIsCleared()
		{
			string title = Localizer.Key("notify_chest_ready_title");
			LocalNotificationConfig.Instance.FixedDelayNotifications.Add(new FixedDelayNotificationData
			{
				DelayInHours = 4, TitleMessage = "notify_chest_ready_title", BodyMessage = "notify_chest_ready_body"
			});
			// The launch's listener makes the platform's system; Init switches it on.
			new GameObject("Notifications").AddComponent<Prime31OnLaunchNotificationListener>();
			ServiceManager.NotificationService.Init();

			// Each time the game goes to the background, its schedule replaces the last one.
			EngineHost.Pause(true);
			EngineHost.Pause(true);
			AndroidNotificationConfiguration chest = Assert.Single(EtceteraAndroid.scheduledNotifications, n => n.title == title);
			Assert.Equal(4 * 3600, chest.secondsFromNow);

			// Back in the foreground, it is cleared.
			EngineHost.Pause(false);
			Assert.DoesNotContain(EtceteraAndroid.scheduledNotifications, n => n.title == title);
		}
	}
}
