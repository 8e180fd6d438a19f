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
