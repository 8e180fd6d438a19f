/*
 * Models a container that sits on tile layer 11 and locks its tile. The lock is applied as soon as
 * a tile is assigned and released when a break reports the container broken. MyLockType decides
 * the lock mode for both calls, and subclasses can change it.
 */
using UnityEngine;

[System.Serializable]
public class ContainerModel : LayeredBlockModel
{
    public enum LockType
    {
        HIDDEN,
        NORMAL,
        EXPOSED
    }

    public ContainerModel() : base()
    {
        // Gives a container at least one break if the base constructor left Breaks at 0.
        if (Breaks == 0)
        {
            Breaks = 1;
        }
        TileLayer = 11;
        Color = BlockColors.NONE;
        Swappable = false;
        Matchable = false;
    }

    public override bool IsContainer
    {
        get
        {
            return true;
        }
    }
    public override bool AdjacentlyBreakable
    {
        get { return false; }
    }

    /// <summary>
    /// Passed to both Lock calls, so locking and unlocking use the same mode; this class uses
    /// NORMAL.
    /// </summary>
    public virtual LockType MyLockType
    {
        get { return LockType.NORMAL; }
    }

    public override TileModel MyTileModel
    {
        get
        {
            return _myTileModel;
        }
        // Setting a tile locks it immediately; assigning null only clears the link and calls no
        // Lock.
        set
        {
            _myTileModel = value;
            if (value != null)
            {
                value.Lock(true, MyLockType);
            }
        }
    }

    public override bool Break(float delay = 0f, bool ignoreEffect = false)
    {
        // Unlocks only when the base break reports the container broken and a tile is still
        // linked.
        if (base.Break(delay, ignoreEffect) && MyTileModel != null)
        {
            MyTileModel.Lock(false, MyLockType);
        }
        return Broken;
    }

	public override string ShortName()
	{
        return Type.ToString().ToLower();
	}

    public override BlockModel Copy()
    {
        string json = ToJson();
        return JsonUtility.FromJson<ContainerModel>(json);
    }
}
