/*
 * Carrier obstacle that locks the tile it sits on with a hidden lock and picks the tiles it may
 * move to next. FindValidDestinations follows the tile's waypoint when there is one and otherwise
 * scans adjacent tiles, using the virtual rules isValidDestination and shouldAbandonWaypoint.
 * Breaking it removes it from the board's sources.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ObstacleCarrierModel : ContainerModel
{

	public ObstacleCarrierModel() : base()
	{
		TileLayer = 13;
		Type = BlockTypes.OBSTACLE_CARRIER;
	}

	public override bool AdjacentlyBreakable {
		get {
			return true;
		}
	}

	public override TileModel MyTileModel {
		get {
			return _myTileModel;
		}
		set {
			// Assigning a tile locks it with MyLockType. Assigning null only clears the reference.
			_myTileModel = value;
			if(value != null)
			{
				value.Lock(true, MyLockType);
			}
		}
	}

	public override LockType MyLockType {
		get {
			return LockType.HIDDEN;
		}
	}

	public List<TileModel> FindValidDestinations()
	{
		List<TileModel> validDest = new List<TileModel>();
		bool goingHome = true;
		// On a waypoint tile only the waypoint destination is checked. If it is neither abandoned
		// nor valid, the list stays empty and neighbours are never scanned.
		if(MyTileModel != null && MyTileModel.IsWayPoint())
		{
			goingHome = false;
			TileModel wayPointDest = MyTileModel.GetWaypointDestination();
			//Don't go forward if we are going to run into a pit
			if(shouldAbandonWaypoint(wayPointDest))
			{
				goingHome = true;
			}
			else if(isValidDestination(wayPointDest))
			{
				validDest.Add(wayPointDest);
			}
		}
		if(goingHome)
		{
			List<TileModel> normalValidDestinations = new List<TileModel>();
			List<TileModel> singleUseValidDestinations = new List<TileModel>();
			if(MyBoardModel != null && MyTileModel != null)
			{
				TileModel[] tiles = MyTileModel.GetAdjacentTiles();
				if(tiles != null)
				{
					for(int i = 0; i < tiles.Length; i++)
					{
						TileModel tile = tiles[i];
						if(isValidDestination(tile))
						{
							if(tile.IsSingleUseWayPoint())
							{
								singleUseValidDestinations.Add(tile);
							}
							else
							{
								normalValidDestinations.Add(tile);
							}
						}
					}
				}
			}
			validDest = normalValidDestinations;
			// Single-use waypoints win over normal tiles. For example, with three valid neighbours
			// of which one is single-use, only that one tile is returned.
			if(singleUseValidDestinations.Count > 0)
			{
				validDest = singleUseValidDestinations;
			}
		}
		return validDest;
	}

	protected virtual bool isValidDestination(TileModel tile)
	{
		return tile != null && tile.Active && !tile.InvisibleBrick && 
			tile.HasSwappableBlock() && tile.SwappableBlock().Type != BlockTypes.FLAN &&
			tile.SwappableBlock().Type != BlockTypes.BLOCK_HIDER;
	}
	
	protected virtual bool shouldAbandonWaypoint(TileModel tile)
	{
		// Abandon when there is no destination, when it holds a FLAN or BLOCK_HIDER block, or when
		// it is open for fall-in with neither a swappable block nor gold.
		return tile == null || 
			(tile.SwappableBlock() != null && (tile.SwappableBlock().Type == BlockTypes.FLAN || tile.SwappableBlock().Type == BlockTypes.BLOCK_HIDER)) ||
			(tile != null && tile.IsOpenForFallIn() && tile.SwappableBlock() == null && !tile.HasGold());
	}
	
	public override bool Break(float delay = 0f, bool ignoreEffect = false)
	{
		if(base.Break(delay, ignoreEffect))
		{
			if(MyBoardModel != null)
			{
				MyBoardModel.RemoveSource(this);
				MyBoardModel.NeedMoveObstacleSources = false;
			}
		}
		// Returns Broken rather than the base result, so a carrier that was already broken still
		// reports true.
		return Broken;
	}

	public override string ShortName()
	{
		return "spider";
	}

	public override string ToString ()
	{
		return ShortName ();
	}

	public override BlockModel Copy ()
	{
		return JsonUtility.FromJson<ObstacleCarrierModel>(ToJson(false));
	}
}
