/*
 * Spawns enemy tanks on a repeating timer, within a weight budget, and tracks them until they are
 * killed. Awake sets the interval and budget from the difficulty, gives each spawn point an
 * occupancy trigger, and publishes the target points as the global "ObjectivePositions". Each
 * SpawnTimer tick runs UpdateSpawner, which places an affordable enemy at a free point and starts
 * the next timer. OnEnemyKilled refunds the weight of tracked kills, and the clear condition fires
 * once the budget returns to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using WelbeVel;
using BehaviorDesigner.Runtime;
using System.Linq;

public class SpawnerObjective : MonoBehaviour
{
    [Header("Spawn Settings")]
    public float StartSpawningAfter = 5f;
    public bool SpawnNearPlayer = false;
    public bool SpawnOnLocation = true;
    public bool SpawnMultipleEnemys = false;
    public int SpawnMultipleAmount = 2;
    public bool CompleteObjectiveOnKillsMade = false;
    public int CompleteObjectiveKillAmount = 10;
    public bool TanksTargetPlayer = false;

    public float MinimalSpawnDistance = 75;
    public float MaximumSpawnDistance = 175;

    [Header("Spawn Outside camera settings")]
    public bool SpawnWithoutBeingSeen = false;

    [Header("Spawn Near Player Settings")]
    public SpawnAroundPlayer SnPlayer;

    [Header("Objects")]
    public GameObject EnemyTankPrefab;
    public Transform SpawnLocationsParent;
    public Transform EnemyTargetPositionsParent;

    [Header("Enemy Settings")]
    public int MaxWeight;
    [SerializeField]
    private EnemySpawnType[] EnemySpawns;

    [Header("Spawn Amount")]
    public float SpawnRateEasy = 14;
    public float SpawnRateNormal = 10;
    public float SpawnRateHard = 6;

    public int MaxWeightEasy = 10;
    public int MaxWeightNormal = 15;
    public int MaxWeightHard = 20;

    private SpawnLocation[] spawnLocations;
    private Vector3 lastSpawnPos;
    private float enemySpawnRate;
    private EnemyTankAI prefabAI;
    /// <summary>
    /// Sum of SpawnWeight for the tracked living enemies. The weights are ints, so adding and
    /// subtracting them brings this float back to exactly 0 once all are gone.
    /// </summary>
    private float currentWeight;
    private float lastSpawnTime;
    /// <summary>
    /// Counts successful spawns, so the zero-weight completion check in Update cannot fire before
    /// the first enemy appears.
    /// </summary>
    private int HasSpawnedAmount;
    private int killCount;
    private bool notEnoughSpawns;

    private List<SpawnedEnemyData> spawnedEnemyData = new List<SpawnedEnemyData>(0);
    private List<Transform> enemyTargetPositions = new List<Transform>(0);

    private const float SPAWN_TRIGGER_RADIUS = 8f;
    private const string ENEMY_SPAWNER_TAG = "VehicleTrigger";

    private Transform player;
    private List<int> locationOrder = new List<int>();
    private List<int> remainingLocations = new List<int>();
    /// <summary>
    /// This is compared with a squared distance, so locations within about 264.6 units (the square
    /// root of 70000) of the player count as near.
    /// </summary>
    private const float SPAWN_DISTANCE = 70000f;

    private void Awake()
    {
        // Each difficulty sets both the delay between spawn attempts and the weight budget.
        switch (LoadInScenes.Instance.Difficulty)
        {
            case Difficulty.Easy:
                enemySpawnRate = SpawnRateEasy;
                MaxWeight = MaxWeightEasy;
                break;
            case Difficulty.Normal:
                enemySpawnRate = SpawnRateNormal;
                MaxWeight = MaxWeightNormal;
                break;
            case Difficulty.Hard:
                enemySpawnRate = SpawnRateHard;
                MaxWeight = MaxWeightHard;
                break;
        }

        prefabAI = EnemyTankPrefab.GetComponent<EnemyTankAI>();

        spawnLocations = new SpawnLocation[SpawnLocationsParent.childCount];
        for (int i = 0; i < spawnLocations.Length; i++)
        {
            spawnLocations[i] = new SpawnLocation(SpawnLocationsParent.GetChild(i));

            // Each spawn point gets a TriggerObject of radius 8 on the "VehicleTrigger" layer;
            // SpawnEnemy reads its IsEmpty to skip occupied points.
            spawnLocations[i].Trigger = spawnLocations[i].Transform.gameObject.AddComponent<TriggerObject>();
            spawnLocations[i].Trigger.SetRadius(SPAWN_TRIGGER_RADIUS);
            spawnLocations[i].Trigger.SetLayer(LayerMask.NameToLayer(ENEMY_SPAWNER_TAG));
        }

        enemyTargetPositions = new List<Transform>(0);
        for (int i = 0; i < EnemyTargetPositionsParent.childCount; i++)
        {
            enemyTargetPositions.Add(EnemyTargetPositionsParent.GetChild(i));
        }

        // Publishes the target points as a Behavior Designer global; GetTargetPlayer can later
        // replace them with the player.
        GlobalVariables.Instance.SetVariable("ObjectivePositions", (SharedTransformList)enemyTargetPositions);

    }

    private void OnEnable()
    {
        // Any objective-complete mission event also runs OnObjectiveComplete, which still acts
        // only when no weight remains.
        MissionEvents.OnObjectiveComplete += OnObjectiveComplete;
        EventManager.OnEnemyKilled += OnEnemyKilled;
    }

    private void OnDisable()
    {
        MissionEvents.OnObjectiveComplete -= OnObjectiveComplete;
        EventManager.OnEnemyKilled -= OnEnemyKilled;
    }

    private void Start()
    {        
        // Starts the spawn loop: the first attempt comes StartSpawningAfter seconds in, and later
        // attempts come every enemySpawnRate seconds.
        StartCoroutine(SpawnTimer(StartSpawningAfter));        
    }

    private void Update()
    {
        if(TanksTargetPlayer)
        {
            // This lookup is retried every frame until the "Player" global exists.
            GetTargetPlayer();
        }
        // The zero-weight clause counts only once something has spawned and every spawn is gone.
        if ((currentWeight == 0 && HasSpawnedAmount > 0 && CompleteObjectiveOnKillsMade) || (CompleteObjectiveOnKillsMade && killCount == CompleteObjectiveKillAmount))
        {
            // Both clauses need CompleteObjectiveOnKillsMade. With a kill target of 10 and 3
            // weight still alive, the call does nothing until the weight reaches 0, and it repeats
            // on every frame the condition holds.
            OnObjectiveComplete();
        }
    }

    private void GetTargetPlayer()
    {
        if(enemyTargetPositions.Count > 0)
        {
            // The list is emptied before the lookup, so if the player is missing,
            // enemyTargetPositions stays empty until a later frame finds the player.
            enemyTargetPositions.Clear();
        }

        SharedVariable playerVariable = GlobalVariables.Instance.GetVariable("Player");

        if(playerVariable != null)
        {
            GameObject playerObject = (GameObject)playerVariable.GetValue();
            enemyTargetPositions.Add(playerObject.transform);

            GlobalVariables.Instance.SetVariable("ObjectivePositions", (SharedTransformList)enemyTargetPositions);
            TanksTargetPlayer = false;
            player = playerObject.transform;
        }
        else
        {
            player = null;
        }
    }

    private void UpdateSpawner()
    {
        int index = GetEnemySpawnIndex();
        if(index != -1)
        {
            EnemySpawnType spawnType = EnemySpawns[index];
            SpawnEnemy(spawnType.EnemyTankType, spawnType.aiType, spawnType.SpawnWeight);
        }

        // The next timer starts even when nothing could spawn, so the loop keeps retrying at
        // enemySpawnRate.
        StartCoroutine(SpawnTimer(enemySpawnRate));
    }

    private int GetEnemySpawnIndex()
    {
        // Only types whose SpawnWeight fits the remaining budget are candidates. For example,
        // MaxWeight 15 with 13 in use leaves 2, so types of weight 3 and 4 are skipped. One index
        // is drawn uniformly from the rest, or -1 is returned when none fit.
        float remainingWeight = MaxWeight - currentWeight;

        List<int> spawnChances = new List<int>(0);
        for (int i = 0; i < EnemySpawns.Length; i++)
        {           
            if (EnemySpawns[i].SpawnWeight <= remainingWeight)
            {
                spawnChances.Add(i);
            }
        }

        return spawnChances.Count == 0 ? -1 : spawnChances[Random.Range(0, spawnChances.Count)];
    }
   
    /// <summary>
    /// Each run waits, spawns once and starts a fresh SpawnTimer through UpdateSpawner, so a single
    /// timer chain runs at a time.
    /// </summary>
    IEnumerator SpawnTimer(float time)
    {
        yield return new WaitForSeconds(time);

        UpdateSpawner();
    }

    private void GetRandomSpawnLocationOrder()
    {
        locationOrder.Clear();
        locationOrder.Capacity = spawnLocations.Length;
        remainingLocations.Clear();

        // Splits location indices into those near the player and the rest; with no player, all of
        // them go into locationOrder.
        for (int i = 0; i < spawnLocations.Length; i++)
        {
            if (player != null)
            {
                if (Vector3.SqrMagnitude(spawnLocations[i].Transform.position - player.position) < SPAWN_DISTANCE)
                {
                    locationOrder.Add(i);
                }
                else
                {
                    remainingLocations.Add(i);
                }
            }
            else
            {
                locationOrder.Add(i);
            }
        }

        // Sorting on a random key per element shuffles both lists, because OrderBy computes each
        // key only once.
        locationOrder = locationOrder.OrderBy(a => Random.Range(0, int.MaxValue)).ToList();
        remainingLocations = remainingLocations.OrderBy(a => Random.Range(0, int.MaxValue)).ToList();
    }

    private void SpawnEnemy(TankType type, AIType ai, int weight)
    {
        // Tries the shuffled near locations first and falls back to the far ones. If every trigger
        // is occupied, nothing spawns and no weight is added.
        GetRandomSpawnLocationOrder();
        int spawnLocationIndex = -1;

        int count = locationOrder.Count;
        for (int i = 0; i < count; i++)
        {
            if (spawnLocations[locationOrder[i]].Trigger.IsEmpty)
            {
                spawnLocationIndex = locationOrder[i];
                break;
            }
        }

        if(spawnLocationIndex == -1)
        {
            count = remainingLocations.Count;

            for (int i = 0; i < count; i++)
            {
                if (spawnLocations[remainingLocations[i]].Trigger.IsEmpty)
                {
                    spawnLocationIndex = remainingLocations[i];
                    break;
                }
            }
        }       

        if (spawnLocationIndex != -1)
        {
            // The type and AI settings are written onto the prefab object itself, and Instantiate
            // copies them into the clone, which is then detached to the scene root.
            GameObject enemy = EnemyTankPrefab;
            enemy.GetComponent<EnemyTankAI>().TankType = type;
            enemy.GetComponent<SetAI>().aiType = ai;
            enemy.GetComponent<SetAI>().GetPosFromGlobalVar = true;
            enemy = Instantiate(enemy, spawnLocations[spawnLocationIndex].Transform.position, Quaternion.identity, this.transform);
            enemy.transform.SetParent(null);

            HasSpawnedAmount++;
            currentWeight += weight;
            // The weight is stored per enemy so that OnEnemyKilled can refund exactly what this
            // spawn cost.
            spawnedEnemyData.Add(new SpawnedEnemyData(enemy.transform, weight));      
        }        
    }

    private void OnObjectiveComplete()
    {
        // Acts only when no tracked weight remains, and clears the condition after a one-second
        // DOTween delay.
        if (currentWeight == 0)
        {
            DOVirtual.DelayedCall(1f, MissionEvents.ClearEnableGameObjectsCondition);
        }
    }

    [System.Serializable]
    public class SpawnAroundPlayer
    {
        public float SpawnNearPlayerMin;
        public float SpawnNearPlayerMax;

        public bool SpawnForwardAndBackward;
        public bool SpawnLeftAndRight;
    }
    
    [System.Serializable]
    private class EnemySpawnType
    {
        public TankType EnemyTankType;
        public AIType aiType;

        /// <summary>
        /// Cost charged against MaxWeight when this type spawns; the Inspector limits it to 1
        /// through 4.
        /// </summary>
        [Range(1, 4)]
        public int SpawnWeight = 1;
    }
    
    private void OnEnemyKilled(Transform enemy)
    {
        //check for enemy tracked within this spawner
        int index = 0;
        bool found = false;
        // Linear search; kills of enemies that this spawner does not track are ignored.
        while (!found && index < spawnedEnemyData.Count)
        {
            if (spawnedEnemyData[index].EnemyTransform == enemy)
            {
                found = true;
            }
            else
            {
                index++;
            }
        }

        if(!found)
        {
            return;
        }

        currentWeight -= spawnedEnemyData[index].EnemyWeight;
        spawnedEnemyData.RemoveAt(index);
        killCount++;

        if (Time.time - lastSpawnTime > enemySpawnRate)
        {
            lastSpawnTime = Time.time;
           
        }

        if (currentWeight == 0 && CompleteObjectiveOnKillsMade)
        {
            // Here the condition is cleared at once, unlike the delayed call in
            // OnObjectiveComplete.
            MissionEvents.ClearEnableGameObjectsCondition();
        }
    }
    
    private class SpawnLocation
    {
        public Transform Transform;
        public TriggerObject Trigger; // This is a collider so we don't spawn at an occupied spawn point   

        public SpawnLocation(Transform _spawnLocation)
        {
            Transform = _spawnLocation;
        }
    }

    private class SpawnedEnemyData
    {
        public Transform EnemyTransform;   
        public int EnemyWeight;

        public SpawnedEnemyData(Transform _enemyTransform, int _enemyWeight)
        {
            EnemyTransform = _enemyTransform;
            EnemyWeight = _enemyWeight;
        }
    }
}
