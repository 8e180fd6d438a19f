/*
 * Shared view base for large obstacles, holding the obstacle model and showing a bubble when the
 * model adds or pops one. Subclasses supply the typed LargeObstacle model, and getBubblePos uses
 * its direction to place the bubble.
 */
using UnityEngine;

public abstract class LargeObstacleView : LayeredBlockView
{
    protected abstract LargeObstacleModel LargeObstacle { get; }
    public LargeObstacleModel MyObstacle;
    public GameObject BubbleObj;

    public override BlockModel Model
    {
        get { return MyObstacle; }
        set { MyObstacle = value as LargeObstacleModel; }
    }

    protected override LayeredBlockModel LayeredBlock
    {
        get { return MyObstacle as LayeredBlockModel; }
    }

    /// <summary>
    /// A model that is not a LargeObstacleModel is ignored entirely, and the base initialisation is
    /// skipped too.
    /// </summary>
    public override void InitFromBlockModel(BlockModel bm)
    {
        if (bm is LargeObstacleModel)
        {
            MyObstacle = bm as LargeObstacleModel;
            base.InitFromBlockModel(bm);
        }
    }

    public override void RegisterForEvents()
    {
        if (MyObstacle != null)
        {
            MyObstacle.AddBubbleEvent.Register(bubbleAdded);
            MyObstacle.PopBubbleEvent.Register(bubblePopped);
        }
        base.RegisterForEvents();
    }

    private void bubbleAdded()
    {
        if (GameResourceManager.instance != null)
        {
            // The bubble is created from the "hippobubble" resource and parented to this view, so
            // its position below is local to the obstacle.
            BubbleObj = GameResourceManager.instance.InstantiateGameObject("hippobubble");
            if (BubbleObj != null)
            {
                BubbleObj.transform.SetParent(transform);
                Vector3 pos = getBubblePos();
                BubbleObj.transform.localPosition = pos;
            }
        }

    }

    /// <summary>
    /// Starts from (0, 0.1, 0) and shifts by direction: NONE gives (-1, -0.9, 0), LEFT (0, -0.9,
    /// 0), RIGHT (-1, 0.1, 0), and DOWN or any other direction keeps (0, 0.1, 0). Subclasses may
    /// override this.
    /// </summary>
    protected virtual Vector3 getBubblePos()
    {
        Vector3 pos = new Vector3(0, 0.1f, 0);
        if (LargeObstacle.Direction == BoardModel.Direction.NONE)
        {
            pos += new Vector3(-1, -1, 0);
        }
        else if (LargeObstacle.Direction == BoardModel.Direction.LEFT)
        {
            pos += new Vector3(0, -1, 0);
        }
        else if (LargeObstacle.Direction == BoardModel.Direction.RIGHT)
        {
            pos += new Vector3(-1, 0, 0);
        }
        else if (LargeObstacle.Direction == BoardModel.Direction.DOWN)
        {
            pos += new Vector3(0, 0, 0);
        }
        return pos;
    }
    private void bubblePopped()
    {
        if (BubbleObj != null)
        {
            Destroy(BubbleObj);
        }

    }
}
