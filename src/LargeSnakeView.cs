/*
 * Turns the hippo view into a large snake by supplying the snake model, the "lsnake" creature name
 * and placement rules for each direction. HippoView calls setPos and setRotation, and both read
 * the direction from the LargeObstacle property defined here.
 */
using UnityEngine;

public class LargeSnakeView : HippoView {

    public LargeSnakeModel MyLargeSnake;
    public override BlockModel Model
    {
        get { return MyLargeSnake; }
        // Assigning a model that is not a LargeSnakeModel leaves MyLargeSnake null.
        set { MyLargeSnake = value as LargeSnakeModel; }
    }

    protected override LayeredBlockModel LayeredBlock
    {
        get { return MyLargeSnake as LayeredBlockModel; }
    }

    protected override LargeObstacleModel LargeObstacle
    {
        get { return MyLargeSnake as LargeObstacleModel; }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        MyLargeSnake = bm as LargeSnakeModel;
        base.InitFromBlockModel(bm);
    }

    protected override string GetAnimalName()
    {
        return "lsnake";
    }

    /// <summary>
    /// Local offset is chosen by direction, for example LEFT puts the creature at (1, -0.5). Only
    /// the world z is then replaced with the given depth, so x and y keep that offset. For a
    /// direction outside the four listed, the local position stays as it was and only z changes.
    /// </summary>
    protected override void setPos(float z)
    {
        Transform mcTransform = MyCreature.transform;
        if (LargeObstacle.Direction == BoardModel.Direction.NONE)
        {
            mcTransform.localPosition = new Vector3(-.5f, -2f, 0);
        }
        else if (LargeObstacle.Direction == BoardModel.Direction.LEFT)
        {
            mcTransform.localPosition = new Vector3(1, -.5f, 0);
        }
        else if (LargeObstacle.Direction == BoardModel.Direction.RIGHT)
        {
            mcTransform.localPosition = new Vector3(-2, -.5f, 0);
        }
        else if (LargeObstacle.Direction == BoardModel.Direction.DOWN)
        {
            mcTransform.localPosition = new Vector3(-.5f, 1, 0);
        }
        mcTransform.position = new Vector3(mcTransform.position.x, mcTransform.position.y, z);
    }
  
    /// <summary>
    /// Every case first applies the fixed tilt Euler(90, 180, 0). It then spins about the world z
    /// axis by a per-direction angle: LEFT 0, DOWN 90, RIGHT 180, NONE 270. The right-hand
    /// quaternion acts first, which is why the tilt comes before the spin. Other directions leave
    /// the rotation unchanged.
    /// </summary>
    protected override void setRotation()
    {
        if(LargeObstacle.Direction == BoardModel.Direction.RIGHT)
        {
            MyCreature.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180)) * Quaternion.Euler(new Vector3(90, 180, 0));
        }
        else if(LargeObstacle.Direction == BoardModel.Direction.NONE)
        {
            MyCreature.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 270)) * Quaternion.Euler(new Vector3(90, 180, 0));
        }
        else if(LargeObstacle.Direction == BoardModel.Direction.DOWN)
        {
            MyCreature.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90)) * Quaternion.Euler(new Vector3(90, 180, 0));
        }
        else if(LargeObstacle.Direction == BoardModel.Direction.LEFT)
        {
            MyCreature.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0)) * Quaternion.Euler(new Vector3(90, 180, 0));
        }
    }
}
