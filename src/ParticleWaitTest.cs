using UnityEngine;
using System.Collections;
using PathologicalGames;

/// <summary>
/// Demo loop: repeatedly spawns a pooled particle system and despawns it to show that pooled
/// emitters still play.
/// </summary>
public class ParticleWaitTest : MonoBehaviour
{
	public string particlesPoolName;
	public ParticleSystem particleSystemPrefab;
	public float spawnInterval = 0.25f;

	IEnumerator Start()
	{
		var particlesPool = PoolManager.Pools[particlesPoolName];
		
		var prefab = particleSystemPrefab;
		var prefabPosition = particleSystemPrefab.transform.position;
		var prefabRot = particleSystemPrefab.transform.rotation;
		
		while (true)
		{
			// Wait until we spawn another
			yield return new WaitForSeconds(spawnInterval);
			
			// Spawn one and wait until it has finished emitting all of its particles
			var emitter = particlesPool.Spawn(prefab, prefabPosition, prefabRot);

			// Polls every 3 s until the emitter has no live particles left.
			while (emitter.IsAlive())
			{
				yield return new WaitForSeconds(3f);
			}
			
			// Spawn another and despawn immediately, but delayed to show that the 
			// particles are OK, even if the instance was gone when they were emitted.
			var inst = particlesPool.Spawn(prefab, prefabPosition, prefabRot);
			// Despawns 2 s later rather than at once, so the particles can be seen continuing
			// after the instance is returned.
			particlesPool.Despawn(inst.transform, 2f);
			
			// Wait and then spawn again to show everything is OK
			yield return new WaitForSeconds(2f);
			particlesPool.Spawn(prefab, prefabPosition, prefabRot);
		}
	}
}
