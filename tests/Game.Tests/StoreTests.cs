namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using Prime31;
	using UnityEngine;
	using Xunit;

	/// <summary>
	/// The store, rewarded ads and local notifications, through the game's services over the SDK
	/// stand-ins. The services are reached by name, so the tests build before they do.
	/// </summary>
	public class StoreTests
	{
		private static readonly Assembly Game = typeof(Localizer).Assembly;

		// Fresh services, started as SplashController starts them (GS with the shipped config), in
		// a fresh data folder. Services another class left behind were destroyed with its scene.
		public StoreTests()
		{
			EngineHost.Reset();
			Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
			foreach (FieldInfo service in gameType("ServiceManager").GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			{
				service.SetValue(null, null);
			}
			getStatic("ServiceManager", "M3AClient").InitService(null);
			gameType("GameConfig").GetMethod("CreateInstance").Invoke(null, null);
		}

		[Fact]
		public void PurchaseGivesTheProductOnceAndOnlyWhenPaid()
		{
			ProductDefinition gems = new ProductDefinition { ProductId = "Gems_100" };
			gems.Items.Add(new SerializedRedeemableItem(ResourceType.HardCurrency.ToString(), 100));
			getStatic("GameConfig", "instance").Product.ProductDefinitions = new[] { gems };
			dynamic store = getStatic("ServiceManager", "PurchaseService");
			store.Init();
			StoreProduct product = new StoreProduct(getStatic("ServiceManager", "AppStore").ToSku(gems.ProductId), "$0.99");
			Func<int> hardCurrency = () => (int)gameType("PlayerState").GetMethod("GetHardCurrency").Invoke(null, null);
			int before = hardCurrency();
			List<PurchaseResult> results = new List<PurchaseResult>();
			Action<PurchaseResult> onResult = results.Add;

			// The billing stand-in answers unpaid.
			store.Purchase(product, onResult, false);
			Assert.NotEqual(PurchaseResultType.Succeeded, Assert.Single(results).Type);
			Assert.Equal(before, hardCurrency());

			GoogleIAB.TestOnlySucceedNextPurchase();
			store.Purchase(product, onResult, false);
			Assert.Equal(PurchaseResultType.Succeeded, results[1].Type);
			Assert.Equal(before + 100, hardCurrency());

			store.Purchase(product, onResult, false);
			Assert.NotEqual(PurchaseResultType.Succeeded, results[2].Type);
			Assert.Equal(before + 100, hardCurrency());
		}

		[Fact]
		public void RewardedAdThatIsNotReadyGivesNothing()
		{
			// The ad mediation stand-in never has an ad ready.
			getStatic("GameConfig", "instance").AdProvider = AdProviderType.IronSource;
			dynamic ads = getStatic("ServiceManager", "AdService");
			ads.Initialize();
			// Eligibility forced: only the ad's readiness decides.
			ads.AreAdsForced = true;
			bool? played = null;

			Assert.False((bool)ads.CanShowPregameAd(5));
			ads.PlayPregameVideo(new Action<bool>(ok => played = ok));

			Assert.False(played);
			Assert.Equal(0, (int)gameType("PlayerState").GetMethod("GetAdPlayCount").Invoke(null, new object[] { AdPlacement.Pregame }));
		}

		[Fact]
		public void ChestNotificationIsKeptUntilTheScheduleIsCleared()
		{
			string title = Localizer.Key("notify_chest_ready_title");
			getStatic("LocalNotificationConfig", "Instance").FixedDelayNotifications.Add(new FixedDelayNotificationData
			{
				DelayInHours = 4, TitleMessage = "notify_chest_ready_title", BodyMessage = "notify_chest_ready_body"
			});
			dynamic system = Activator.CreateInstance(gameType("AndroidPrime31NotificationSystem"));
			dynamic scheduler = Activator.CreateInstance(gameType("NotificationScheduler"), (object)system);

			// Each scheduling replaces the last one.
			scheduler.ScheduleLocalNotifications();
			scheduler.ScheduleLocalNotifications();
			AndroidNotificationConfiguration chest = Assert.Single(EtceteraAndroid.scheduledNotifications, n => n.title == title);
			Assert.Equal(4 * 3600, chest.secondsFromNow);

			system.ClearAllNotifications();
			Assert.DoesNotContain(EtceteraAndroid.scheduledNotifications, n => n.title == title);
		}

		// A game type looked up by name: the services join the build with the rest of the game.
		private static Type gameType(string name)
		{
			Type type = Game.GetType(name);
			Assert.True(type != null, name + " is not in the build yet");
			return type;
		}

		private static dynamic getStatic(string typeName, string name)
		{
			Type type = gameType(typeName);
			PropertyInfo property = type.GetProperty(name);
			return property != null ? property.GetValue(null) : type.GetField(name).GetValue(null);
		}
	}
}
