using UnityEngine;

/// <summary>
/// A board object that may come from the game piece pool: despawning gives it back to the pool,
/// or destroys it when it was not pooled.
/// </summary>
public class PoolObject : MonoBehaviour
{
    /// <summary>
    /// Called each time the pool hands the object out.
    /// </summary>
    public virtual void PoolSpawnInit()
    {
    }

    public virtual void DespawnBlock()
    {
        PrefabPoolManager pool = GameResourceManager.instance != null ? GameResourceManager.instance.GamePiecePool : null;
        if (pool != null && pool.IsSpawned(gameObject))
        {
            pool.Despawn(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
