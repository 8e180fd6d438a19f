using UnityEngine;

/// <summary>
/// A stationary loot generator buried under Breaks layers of dirt. Once dug out it stays on the
/// board and drops one reward loot a move until its Charges are spent.
/// </summary>
[System.Serializable]
public class GeneratorModel : LayeredBlockModel
{
    public const int DEFAULT_CHARGES = 3;

    public int Charges = DEFAULT_CHARGES;
    public bool IsActive = true;

    public GeneratorModel()
    {
        Type = BlockTypes.GENERATOR;
        TileLayer = TileModel.STATIONARY_LAYER;
        Swappable = false;
        Matchable = false;
        _pointValue = 500;
    }

    public override bool IsStationary
    {
        get { return true; }
    }

    /// <summary>
    /// Each hit clears one layer of dirt; the generator itself never breaks.
    /// </summary>
    public override bool Break(float delay = 0f, bool ignoreEffect = false)
    {
        if (Breakable && Breaks > 0)
        {
            Breaks--;
            if (MyBoardModel != null)
            {
                MyBoardModel.BreakBlockEvent(this, ignoreEffect, delay);
            }
            breakEvent(delay);
        }
        return false;
    }

    /// <summary>
    /// Queues one loot from the board's reward loots; true when it did.
    /// </summary>
    public bool DropLoot()
    {
        bool dropped = false;
        if (IsActive && Breaks == 0 && Charges > 0 && MyBoardModel != null && MyBoardModel.RewardLoots != null)
        {
            Charges--;
            MyBoardModel.DropLoot(X, Y, 1, this, true, MyBoardModel.RewardLoots);
            dropped = true;
        }
        return dropped;
    }

    public override BlockModel Copy()
    {
        return JsonUtility.FromJson<GeneratorModel>(ToJson());
    }
}
