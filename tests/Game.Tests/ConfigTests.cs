namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using System.IO;
	using UnityEngine;
	using Xunit;

	/// <summary>
	/// The shipped game config, as the services give it to the game.
	/// </summary>
	public class ConfigTests
	{
		public ConfigTests()
		{
			Launch.WithServices();
		}

		[Fact]
		public void SkyCloudsTurnAtTheShippedSpeed()
		{
			SkyClouds sky = new GameObject("Sky").AddComponent<SkyClouds>();
			sky.CurrentCamera = new GameObject("Camera").AddComponent<Camera>();
			sky.Clouds1 = new GameObject("Clouds").transform;

			EngineHost.RunFrames(30);

			// GameConfig.json: Environment.Cloud1RotateSpeed, 2 degrees a second.
			Assert.Equal(2f * Time.time, sky.Clouds1.eulerAngles.y, 2);
		}

		[Fact]
		public void LivesAreKeptAndRechargeAsLifeManagerCountsThem()
		{
			int full = GameConfig.instance.DEFAULT_LIVES_COUNT;
			int recharge = GameConfig.instance.LIVES_RECHARGE_TIME_SECONDS;
			DeviceState.SetLives(full);
			DeviceState.ConsumeLives(2);
			DeviceState.SetLivesTimestamp(Util.GetUTCSeconds() - 600);

			LifeManager lives = ServiceManager.LifeManager;
			Assert.Equal(full - 2, DeviceState.GetLives());
			Assert.Equal(2, lives.GetLivesTillFull());
			Assert.InRange(lives.TimeLeft().TotalSeconds, recharge - 601, recharge - 600);

			DeviceState.AddLives(full);
			Assert.Equal(full, DeviceState.GetLives());
			Assert.Equal(0, lives.GetLivesTillFull());
		}
	}
}
