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
}
}
