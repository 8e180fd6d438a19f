namespace Game.Tests
{
	// Inside the namespace, so Xunit's Assert wins over the game's own global Assert.
	using UnityEngine;
	using Xunit;

	/// <summary>
	/// The files brought into the build last, on the first park shipped in Resources.
	/// </summary>
	public class RestTests
	{
		public RestTests()
		{
			Launch.WithServices();
		}

		[Fact]
		public void SignPurchaseCompletesTheNodesStagesInTurn()
		{
			SafariNodeData node = SafariConfig.instance.WorldList[1].UnlockNodes[0];
			SafariSceneryController scenery = new GameObject(node.SceneryName).AddComponent<SafariSceneryController>();
			scenery.SceneryNode = node;

			// What the park sign's Buy does once the exchange is paid.
			scenery.AdvanceStage();
			Assert.True(PlayerState.IsParkStepComplete(node.Stages[0].StageId));
			Assert.False(PlayerState.IsParkStepComplete(node.Stages[1].StageId));
			scenery.AdvanceStage();
			Assert.True(PlayerState.IsParkStepComplete(node.Stages[1].StageId));
		}
	}
}
