// Stand-in for the PoolManager asset (PathologicalGames): named spawn pools that reuse despawned
// instances (inactive, parented under the pool) and instantiate new ones when none is free, sending
// OnSpawned/OnDespawned to the instances; PoolManager.Pools finds, destroys and watches pools by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        /// <summary>Every pool that is awake, by its poolName.</summary>
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public sealed class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();
        readonly Dictionary<string, Action<SpawnPool>> onCreated = new Dictionary<string, Action<SpawnPool>>();

        internal SpawnPoolsDict()
        {
            EngineLoop.OnReset(() => { pools.Clear(); onCreated.Clear(); });
        }

        /// <summary>The pool named poolName; throws when there is none.</summary>
        public SpawnPool this[string poolName]
        {
            get
            {
                if (pools.TryGetValue(poolName, out var pool) && pool != null) return pool;
                throw new KeyNotFoundException("A SpawnPool named \"" + poolName + "\" is not in PoolManager.Pools.");
            }
        }

        /// <summary>Runs createdDelegate each time a pool named poolName is created.</summary>
        public void AddOnCreatedDelegate(string poolName, Action<SpawnPool> createdDelegate)
        {
            onCreated.TryGetValue(poolName, out var existing);
            onCreated[poolName] = existing + createdDelegate;
        }

        /// <summary>Removes the pool named poolName and destroys its GameObject with its instances.</summary>
        public bool Destroy(string poolName)
        {
            if (!pools.TryGetValue(poolName, out var pool))
            {
                Debug.LogError("PoolManager: no pool named \"" + poolName + "\" to destroy.");
                return false;
            }
            pools.Remove(poolName);
            if (pool != null) UnityEngine.Object.Destroy(pool.gameObject);
            return true;
        }

        /// <summary>Removes and destroys every pool.</summary>
        public void DestroyAll()
        {
            foreach (var pool in pools.Values.ToArray())
                if (pool != null) UnityEngine.Object.Destroy(pool.gameObject);
            pools.Clear();
        }

        internal void Add(SpawnPool pool)
        {
            if (pools.TryGetValue(pool.poolName, out var existing) && existing != null && !ReferenceEquals(existing, pool))
            {
                Debug.LogError("PoolManager: a pool named \"" + pool.poolName + "\" already exists; this one is not added.");
                return;
            }
            pools[pool.poolName] = pool;
            if (onCreated.TryGetValue(pool.poolName, out var created) && created != null) created(pool);
        }

        internal void Remove(SpawnPool pool)
        {
            if (pool.poolName != null && pools.TryGetValue(pool.poolName, out var existing) && ReferenceEquals(existing, pool))
                pools.Remove(pool.poolName);
        }
    }

    /// <summary>A pool of instances of prefabs, registered in PoolManager.Pools under poolName while it lives.</summary>
    public class SpawnPool : MonoBehaviour
    {
        /// <summary>The name the pool is found by; the GameObject's name when left empty.</summary>
        public string poolName = "";

        // Per prefab: the instances out in the game and those waiting (inactive) for reuse.
        readonly Dictionary<Transform, List<Transform>> spawnedByPrefab = new Dictionary<Transform, List<Transform>>();
        readonly Dictionary<Transform, List<Transform>> despawnedByPrefab = new Dictionary<Transform, List<Transform>>();
        readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        // How many times each instance was spawned, so a delayed despawn skips a later spawn of it.
        readonly Dictionary<Transform, int> spawnCount = new Dictionary<Transform, int>();

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name.Replace("(Clone)", "");
            PoolManager.Pools.Add(this);
        }

        void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
        }

        public Transform Spawn(GameObject prefab)
        {
            return Spawn(prefab.transform);
        }

        /// <summary>Spawns at the prefab's own position and rotation.</summary>
        public Transform Spawn(Transform prefab)
        {
            return Spawn(prefab, prefab.position, prefab.rotation);
        }

        /// <summary>Reuses a despawned instance of prefab or instantiates one, places it, activates it and sends it OnSpawned(this).</summary>
        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            if (prefab == null) throw new ArgumentNullException(nameof(prefab));
            Transform inst = null;
            if (despawnedByPrefab.TryGetValue(prefab, out var waiting))
            {
                waiting.RemoveAll(t => t == null);
                if (waiting.Count > 0)
                {
                    inst = waiting[0];
                    waiting.RemoveAt(0);
                }
            }
            if (inst != null)
            {
                inst.SetParent(transform);
                inst.position = pos;
                inst.rotation = rot;
                inst.gameObject.SetActive(true);
            }
            else
            {
                var go = (GameObject)Instantiate(prefab.gameObject, pos, rot);
                inst = go.transform;
                inst.SetParent(transform);
                if (!go.activeSelf) go.SetActive(true);
                prefabOf[inst] = prefab;
            }
            if (!spawnedByPrefab.TryGetValue(prefab, out var spawned)) spawnedByPrefab[prefab] = spawned = new List<Transform>();
            spawned.Add(inst);
            spawnCount.TryGetValue(inst, out int count);
            spawnCount[inst] = count + 1;
            inst.gameObject.SendMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
            return inst;
        }

        public AudioSource Spawn(AudioSource prefab)
        {
            return Spawn(prefab, prefab.transform.position, prefab.transform.rotation);
        }

        /// <summary>Spawns the source's object, plays it and despawns it once it has stopped playing.</summary>
        public AudioSource Spawn(AudioSource prefab, Vector3 pos, Quaternion rot)
        {
            Transform inst = Spawn(prefab.transform, pos, rot);
            var source = inst.GetComponent<AudioSource>();
            source.Play();
            StartCoroutine(DespawnWhenDone(inst, spawnCount[inst], () => source == null || !source.isPlaying));
            return source;
        }

        /// <summary>Spawns the particle system's object, plays it and despawns it once no particle is left alive.</summary>
        public ParticleSystem Spawn(ParticleSystem prefab, Vector3 pos, Quaternion rot)
        {
            Transform inst = Spawn(prefab.transform, pos, rot);
            var system = inst.GetComponent<ParticleSystem>();
            system.Play(true);
            StartCoroutine(DespawnWhenDone(inst, spawnCount[inst], () => system == null || !system.IsAlive(true)));
            return system;
        }

        // Checks each frame from the next one; stops watching when the instance is despawned meanwhile.
        IEnumerator DespawnWhenDone(Transform instance, int spawn, Func<bool> done)
        {
            yield return null;
            while (StillSpawned(instance, spawn) && !done()) yield return null;
            if (StillSpawned(instance, spawn)) Despawn(instance);
        }

        bool StillSpawned(Transform instance, int spawn)
        {
            return IsSpawned(instance) && spawnCount[instance] == spawn;
        }

        /// <summary>True while instance is out of this pool (spawned and not yet despawned).</summary>
        public bool IsSpawned(Transform instance)
        {
            if (instance == null || !prefabOf.TryGetValue(instance, out var prefab)) return false;
            return spawnedByPrefab.TryGetValue(prefab, out var spawned) && spawned.Contains(instance);
        }

        /// <summary>Sends OnDespawned(this), deactivates the instance and keeps it under the pool for reuse.</summary>
        public void Despawn(Transform instance)
        {
            if (!IsSpawned(instance))
            {
                Debug.LogError("SpawnPool " + poolName + ": " + (instance == null ? "null" : instance.name) + " was not spawned by this pool.");
                return;
            }
            Transform prefab = prefabOf[instance];
            spawnedByPrefab[prefab].Remove(instance);
            if (!despawnedByPrefab.TryGetValue(prefab, out var waiting)) despawnedByPrefab[prefab] = waiting = new List<Transform>();
            waiting.Add(instance);
            instance.gameObject.SendMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
            instance.gameObject.SetActive(false);
            instance.SetParent(transform);
        }

        /// <summary>Despawns the instance after seconds (of scaled time), if it is still spawned then.</summary>
        public void Despawn(Transform instance, float seconds)
        {
            if (!IsSpawned(instance))
            {
                Despawn(instance);
                return;
            }
            StartCoroutine(DespawnLater(instance, spawnCount[instance], seconds));
        }

        IEnumerator DespawnLater(Transform instance, int spawn, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            if (StillSpawned(instance, spawn)) Despawn(instance);
        }
    }
}
