using System.IO;
using UnityEngine;
using Xunit;

public class ConfigTests
{
	[Fact]
	public void ShippedConfigSetsThePlayableLevels()
	{
		EngineHost.Reset();
		GameConfig.CreateInstance();

		// GameConfig.json: MaxAvailableLevel and MaxResidentLevel.
		Assert.Equal(300, GameManager.MaxPlayableLevel);
	}

	[Fact]
	public void LivesAreKeptAndRechargeAsLifeManagerCountsThem()
	{
		EngineHost.Reset();
		string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Application.persistentDataPath = folder;
		int full = GameConfig.instance.DEFAULT_LIVES_COUNT;
		DeviceState.SetLives(full);
		DeviceState.ConsumeLives(2);
		DeviceState.SetLivesTimestamp(Util.GetUTCSeconds() - 600);

		// Read back from the device's file.
		Application.persistentDataPath = Path.Combine(folder, "other");
		Application.persistentDataPath = folder;
		LifeManager lives = new LifeManager();
		Assert.Equal(full - 2, DeviceState.GetLives());
		Assert.Equal(2, lives.GetLivesTillFull());
		Assert.InRange(lives.TimeLeft().TotalSeconds, GameConfig.instance.LIVES_RECHARGE_TIME_SECONDS - 601, GameConfig.instance.LIVES_RECHARGE_TIME_SECONDS - 600);

		DeviceState.AddLives(full);
		Assert.Equal(full, DeviceState.GetLives());
		Assert.Equal(0, lives.GetLivesTillFull());
	}
}
