/// <summary>
/// Holds a fixed number of block view slots, set at construction, that callers read and fill by
/// index; every slot starts out null.
/// </summary>
public class BlockViewsPile
{
  private BlockView[] _blocks;

  public BlockViewsPile(int n, TileView tv)
  {
    this._blocks = new BlockView[n];
    Assert.That((UnityEngine.Object)tv != (UnityEngine.Object) null, "BlockViewsPile is initialized with null TileView referece!");
  }

  public int Length
  {
    get
    {
      return this._blocks.Length;
    }
  }

  public BlockView this[int index]
  {
    get
    {
      return this._blocks[index];
    }
    set
    {
      this._blocks[index] = value;
    }
  }
}
