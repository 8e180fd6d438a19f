/*
 * Tracks collection of one block color. The constructor subscribes to the board's block-break
 * event. Each broken block whose Color equals MyBlockModel's adds ResourceValue to Progress, and
 * then the collected event is raised with the tile, block and delay, so listeners see the updated
 * Progress.
 */
using System;



public class ResourceTrackerModel
{
  public delegate void ResourceCollectedHandler(TileModel tm, BlockModel block, float delay = 0.0f);
  public BlockModel MyBlockModel;
  public int ResourceValue = 10;
  public int Progress;
  public string Name;

  /// <summary>
  /// The event starts with an empty lambda, so it can be raised without a null check even when
  /// nobody has subscribed.
  /// </summary>
  private event ResourceTrackerModel.ResourceCollectedHandler _resourceCollected = (a, b, c) => { };

  public ResourceTrackerModel(InGameModel igm, BlockModel type, string name, int progress = 0)
  {
    this.MyBlockModel = type;
    this.Progress = progress;
    this.Name = name;
    this.registerEvents(igm);
  }

  public void RegisterForResourceCollectedEvent(ResourceTrackerModel.ResourceCollectedHandler handler)
  {
    this._resourceCollected += handler;
  }

  public void UnregisterForCollectedEvent(ResourceTrackerModel.ResourceCollectedHandler handler)
  {
    this._resourceCollected -= handler;
  }

  private void OnBlockBreak(TileModel tm, BlockModel block, bool ignoreEffect = false, float delay = 0.0f)
  {
    if (block.Color != this.MyBlockModel.Color)
      return;
    this.Progress += this.ResourceValue;
    this._resourceCollected(tm, block, delay);
  }

  private void registerEvents(InGameModel igm)
  {
    igm.MyBoardModel.RegisterForBlockBreakEvent(new BoardModel.BlockBreakEventHandler(this.OnBlockBreak));
  }
}
