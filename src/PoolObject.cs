using UnityEngine;

/// <summary>
/// A board object that may come from the game piece pool: despawning gives it back to the pool,
/// kept under the game's resources as the board's shutdown keeps its pieces (so a board destroyed
/// while the level goes on, as an infinite path's, takes none of them), or destroys it when it was
/// not pooled.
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
            pool.Despawn(gameObject, GameResourceManager.instance.gameObject.transform);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
