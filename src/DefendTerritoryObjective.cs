/*
 * Runs a defend-the-territory objective: enemies spawn at free spawn points on a timer up to a
 * weight budget set by difficulty, and the mission fails if any territory trigger stays occupied
 * past EnemyOccupyTimelimit. Awake reads the difficulty, adds TriggerObject components to the
 * spawn and territory children, and publishes the target positions to a behavior tree global
 * variable. OnEnable then subscribes to trigger, kill and completion events, and Update drives the
 * occupation timer and spawning each frame. currentWeight holds the summed SpawnWeight of living
 * spawns, rising in SpawnEnemy and falling in OnEnemyKilled. After completion, spawning stops and
 * the enabled-objects condition is cleared once the weight falls to zero.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Collections;
using BehaviorDesigner.Runtime;

public class DefendTerritoryObjective : MonoBehaviour
{
    /// <summary>
    /// Seconds an enemy may hold the territory before the mission fails.
    /// </summary>
    public float EnemyOccupyTimelimit = 15.0f;

    public GameObject EnemyTankPrefab;
    public GameObject EnemyMechPrefab;
    /// <summary>
    /// SpawnEnemy writes TankType onto this prefab component before instantiating, so the new copy
    /// carries that type.
    /// </summary>
    private EnemyTankAI prefabAI;

    private const float SPAWN_TRIGGER_RADIUS = 8.0f;
    private const string ENEMY_SPAWNER_TAG = "VehicleTrigger";
    private const string ENEMY_DETECTION_TAG = "EnemyDetection";

    private float currentWeight;
    
    /// <summary>
    /// Harder difficulties get a shorter spawn interval and a larger weight budget: HARD spawns at
    /// most every 6 seconds, up to a total weight of 5.
    /// </summary>
    private const float SPAWN_RATE_EASY = 12.0f;
    private const float SPAWN_RATE_NORMAL = 10.0f;
    private const float SPAWN_RATE_HARD = 6.0f;

    private const int MAX_WEIGHT_EASY = 3;
    private const int MAX_WEIGHT_NORMAL = 4;
    private const int MAX_WEIGHT_HARD = 5;

    private float enemySpawnRate;
    /// <summary>
    /// Starts at 0, so the first spawn is gated only by Time.time itself reaching enemySpawnRate.
    /// </summary>
    private float lastSpawnTime;

    public Transform TerritoryTriggersParent;
    private TriggerObject[] territoryTriggers;

    public Transform SpawnLocationsParent;
    private List<SpawnedEnemyData> spawnedEnemyData = new List<SpawnedEnemyData>(0);
    private SpawnPoint[] spawnLocations;

    public Transform EnemyTargetPositionsParent;
    private List<Transform> enemyTargetPositions = new List<Transform>(0);

    private List<SpawnPoint> emptySpawnPoints; 

    [SerializeField]
    private EnemySpawnType[] EnemySpawns;

    /// <summary>
    /// Awake overwrites this value; if the difficulty matches none of the three cases, the
    /// inspector value stays and enemySpawnRate stays 0.
    /// </summary>
    public int MaxWeight;

    /// <summary>
    /// The all list gets one entry per enter event, repeats included, while the unique list holds
    /// each transform once; the HUD text counts the unique list.
    /// </summary>
    private List<Transform> allOccupyingEnemies = new List<Transform>(0);
    private List<Transform> uniqueOccupyingEnemies = new List<Transform>(0);

    private bool territoryOccupied;
    private float occupyStartTime;

    /// <summary>
    /// These English defaults are replaced in Start by localized strings.
    /// </summary>
    private string destroyText = "DESTROY";
    private string occupyingEnemiesText = "OCCUPYING ENEMIES";

    private bool active;
    private bool defendComplete;

    #region Generic 
    [System.Serializable]
    private class EnemySpawnType
    {
        public TankType EnemyTankType;
        public AIType aiType;
        public bool isMech;
        /// <summary>
        /// The weight is counted against MaxWeight while alive; with a weight of 0, an entry is
        /// only spawned alongside a heavier one of weight 0, which never happens, as UpdateSpawns
        /// explains.
        /// </summary>
        [Range(0, 4)]
        public int SpawnWeight = 1;
    }

    /// <summary>
    /// Keeps each spawn's weight so that a kill can give back exactly what that spawn used.
    /// </summary>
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

    private class SpawnPoint
    {
        public Transform SpawnLocation;
        public TriggerObject SpawnTrigger;

        public SpawnPoint(Transform _spawnLocation)
        {
            SpawnLocation = _spawnLocation;
        }
    }
    #endregion

    #region Unity Functions
    private void Awake()
    {
        // Difficulty is stored as an int, so each case casts the enum to match.
        switch (LoadInScenes.Instance.Difficulty)
        {
            case (int)GameDifficulty.EASY:
                enemySpawnRate = SPAWN_RATE_EASY;
                MaxWeight = MAX_WEIGHT_EASY;
                break;
            case (int)GameDifficulty.NORMAL:
                enemySpawnRate = SPAWN_RATE_NORMAL;
                MaxWeight = MAX_WEIGHT_NORMAL;
                break;
            case (int)GameDifficulty.HARD:
                enemySpawnRate = SPAWN_RATE_HARD;
                MaxWeight = MAX_WEIGHT_HARD;
                break;
        }
        prefabAI = EnemyTankPrefab.GetComponent<EnemyTankAI>();

        spawnLocations = new SpawnPoint[SpawnLocationsParent.childCount];
        for (int i = 0; i < spawnLocations.Length; i++)
        {
            spawnLocations[i] = new SpawnPoint(SpawnLocationsParent.GetChild(i));
            // Each spawn child gets a trigger of radius 8; SpawnEnemy picks only points whose
            // trigger IsEmpty.
            spawnLocations[i].SpawnTrigger = spawnLocations[i].SpawnLocation.gameObject.AddComponent<TriggerObject>();
            spawnLocations[i].SpawnTrigger.SetRadius(SPAWN_TRIGGER_RADIUS);
            spawnLocations[i].SpawnTrigger.SetLayer(LayerMask.NameToLayer(ENEMY_SPAWNER_TAG));
        }

        territoryTriggers = new TriggerObject[TerritoryTriggersParent.childCount];
        for (int i = 0; i < territoryTriggers.Length; i++)
        {
            territoryTriggers[i] = TerritoryTriggersParent.GetChild(i).gameObject.AddComponent<TriggerObject>();
            territoryTriggers[i].SetLayer(LayerMask.NameToLayer(ENEMY_DETECTION_TAG));
        }

        enemyTargetPositions = new List<Transform>(0);
        for (int i = 0; i < EnemyTargetPositionsParent.childCount; i++)
        {
            enemyTargetPositions.Add(EnemyTargetPositionsParent.GetChild(i));
        }
        // Explicit conversion to SharedTransformList so the list can be stored as the Behavior
        // Designer global "ObjectivePositions".
        GlobalVariables.Instance.SetVariable("ObjectivePositions", (SharedTransformList)enemyTargetPositions); 
        active = true;
    }

    private void OnEnable()
    {
        MissionEvents.OnObjectiveComplete += OnObjectiveComplete;
        // Reset on every enable, although spawnedEnemyData is kept, so enemies already alive still
        // refund their weight when killed.
        currentWeight = 0;
        EventManager.OnEnemyKilled += OnEnemyKilled;
        for (int i = 0; i < spawnLocations.Length; i++)
        {
            // A spawn point becoming empty prompts a spawn attempt, still subject to the timer and
            // weight gates.
            spawnLocations[i].SpawnTrigger.OnTriggerEmptyEvent += UpdateSpawns;
        }
        for (int i = 0; i < territoryTriggers.Length; i++)
        {
            territoryTriggers[i].OnTriggerEnterEvent += CheckTerritory;
            // CheckTerritory runs on both enter and empty so that occupation can start and end.
            territoryTriggers[i].OnTriggerEmptyEvent += CheckTerritory; 
            territoryTriggers[i].OnTransformEnterEvent += EnterTransform;
            territoryTriggers[i].OnTriggerExitEvent += ExitTrigger;
        }
       
        // Needs spawnLocations from Awake, which Unity runs before OnEnable on the same object.
        UpdateSpawns(); 
    }

    private void OnDisable()
    {
        MissionEvents.OnObjectiveComplete -= OnObjectiveComplete;
        EventManager.OnEnemyKilled -= OnEnemyKilled;
        for (int i = 0; i < spawnLocations.Length; i++)
        {
            spawnLocations[i].SpawnTrigger.OnTriggerEmptyEvent -= UpdateSpawns;
        }
        for (int i = 0; i < territoryTriggers.Length; i++)
        {
            territoryTriggers[i].OnTriggerEnterEvent -= CheckTerritory;
            territoryTriggers[i].OnTriggerEmptyEvent -= CheckTerritory;
            territoryTriggers[i].OnTransformEnterEvent -= EnterTransform;
            territoryTriggers[i].OnTriggerExitEvent -= ExitTrigger;
        }
    }

    private void Start()
    {
        destroyText = I2.Loc.ScriptLocalization.Get("Objectives/Destroy Text");
        occupyingEnemiesText = I2.Loc.ScriptLocalization.Get("Objectives/Occupying Enemies Text");
    }

    private void Update()
    {
        // active turns false after a failure, which stops both timer and spawning.
        if(active && !defendComplete)
        {
            UpdateTerritory();
            UpdateSpawns();
        }
    }
    #endregion

    #region Event Functions

    private void OnObjectiveComplete()
    {
        defendComplete = true;
        ExitTerritory();
        // With no enemies left, the condition is cleared after a 1-second real-time delay;
        // otherwise OnEnemyKilled clears it when the last weight is refunded.
        if(currentWeight == 0.0f)
        {
            DOVirtual.DelayedCall(1.0f, MissionEvents.ClearEnableGameObjectsCondition, true);
        }
    }

    private void OnEnemyKilled(Transform enemy)
    {
        //Find in spawnedEnemyData
        for (int i = 0; i < spawnedEnemyData.Count; i++)
        {
            // Transforms that this objective did not spawn are ignored.
            if (spawnedEnemyData[i].EnemyTransform == enemy)
            {
                currentWeight -= spawnedEnemyData[i].EnemyWeight;
                spawnedEnemyData.RemoveAt(i);

                // If the interval had already elapsed, the timer restarts at the kill. Normal:
                // spawn at 20, kill at 35, next spawn at 45 or later; a kill at 25 leaves it at
                // 30.
                if(Time.time - lastSpawnTime > enemySpawnRate)
                {
                    lastSpawnTime = Time.time;
                }

                if (defendComplete && currentWeight == 0.0f)
                {
                    MissionEvents.ClearEnableGameObjectsCondition();
                }
                return;
            }
        }
    }

    private void CheckTerritory()
    {
        if (defendComplete)
        {
            return; 
        }
        // The territory counts as occupied if any one trigger is non-empty.
        bool occupied = false;
        for (int i = 0; i < territoryTriggers.Length; i++)
        {
            if (!territoryTriggers[i].IsEmpty)
            {
                occupied = true;
            }
        }
        // Only a transition changes state, so further enemies entering do not reset
        // occupyStartTime.
        if (occupied && !territoryOccupied)
        {
            EnterTerritory();
        }
        else if (!occupied && territoryOccupied)
        {
            ExitTerritory();
        }
        UpdateTerritory();
    }

    private void EnterTerritory()
    {   
        occupyStartTime = Time.time; 
        territoryOccupied = true;
    }

    private void ExitTerritory()
    {
        EventManager.HideObjectiveTimeLimit();
        territoryOccupied = false;
    }

    private void UpdateTerritory()
    {
        if(defendComplete || !active)
        {
            return; 
        }

        if (territoryOccupied)
        {
            // With a limit of 15 and occupation from time 100, the mission fails after 115; at 106
            // the HUD shows 9 seconds left.
            if ((Time.time - occupyStartTime) > EnemyOccupyTimelimit)
            {
                MissionEvents.ExternalFailMission();
                active = false;
            }
            else
            {
                // Both numbers in the text come from the unique occupant count.
                EventManager.SetObjectiveTimeLimit(EnemyOccupyTimelimit, EnemyOccupyTimelimit - (Time.time - occupyStartTime), destroyText + " " + uniqueOccupyingEnemies.Count + "/" + uniqueOccupyingEnemies.Count + " " + occupyingEnemiesText);
            }
        }
    }

    private void UpdateSpawns()
    {
        // Stops when complete, when the budget is full, or while the interval since the last spawn
        // has not passed.
        if (defendComplete || currentWeight >= MaxWeight || Time.time - lastSpawnTime < enemySpawnRate)
        {
            return;
        }

        //Determine Highest Value of weights less than our max weight
        int tempBiggestSpawnTypeWeight = 0;
        List<int> enemyIndexes = new List<int>(0);
        bool anyOpenings = false;
        //Find Highest Weight Of Possible Spawns
        for (int i = 0; i < EnemySpawns.Length; i++)
        {
            if (tempBiggestSpawnTypeWeight == EnemySpawns[i].SpawnWeight && EnemySpawns[i].SpawnWeight <= (MaxWeight - currentWeight))
            {
                enemyIndexes.Add(i);
            }
            else if (tempBiggestSpawnTypeWeight < EnemySpawns[i].SpawnWeight && EnemySpawns[i].SpawnWeight <= (MaxWeight - currentWeight))
            {
                enemyIndexes = new List<int>(0);
                tempBiggestSpawnTypeWeight = EnemySpawns[i].SpawnWeight;
                enemyIndexes.Add(i);
                anyOpenings = true;
            }
        }
        if (anyOpenings)
        {
            if (SpawnEnemy(enemyIndexes))
            {
                // The repeat call stops at the timer gate, because SpawnEnemy has just set
                // lastSpawnTime, as long as enemySpawnRate is above 0.
                UpdateSpawns();
            }
        }
    }

    #endregion

    #region Spawn/Despawn

    private void EnterTransform(Transform enemy)
    {
        allOccupyingEnemies.Add(enemy);
        if (!uniqueOccupyingEnemies.Contains(enemy))
        {
            uniqueOccupyingEnemies.Add(enemy);
        }
    }

    /// <summary>
    /// Walks backward so that RemoveAt does not skip entries; destroyed transforms (Unity null) and
    /// dead ones are removed from both lists, duplicates included.
    /// </summary>
    private void ExitTrigger()
    {
        for (int i = uniqueOccupyingEnemies.Count - 1; i >= 0; i--)
        {
            if (uniqueOccupyingEnemies[i] == null)
            {
                allOccupyingEnemies.RemoveAll(x => uniqueOccupyingEnemies[i] == x);
                uniqueOccupyingEnemies.RemoveAt(i);
            }
            else
            {
                Health uniqueHealth = uniqueOccupyingEnemies[i].GetComponent<Health>();
                if (uniqueHealth != null && !uniqueHealth.IsAlive()) //would come to this if dead
                {
                    allOccupyingEnemies.RemoveAll(x => uniqueOccupyingEnemies[i] == x);
                    uniqueOccupyingEnemies.RemoveAt(i);
                }
            }
        }
    }

    private bool SpawnEnemy(List<int> enemyIndexes)
    {
        emptySpawnPoints = new List<SpawnPoint>();

        for (int i = 0; i < spawnLocations.Length; i++)
        {
            if (spawnLocations[i].SpawnTrigger.IsEmpty)
            {
                emptySpawnPoints.Add(spawnLocations[i]);
            }
        }
        if (emptySpawnPoints.Count == 0)
        {
            return false;
        }
        // The integer Random.Range excludes its maximum, so every index is valid.
        int tempRandomSpawnLocationIndex = UnityEngine.Random.Range(0, emptySpawnPoints.Count);
        int tempRandomEnemyIndex = enemyIndexes[UnityEngine.Random.Range(0, enemyIndexes.Count)];
        GameObject spawn;
        if (EnemySpawns[tempRandomEnemyIndex].isMech)
        {
            EnemyMechPrefab.GetComponent<EnemyMechAI>().TankType = EnemySpawns[tempRandomEnemyIndex].EnemyTankType;
            // Spawned as a child of the point to take its pose, then unparented so it keeps its
            // world position.
            spawn = GameObject.Instantiate(EnemyMechPrefab, emptySpawnPoints[tempRandomSpawnLocationIndex].SpawnLocation.position, emptySpawnPoints[tempRandomSpawnLocationIndex].SpawnLocation.rotation, emptySpawnPoints[tempRandomSpawnLocationIndex].SpawnLocation);
        }
        else
        {
            prefabAI.TankType = EnemySpawns[tempRandomEnemyIndex].EnemyTankType;

            spawn = GameObject.Instantiate(EnemyTankPrefab, emptySpawnPoints[tempRandomSpawnLocationIndex].SpawnLocation.position, emptySpawnPoints[tempRandomSpawnLocationIndex].SpawnLocation.rotation, emptySpawnPoints[tempRandomSpawnLocationIndex].SpawnLocation);
        }
        spawn.transform.SetParent(null); 
        spawnedEnemyData.Add(new SpawnedEnemyData(spawn.transform, EnemySpawns[tempRandomEnemyIndex].SpawnWeight));
        currentWeight += EnemySpawns[tempRandomEnemyIndex].SpawnWeight;
        // Marked occupied at once so the same point is not chosen before its trigger sees the new
        // enemy.
        emptySpawnPoints[tempRandomSpawnLocationIndex].SpawnTrigger.IsEmpty = false;

        //Set Enemy AI type
        spawn.GetComponent<SetAI>().aiType = EnemySpawns[tempRandomEnemyIndex].aiType;
        StartCoroutine(OverrideEnemySpeed(spawn));

        lastSpawnTime = Time.time;
        return true;
    }

    private IEnumerator OverrideEnemySpeed(GameObject spawn)
    {
        // Waits one frame so that the speed is applied after the new object's own initialization;
        // mechs are left alone.
        yield return null; 
        if(spawn.GetComponent<EnemyMechAI>() == null)
        {
            spawn.GetComponent<SetVehicleStats>().PassVehicleSpeed(0.0f);
        }
    }
    #endregion
}
