/*
 * Turns touch drags on the board into block swap requests, tracking each finger separately. A
 * touch that begins on an active tile either uses a ready booster or records the swappable block
 * under it. Once the finger has moved beyond SwapDistance, CacheSwap is called toward the
 * neighbouring cell along the dominant axis. tryCachedSwap then runs every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiTouchSwapController : SwapController
{
  private Camera _camera;
  /// <summary>
  /// Keyed by fingerId. An entry exists only while a touch that started on a swappable block has
  /// not yet produced a swap or ended.
  /// </summary>
  private Dictionary<int, SwapTouch> _activeTouches = new Dictionary<int, SwapTouch>();

  public override void Update()
  {
    // The camera is re-read every frame, and all input is ignored until the camera and both board
    // objects exist.
    if (InGameRoot.instance != null)
      _camera = InGameRoot.instance.BoardCamera;

    if(_camera != null && (BoardUtil.BoardView != null) && (BoardUtil.BoardModel != null))
    {
      for (int i = 0; i < Input.touchCount; i++)
      {
        var touch = Input.GetTouch(i);

        if (touch.phase == TouchPhase.Began)
          startTouch(touch);
        else if (touch.phase == TouchPhase.Moved)
          touchMoved(touch);

        if (touch.phase == TouchPhase.Ended)
          endTouch(touch);
      }

      // Runs each frame after the touches are processed, even when there are none.
      tryCachedSwap();
    }
  }
  
  private void startTouch(Touch touch)
  {
    var worldPosition = _camera.ScreenToWorldPoint(touch.position);
    // A zero direction makes this a point query, returning every collider that overlaps the touch
    // position.
    var raycastResults = Physics2D.RaycastAll(worldPosition, -Vector2.zero, Mathf.Infinity);
    BlockView swapPiece = null;
    for (int i=0; i < raycastResults.Length; i++)
    {
      RaycastHit2D result = raycastResults[i];
      if (result)
      {
        if (result.transform.tag == "tile")
        {
          TileView tileV = result.transform.GetComponent<TileView>();
          if(tileV != null && tileV.MyTileModel.Active)
          {
            // A usable booster takes precedence: the tap applies it, and no swap starts.
            if(BoosterController.instance != null && BoosterController.instance.CanUseBooster())
            {
              BoosterController.instance.UseBoosterOnBlock(tileV.MyTileModel);
            }
            else if (tileV.HasSwappableBlock())
            {
              swapPiece = tileV.GetSwappableBlock();
            }
          }
        }
      }
    }

    if (swapPiece != null)
    {
      SwapTouch sT = new SwapTouch();
      sT.Start = worldPosition;
      sT.SwapPiece = swapPiece;
      sT.MyTouch = touch;

      // Overwrites any stale entry left for the same finger.
      if (_activeTouches.ContainsKey(touch.fingerId))
        _activeTouches[touch.fingerId] = sT;
      else
        _activeTouches.Add(touch.fingerId, sT);
    }
  }

  private void endTouch(Touch touch)
  {
    if (_activeTouches.ContainsKey(touch.fingerId))
    {
      _activeTouches.Remove(touch.fingerId);
    }
  }

  private void touchMoved(Touch touch)
  {
    if (_activeTouches.ContainsKey(touch.fingerId))
    {
      var sT = _activeTouches[touch.fingerId];
      var current = _camera.ScreenToWorldPoint(touch.position);

      // Example: with SwapDistance 0.5, a start at (0,0) and a current point at (0.4,-0.6), the
      // distance is about 0.72. Since |x| is less than |y| and y is negative, the swap targets (X,
      // Y-1). Ties between the axes go vertical.
      if (Vector3.Distance(sT.Start, current) > GameConfig.instance.Board.SwapDistance)
      {
        float xDiff = current.x - sT.Start.x;
        float yDiff = current.y - sT.Start.y;
        if (Mathf.Abs(xDiff) > Mathf.Abs(yDiff))
        {
          if (xDiff > 0f)
            CacheSwap(sT.SwapPiece.X, sT.SwapPiece.Y, sT.SwapPiece.X + 1, sT.SwapPiece.Y);
          else
            CacheSwap(sT.SwapPiece.X, sT.SwapPiece.Y, sT.SwapPiece.X - 1, sT.SwapPiece.Y);
        }
        else
        {
          if (yDiff > 0f)
            CacheSwap(sT.SwapPiece.X, sT.SwapPiece.Y, sT.SwapPiece.X, sT.SwapPiece.Y + 1);
          else
            CacheSwap(sT.SwapPiece.X, sT.SwapPiece.Y, sT.SwapPiece.X, sT.SwapPiece.Y - 1);
        }

        // Dropping the entry limits each drag to one swap; further movement is ignored until a new
        // touch begins.
        endTouch(touch);
      }
    }
  }

  private struct SwapTouch
  {
    public Vector3 Start;
    public Vector3 End;
    public Touch MyTouch;
    public BlockView SwapPiece;
  }
}
