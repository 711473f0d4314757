/*
 * Routes EventManager spawn and despawn requests for projectiles and ships into the "Projectiles"
 * and "Ships" pools of PoolManager. Handlers are attached in OnEnable and removed in OnDisable.
 * The pool references are fetched in Start, but each handler fetches a missing one itself, because
 * OnEnable runs before Start and an event can arrive first.
 */
using UnityEngine;
using PathologicalGames;

public class SpawnManager : MonoBehaviour
{
    private SpawnPool projectilePool;
    private SpawnPool ShipsPool;

    private void OnEnable()
    {
        EventManager.OnRequestSpawnProjectile += EventManager_OnRequestSpawnProjectile;
        EventManager.OnDespawnProjectile += EventManager_OnDespawnProjectile;
        EventManager.OnRequestEnemy += EventManager_OnRequestEnemy;
        EventManager.OnShipRecycle += EventManager_OnEnemyRecycle;
    }

    private void OnDisable()
    {
        EventManager.OnRequestSpawnProjectile -= EventManager_OnRequestSpawnProjectile;
        EventManager.OnDespawnProjectile -= EventManager_OnDespawnProjectile;
        EventManager.OnRequestEnemy -= EventManager_OnRequestEnemy;
        EventManager.OnShipRecycle -= EventManager_OnEnemyRecycle;
    }

    void Start()
    {
        projectilePool = PoolManager.Pools["Projectiles"];
        ShipsPool = PoolManager.Pools["Ships"];
    }

    /// <summary>
    /// Returns the spawned instance, so whoever raised the event receives the pooled copy rather
    /// than the prefab it passed in.
    /// </summary>
    private GameObject EventManager_OnRequestEnemy(GameObject item)
    {

        if (ShipsPool == null)
        {
            ShipsPool = PoolManager.Pools["Ships"];
        }

        return ShipsPool.Spawn(item).gameObject;
    }

    /// <summary>
    /// A null transform is ignored; otherwise the ship is moved under this object before it goes
    /// back to the pool.
    /// </summary>
    private void EventManager_OnEnemyRecycle(Transform item)
    {
        if(item == null)
        {
            return;
        }

        if (ShipsPool == null)
        {
            ShipsPool = PoolManager.Pools["Ships"];
        }

        if (ShipsPool != null)
        {
            item.SetParent(this.transform);
            ShipsPool.Despawn(item.transform);
        }
    }

    private GameObject EventManager_OnRequestSpawnProjectile(GameObject item)
    {
        if(projectilePool == null)
        {
            projectilePool = PoolManager.Pools["Projectiles"];
        }

        return projectilePool.Spawn(item).gameObject;
    }

    /// <summary>
    /// The IsSpawned check turns a repeated despawn, or a despawn for an object this pool never
    /// spawned, into a no-op.
    /// </summary>
    private void EventManager_OnDespawnProjectile(GameObject item)
    {
        if (projectilePool == null)
        {
            projectilePool = PoolManager.Pools["Projectiles"];
        }

        if (projectilePool != null && projectilePool.IsSpawned(item.transform))
        {
            projectilePool.Despawn(item.transform);
        }
    }
}
