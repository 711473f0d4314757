/*
 * Spawns the particle prefab at this object's position and rotation every spawnInterval seconds,
 * forever, from the pool whose name is in poolName.
 */
using System.Collections;
using PathologicalGames;
using UnityEngine;

public class ReallySimpleParticleSpawner : MonoBehaviour
{
    public string poolName;
    public ParticleSystem prefab;
    public float spawnInterval = 1;

    private void Start()
    {
        StartCoroutine(ParticleSpawner());
    }

    private IEnumerator ParticleSpawner()
    {
        while (true)
        {
            // The pool is looked up by name on every spawn, and nothing here despawns the
            // particles.
            PoolManager.Pools[poolName].Spawn(prefab, transform.position, transform.rotation);
            yield return new WaitForSeconds(spawnInterval);
        }
    }
}
