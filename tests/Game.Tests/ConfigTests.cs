using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
using Assert = Xunit.Assert;

public class ConfigTests
{
	private readonly string _folder;

	// Starts GS as M3AClient does, with the shipped config as config0, in a fresh data folder.
	public ConfigTests()
	{
		EngineHost.Reset();
		_folder = Directory.CreateTempSubdirectory().FullName;
		Application.persistentDataPath = _folder;
		gs.GS.Init(new Dictionary<string, object> { { "config0", GameConfig.LoadJsonToObj() } }, null, null);
		GameConfig.CreateInstance();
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

		// Read back from the device's file.
		Application.persistentDataPath = Path.Combine(_folder, "other");
		Application.persistentDataPath = _folder;
		LifeManager lives = new LifeManager();
		Assert.Equal(full - 2, DeviceState.GetLives());
		Assert.Equal(2, lives.GetLivesTillFull());
		Assert.InRange(lives.TimeLeft().TotalSeconds, recharge - 601, recharge - 600);

		DeviceState.AddLives(full);
		Assert.Equal(full, DeviceState.GetLives());
		Assert.Equal(0, lives.GetLivesTillFull());
	}
}
}
