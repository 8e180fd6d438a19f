/*
 * An obstacle that moves across the board. Tick counts down from three, and Zoom picks a direction
 * and slides the cloud in a straight line across consecutive valid tiles. It calls
 * AddIceFromZoomCloud on each tile with an offset counting up from 0 and re-adds the cloud on the
 * last tile reached. A waypoint on the cloud's tile supplies the direction when it leads somewhere
 * valid; otherwise the direction is chosen at random among valid neighbours. Breaking removes the
 * cloud from the board's cloud list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a zoom cloud obstacle that void tiles over time until it is destroyed.
/// </summary>
[System.Serializable]
public class ZoomCloudModel : ObstacleCarrierModel
{
  public LANVANIAEvent<float> TicksChangedEvent = new LANVANIAEvent<float>();
  public LANVANIAEvent<TileModel> ZoomEvent = new LANVANIAEvent<TileModel>();
  public const int NUM_TICKS = 3;
  /// <summary>
  /// Reset to NUM_TICKS after every Zoom call.
  /// </summary>
  public int Ticks;

  public ZoomCloudModel() 
  {
    TileLayer = (int)BlockLayers.OBSTACLE;
    Type = BlockTypes.ZOOMCLOUD;
    _pointValue = 1000;
    Ticks = NUM_TICKS;
  }

  public void Tick()
  {
    // Going from 1 to 0 raises no event; the event always carries 0.
    Ticks--;
    if(Ticks > 0)
    {
      TicksChangedEvent.Invoke(0);
    }
  }

  public BoardModel.Direction FindDestination()
  {
    // Random search is the default; a usable waypoint turns it off below.
    bool checkForWayPoint = true;
    List<BoardModel.Direction> validDirection = new List<BoardModel.Direction>{BoardModel.Direction.LEFT, 
                                                                               BoardModel.Direction.RIGHT, 
                                                                               BoardModel.Direction.DOWN,
                                                                               BoardModel.Direction.UP};

    BoardModel.Direction destination = BoardModel.Direction.NONE;
    if(MyTileModel != null && MyTileModel.IsWayPoint())
    {
      checkForWayPoint = false;
      TileModel checkTile = MyTileModel.GetWaypointDestination();
      
      // If the waypoint is abandoned, the random search runs. If its target is valid, the
      // waypoint's direction is used. Otherwise the destination stays NONE, the random search is
      // skipped, and the cloud does not move.
      if(shouldAbandonWaypoint(checkTile))
      {
        checkForWayPoint = true;
      } 
      else if(isValidDestination(checkTile)) 
      {
        destination = MyTileModel.GetWayPointDirection();
      } 
    }

    if(checkForWayPoint)
    {
      // Walks backwards so RemoveAt does not skip the next entry.
      for(int i = validDirection.Count - 1; i >= 0; i--)
      {
        BoardModel.Direction direct = validDirection[i];
        if(!isValidDestination(MyTileModel.GetAdjacentTileByDirection(direct)))
        {
          validDirection.RemoveAt(i);
        }
      }

      if(validDirection.Count > 0)
      {
        // The upper bound is exclusive, so every index from 0 to Count-1 can be picked.
        int rand = UnityEngine.Random.Range(0, validDirection.Count);
        destination = validDirection[rand];
      } 
    }
    
    return destination;
  }

  protected override bool isValidDestination(TileModel tile)
  {
    bool destinationValid = false;
    // The tile must exist, be active and not be an invisible brick. Then a swappable block
    // qualifies unless it is a flan or a block hider. With no swappable block, a
    // spreading-obstacle container with no builder block qualifies. Otherwise the tile qualifies
    // only if it is unoccupied.
    if(tile!= null && tile.Active && !tile.InvisibleBrick)
    {
      if(tile.HasSwappableBlock()) 
      {
        destinationValid = true;
        if(tile.SwappableBlock().Type == BlockTypes.FLAN || tile.SwappableBlock().Type == BlockTypes.BLOCK_HIDER)
        {
          destinationValid = false;
        }
      } 
      else if(tile.BuilderBlock() == null && tile.ContainerBlock() is SpreadingObstacleModel) //eg. ice, vines etc
      {
        destinationValid = true;
      } 
      else if(!tile.IsOccupied)
      {
        destinationValid = true;
      }
    }
    return destinationValid;
  }

  public void Zoom()
  {
    // Outside the active range nothing moves, but Ticks is still reset below.
    if(MyBoardModel.IsActiveRange(X, Y))
    {
      TileModel currTile = MyTileModel;
      BoardModel.Direction destination = FindDestination();
      if(destination != BoardModel.Direction.NONE)
      {
        // A single-use waypoint is used up when the cloud leaves it.
        if(currTile.IsSingleUseWayPoint())
        {
          currTile.RemoveWayPoint();
        }

        // The cloud leaves its tile before sliding. It is added again to the last tile it
        // reaches, or put back on its own tile if it reaches none.
        currTile.Blocks[TileLayer] = null;

        int offset = 0;
        TileModel nextTile = currTile.GetAdjacentTileByDirection(destination);
        TileModel lastTile = null;
        // Example: two valid tiles, then an invalid one, gives ice offsets 0 and 1, and the cloud
        // ends on the second tile.
        while(nextTile != null && MyBoardModel.IsActiveRange(nextTile.X, nextTile.Y) && isValidDestination(nextTile))
        {
          nextTile.AddIceFromZoomCloud(offset);
          lastTile = nextTile;
          nextTile = nextTile.GetAdjacentTileByDirection(destination);
          ++offset;
        }
        if(lastTile != null) 
        {
          lastTile.AddBlock(this, false, true);
          ZoomEvent.Invoke(lastTile);
        }
        else
        {
          // Happens when the first neighbour is outside the active range, even though
          // FindDestination judged it valid.
          currTile.Blocks[TileLayer] = this;
        }
      } else {
        Log.Warning(typeof(ZoomCloudModel), "zoom cloud cannot move");
      }
    }

    // Reset even when the cloud could not move.
    Ticks = NUM_TICKS;
  }

  public override bool Break(float delay = 0f, bool ignoreEffect = false)
  {
    // Board cleanup runs only when the base break succeeds and the cloud is on a board; the result
    // is Broken either way.
    if(base.Break(delay, ignoreEffect) && MyBoardModel != null)
    {
      MyBoardModel.RemoveZoomCloud(this);
      MyBoardModel.NeedMoveObstacleSources = false;
    }
    return Broken;
  }

  public override string ShortName()
  {
    return "zoomcloud";
  }

  public override BlockModel Copy()
  {
    ZoomCloudModel copy = JsonUtility.FromJson<ZoomCloudModel>(ToJson());
    return copy;
  }
}
