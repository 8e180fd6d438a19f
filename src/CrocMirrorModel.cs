/*
 * Models a mirror crocodile obstacle that covers four cells in an L shape, turned by its
 * direction, and needs five breaks. InitLocations adds the cells from the instance's X, Y and
 * direction. GetLocationsForPos computes the same cells for any position without an instance, so
 * the two must be kept in step. ManagerType reports CROC, so it is grouped with plain crocodiles.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CrocMirrorModel : LargeObstacleModel
{
    public const int NUM_BREAKS = 5;

    /// <summary>
    /// Uses whatever direction the base constructor leaves; cells are added before Breaks is set.
    /// </summary>
    public CrocMirrorModel() : base()
    {
        Type = BlockTypes.CROCMIRROR;
        InitLocations();
        Breaks = NUM_BREAKS;
    }

	public CrocMirrorModel(int x, int y, BoardModel.Direction dir) : base(x, y)
	{
		Type = BlockTypes.CROCMIRROR;
        _direction = dir;
        InitLocations ();
        Breaks = NUM_BREAKS;
	}

    /// <summary>
    /// Reports CROC instead of its own type, so code that groups obstacles by manager type treats
    /// it as a croc.
    /// </summary>
    public override BlockTypes ManagerType()
    {
        return BlockTypes.CROC;
    }

    /// <summary>
    /// For UP at (4,5) the cells are (5,5), then (4,5), (4,4) and (4,3). Any direction that is not
    /// UP, RIGHT or LEFT takes the DOWN branch.
    /// </summary>
    protected override void InitLocations()
    {
        base.InitLocations();

        //default is yellow side up to the left. triangle is pointing right
        //all directions refernce from pointing to the left
        //THIS ONE IS UP
        if (Direction == BoardModel.Direction.UP)
        {
            AddLocation(X + 1, Y);
            for (int i = Y; i > Y - 3; i--)
            {
                AddLocation(X, i);
            }
        }
        else if (Direction == BoardModel.Direction.RIGHT)
        {
            AddLocation(X, Y - 1);
            for (int i = X; i > X - 3; i--)
            {
                AddLocation(i, Y);
            }

        }
        else if (Direction == BoardModel.Direction.LEFT)
        {
            AddLocation(X, Y + 1);
            for (int i = X; i < X + 3; i++)
            {
                AddLocation(i, Y);
            }
        }
        else
        {
            //DOWN
            AddLocation(X - 1, Y);
            for (int i = Y; i < Y + 3; i++)
            {
                AddLocation(X, i);
            }
        }
    }

    /// <summary>
    /// Same layout as InitLocations. For example, DOWN at (4,5) gives (3,5), (4,5), (4,6) and
    /// (4,7), with the side cell listed first.
    /// </summary>
    public static List<Vector2Int> GetLocationsForPos(Vector2Int pos, BoardModel.Direction dir)
    {
        List<Vector2Int> retValList = new List<Vector2Int>();
        //default is yellow side up to the left. triangle is pointing right
        //all directions refernce from pointing to the left
        if (dir == BoardModel.Direction.UP)
        {
            retValList.Add(new Vector2Int(pos.x + 1, pos.y)); 
            for (int i = pos.y; i > pos.y - 3; i--)
            {
                retValList.Add(new Vector2Int(pos.x, i));
            }
        }
        else if (dir == BoardModel.Direction.RIGHT)
        {
            retValList.Add(new Vector2Int(pos.x, pos.y - 1));
            for (int i = pos.x; i > pos.x - 3; i--)
            {
                retValList.Add(new Vector2Int(i, pos.y));
            }

        }
        else if (dir == BoardModel.Direction.LEFT)
        {
            retValList.Add(new Vector2Int(pos.x, pos.y + 1));
            for (int i = pos.x; i < pos.x + 3; i++)
            {
                retValList.Add(new Vector2Int(i, pos.y));
            }
        }
        else
        {
            //DOWN
            retValList.Add(new Vector2Int(pos.x - 1, pos.y));
            for (int i = pos.y; i < pos.y + 3; i++)
            {
                retValList.Add(new Vector2Int(pos.x, i));
            }
        }
        return retValList;
    }

    public override string ShortName()
    {
        return ToString();
    }

    /// <summary>
    /// Gives "crocmirror", the lowercased type name, with no color part.
    /// </summary>
    public override string ToString()
    {
        return Type.ToString().ToLower();
    }

    public override BlockModel Copy()
    {
        string json = ToJson();
        return JsonUtility.FromJson<CrocMirrorModel>(json);
    }
}
