/*
 * Loops forever at 2-second steps: it instantiates the spawn pool prefab and destroys it by its
 * poolName through PoolManager, then instantiates it again and destroys every registered pool.
 */
using System.Collections;
using PathologicalGames;
using UnityEngine;

public class DeleteAndCreateInSameFrame : MonoBehaviour
{
    public SpawnPool poolPrefab;

    private void Start()
    {
        StartCoroutine(DoIt());
    }

    private IEnumerator DoIt()
    {
        while (true)
        {
            var pool = Instantiate(poolPrefab);
            yield return new WaitForSeconds(2f);
            PoolManager.Pools.Destroy(pool.poolName);

            pool = Instantiate(poolPrefab);
            yield return new WaitForSeconds(2f);
            // DestroyAll removes all pools in PoolManager, not just the one created here.
            PoolManager.Pools.DestroyAll();
        }
    }
}
