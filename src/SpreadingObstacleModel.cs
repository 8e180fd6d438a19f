/*
 * SpreadingObstacleModel is a hidden-lock container that can gain layers up to the board's limit,
 * raising an event for each layer added. When broken, it collects any gold still on its tile.
 */
using UnityEngine;

[System.Serializable]
public class SpreadingObstacleModel : ContainerModel
{
	
    public delegate void BuildUpEventHandler(float delay);

    /// <summary>
    /// Starting with an empty delegate lets AddLayer invoke the event with no null check.
    /// </summary>
    private event BuildUpEventHandler _buildUp = delegate
    {
    };

    /// <summary>
    /// Removing before adding means registering the same handler twice still leaves one
    /// subscription.
    /// </summary>
    public void RegisterForBuildUpEvent(BuildUpEventHandler handler)
    {
        _buildUp -= handler;
        _buildUp += handler;
    }

    public void UnregisterForBuildUpEvent(BuildUpEventHandler handler)
    {
        _buildUp -= handler;
    }


    public SpreadingObstacleModel() {
		Type = BlockTypes.SPREADABLE;
	}
	public override bool AdjacentlyBreakable
	{
		get {
			return true;
		}
	}

	public override LockType MyLockType {
		get {
			return LockType.HIDDEN;
		}
	}

	public override string ShortName ()
	{
		return "cocoon";
	}
	
	public override bool Break (float delay = 0, bool ignoreEffect = false)
	{
		// Extra work happens only on a successful break with a board and tile. Gold already
		// collected is left alone. Otherwise the board and the gold are each told of the
		// collection, the stat and analytics are recorded, and the tile's gold is cleared.
		if(base.Break(delay, ignoreEffect)){
			if(MyBoardModel != null && MyTileModel != null){
                if (GameConfig.instance.BREAK_WEB_STOP_SPIDERS)
                {
                    MyBoardModel.NeedMoveObstacleSources = false;
                }
				if(MyTileModel.HasGold() && !MyTileModel.MyGold.Collected){
					MyBoardModel.CollectEgg(delay);
					MyTileModel.MyGold.Collect(delay);

                    ServiceManager.Achievement.Stats.IncrementIntStat("collected_penguins", 1);

                    ServiceManager.Analytics.GoldCollected(new Vector2Int(X, Y));
					MyTileModel.SetGold(null);
				}
			}
		}
		return Broken;
	}

	/// <summary>
	/// A layer is added only with a board present and Breaks below MaxObstacleLayers: with a
	/// maximum of 3, Breaks 2 becomes 3 and fires the event, while Breaks 3 returns false.
	/// </summary>
	public bool AddLayer(float delay)
	{
		bool added = false;
		if(MyBoardModel != null && Breaks < MyBoardModel.MaxObstacleLayers)
		{
			Breaks++;
			_buildUp(delay);
			added = true;
		}
		return added;
	}

	public override BlockModel Copy ()
	{
		return JsonUtility.FromJson<SpreadingObstacleModel>(ToJson());
	}
}
