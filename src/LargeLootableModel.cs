/*
 * A large block that covers a 2x2 area and drops loot when broken, five items by default.
 */
using System;

[Serializable]
public class LargeLootableModel : LargeObstacleModel
{
	public const int DEFAULT_LOOT_COUNT = 5;

	public int LootCount;
	public LargeLootableModel()
	{
		Type = BlockTypes.LARGE_LOOT;
		if (LootCount == 0)
		{
			LootCount = DEFAULT_LOOT_COUNT;
		}
		_lootable = LootType.REWARD;
		_lootCount = LootCount;
        InitLocations();
    }
    
    protected override void InitLocations()
    {
        base.InitLocations();

        // Covers columns X..X+1 and rows Y..Y+1. For X 3 and Y 4, that adds (3,4), (3,5), (4,4)
        // and (4,5).
        for (int i = X; i <= X + 1; i++)
        {
            for (int j = Y; j <= Y + 1; j++)
            {
                AddLocation(i, j);
            }
        }
    }
    
	public override string ToString()
	{
		return "lavacake";
	}
	public override BlockModel Copy()
	{
		return UnityEngine.JsonUtility.FromJson<LargeLootableModel>(ToJson());
	}
}
