using UnityEngine;

/// <summary>
/// A stationary cannon that counts down one tick per move and, at zero, covers the tiles around it
/// with ice. It takes Breaks hits to destroy.
/// </summary>
[System.Serializable]
public class CoverCannonModel : LayeredBlockModel
{
    public const int NUM_TICKS = 3;

    public int Ticks = NUM_TICKS;
    public LANVANIAEvent UpdateTicks = new LANVANIAEvent();
    public LANVANIAEvent FireEvent = new LANVANIAEvent();

    public CoverCannonModel()
    {
        Type = BlockTypes.COVERCANNON;
        TileLayer = TileModel.STATIONARY_LAYER;
        Swappable = false;
        Matchable = false;
        _pointValue = 1000;
    }

    public override bool IsStationary
    {
        get { return true; }
    }

    public void Tick()
    {
        Ticks--;
        UpdateTicks.Invoke();
    }

    /// <summary>
    /// Covers every active tile around the cannon and starts the count again.
    /// </summary>
    public void Fire()
    {
        TileModel[] around = MyTileModel != null ? MyTileModel.GetSurroundingTiles() : null;
        if (around != null)
        {
            for (int i = 0; i < around.Length; i++)
            {
                around[i].AddCoverFromCannon(1);
            }
        }
        Ticks = NUM_TICKS;
        FireEvent.Invoke();
    }

    /// <summary>
    /// A destroyed cannon leaves the board's list, so it fires no more.
    /// </summary>
    public override bool Break(float delay = 0f, bool ignoreEffect = false)
    {
        bool broken = base.Break(delay, ignoreEffect);
        if (broken && MyBoardModel != null && MyBoardModel.CoverCannonsOnBoard != null)
        {
            MyBoardModel.CoverCannonsOnBoard.Remove(this);
        }
        return broken;
    }

    public override BlockModel Copy()
    {
        return JsonUtility.FromJson<CoverCannonModel>(ToJson());
    }
}
