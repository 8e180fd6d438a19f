using System;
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
		// Looked up by name: both join the build with PlayerState.
		Type device = typeof(GameConfig).Assembly.GetType("DeviceState");
		Type lifeManager = typeof(GameConfig).Assembly.GetType("LifeManager");
		Assert.True(device != null && lifeManager != null, "DeviceState or LifeManager is not in the build yet");
		Func<string, object[], object> call = (name, args) => device.GetMethod(name).Invoke(null, args);
		int full = GameConfig.instance.DEFAULT_LIVES_COUNT;
		int recharge = GameConfig.instance.LIVES_RECHARGE_TIME_SECONDS;
		call("SetLives", new object[] { full });
		call("ConsumeLives", new object[] { 2 });
		call("SetLivesTimestamp", new object[] { Util.GetUTCSeconds() - 600 });

		// Read back from the device's file.
		Application.persistentDataPath = Path.Combine(_folder, "other");
		Application.persistentDataPath = _folder;
		dynamic lives = Activator.CreateInstance(lifeManager);
		Assert.Equal(full - 2, (int)call("GetLives", new object[0]));
		Assert.Equal(2, (int)lives.GetLivesTillFull());
		Assert.InRange(((TimeSpan)lives.TimeLeft()).TotalSeconds, recharge - 601, recharge - 600);

		call("AddLives", new object[] { full });
		Assert.Equal(full, (int)call("GetLives", new object[0]));
		Assert.Equal(0, (int)lives.GetLivesTillFull());
	}
}
}
