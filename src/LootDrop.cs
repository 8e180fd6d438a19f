/*
 * Holds one pending loot spawn: source tile and block, item count, a pool of BlockValuePair
 * entries, and a delay defaulting to zero.
 */
using UnityEngine;
using System.Collections.Generic;

public struct LootDrop
{
    public TileModel Origin;
    public int Count;
    public BlockModel Spawner;
    public List<BlockValuePair> LootPool;
    public float Delay;

    public LootDrop(TileModel origin, int count, BlockModel spawner, List<BlockValuePair> pool, float delay = 0.0f)
    {
        Origin = origin;
        Count = count;
        LootPool = pool;
        Spawner = spawner;
        Delay = delay;
    }
}
