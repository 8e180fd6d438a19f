/*
 * Builder variant of the obstacle carrier with its own type and a point value of 1000. Its
 * destination rule also accepts tiles whose container block is a spreading obstacle.
 */
using UnityEngine;

[System.Serializable]
public class ObstacleBuilderModel : ObstacleCarrierModel
{

	public ObstacleBuilderModel() : base()
	{
		TileLayer = 13;
		Type = BlockTypes.OBSTACLE_BUILDER;
		_pointValue = 1000;
	}
	protected override bool isValidDestination(TileModel tile)
	{
		// A spreading-obstacle container makes a tile valid on its own, skipping the active,
		// visibility and swappable checks. A tile that already holds a builder block is rejected
		// either way.
		return tile != null && 
			tile.BuilderBlock() == null && 
				(tile.ContainerBlock() as SpreadingObstacleModel != null || 
				(tile.Active && !tile.InvisibleBrick && 
				tile.HasSwappableBlock() && tile.SwappableBlock().Type != BlockTypes.FLAN &&
				tile.SwappableBlock().Type != BlockTypes.BLOCK_HIDER));
	}

	public override string ShortName()
	{
		return "web_builder";
	}

	public override string ToString ()
	{
		return ShortName ();
	}

	public override BlockModel Copy ()
	{
		return JsonUtility.FromJson<ObstacleBuilderModel>(ToJson(false));
	}
}
