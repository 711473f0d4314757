/*
 * Runs endless mode as a loop of waves. Each wave turns a growing weight budget into a queue of
 * enemies. A coroutine chain spawns them at random spawn points away from the player, keeping at
 * most five alive. Kills lower the live count; when none are alive and the queue is empty, the
 * wave's stats are totaled and a clear is raised, while a second player death raises a failure.
 * The end screens call LoadNextWave, or the emergency repair restarts the same wave once per run;
 * both clear the board before StartWave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;

public class EndlessManager : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable; the finish screen reaches the manager through it.
    /// </summary>
    public static EndlessManager Instance;

    public int CurrentWave
    {
        get
        {
            return wave;
        }
    }

    public WaveStats CurrentWaveStats
    {
        get
        {
            return currentWaveStats;
        }
    }

    public WaveStats TotalWaveStats
    {
        get
        {
            return totalWaveStats;
        }
    }

    [System.Serializable]
    public class EndlessEnemy
    {
        public TankType Type;
        public int StartLevel;
        public int Weight = 1;
    }

    /// <summary>
    /// Per-wave figures are deltas worked out in FetchStats; the totals object sums them over the
    /// run.
    /// </summary>
    [System.Serializable]
    public class WaveStats
    {
        public int Kills;
        public int KillRewards;
        public int WaveRewardsSoft;
        public int WaveRewardsHard;
        public float ItemDropsSoft;
        public float ItemDropsHard;
    }

    private class EnemySpawnLocation
    {
        public Transform SpawnLocation;
        public TriggerObject TriggerObject;

        public EnemySpawnLocation(Transform _spawnLocation)
        {
            SpawnLocation = _spawnLocation;
        }
    }

    /// <summary>
    /// Radius of the trigger added to every spawn point; a point is used only while that trigger
    /// reports empty.
    /// </summary>
    private const float SPAWN_TRIGGER_RADIUS = 8;
    private const string ENEMY_SPAWNER_TAG = "VehicleTrigger";
    private const string ENEMY_DETECTION_TAG = "EnemyDetection";

    public EndlessEnemy[] Enemies;
    /// <summary>
    /// Queue of enemies still to spawn in this wave; SpawnEnemies always takes the front entry.
    /// </summary>
    private List<EndlessEnemy> timeline = new List<EndlessEnemy>();

    public Transform SpawnsParent;
    private EnemySpawnLocation[] enemySpawnLocations;

    [Header("Level Stats")]
    public float StartWeight;
    public float WeightIncreasePerLevel;
    public float ExponentialWeightIncrease;
    public int StatsIncreasePerLevel;

    private float curWeight;
    private float weightIncrease;

    [Header("Editor Testing")]
    public int TestWave;

    [Header("Resources")]
    public GameObject EnemyTankPrefab;
    public GameObject EnemyMechPrefab;

    private int wave;
    private int enemyCounter;
    private float statsModifier;
    private Player player;

    [Header("Special Spawns")]
    [Tooltip("A boss will spawn after every X waves")]
    public int BossSpawnInterval;
    /// <summary>
    /// Wave on which the next boss is queued; it starts at BossSpawnInterval and moves on by that
    /// interval at each boss wave.
    /// </summary>
    private int nextBossWave;
    /// <summary>
    /// Set when the emergency repair menu is offered and cleared only in Awake, so the offer comes
    /// once per run.
    /// </summary>
    private bool usedRevive;

    private WaveStats currentWaveStats;
    private WaveStats totalWaveStats;

    private void OnEnable()
    {
        Instance = this;

        //Register Events
        EventManager.OnEnemyKilled += new EventManager.GenericDelegate<Transform>(EventManager_OnEnemyKilled);
        EventManager.OnRegisterPlayer += new EventManager.GenericDelegate<Transform>(EventManager_OnRegisterPlayer);
        EventManager.OnPlayerKilled += new EventManager.Event(EventManager_OnPlayerKilled);
        EventManager.OnWaveClearAnimationFinished += new EventManager.Event(EventManager_OnWaveClearAnimationFinished);
        EventManager.OnWaveFailAnimationFinished += new EventManager.Event(EventManager_OnWaveFailAnimationFinished);
        EventManager.OnEmergencyRepairShip += new EventManager.Event(EventManager_OnEmergencyRepairShip);
    }

    private void OnDisable()
    {
        //Unregister Events
        EventManager.OnEnemyKilled -= new EventManager.GenericDelegate<Transform>(EventManager_OnEnemyKilled);
        EventManager.OnRegisterPlayer -= new EventManager.GenericDelegate<Transform>(EventManager_OnRegisterPlayer);
        EventManager.OnPlayerKilled -= new EventManager.Event(EventManager_OnPlayerKilled);
        EventManager.OnWaveClearAnimationFinished -= new EventManager.Event(EventManager_OnWaveClearAnimationFinished);
        EventManager.OnWaveFailAnimationFinished -= new EventManager.Event(EventManager_OnWaveFailAnimationFinished);
        EventManager.OnEmergencyRepairShip -= new EventManager.Event(EventManager_OnEmergencyRepairShip);
    }

    private void Awake()
    {
        curWeight = StartWeight;
        weightIncrease = WeightIncreasePerLevel;
        statsModifier = 1;

        // In the editor the run starts at wave TestWave, with NextWave's weight and stats growth
        // applied TestWave times.
        if (Application.isEditor)
        {
            wave = TestWave;

            for (int i = 0; i < wave; i++)
            {
                curWeight += weightIncrease;
                weightIncrease += ExponentialWeightIncrease;

                // Integer division: StatsIncreasePerLevel 10 adds 1/(100/10) = 0.1 per wave, but
                // 30 adds 1/3, about 0.333, not 0.3.
                statsModifier += (1f / (100 / StatsIncreasePerLevel));
            }
        }
        else
        {
            wave = 1;
        }

        enemyCounter = 0;
        nextBossWave = BossSpawnInterval;
        usedRevive = false;

        //Find all spawn locations
        enemySpawnLocations = new EnemySpawnLocation[SpawnsParent.childCount];
        // Each child of SpawnsParent becomes a spawn point with its own trigger on the
        // VehicleTrigger layer, which SpawnEnemies reads to skip occupied points.
        for (int i = 0; i < enemySpawnLocations.Length; i++)
        {
            enemySpawnLocations[i] = new EnemySpawnLocation(SpawnsParent.GetChild(i));
            enemySpawnLocations[i].TriggerObject = enemySpawnLocations[i].SpawnLocation.gameObject.AddComponent<TriggerObject>();
            enemySpawnLocations[i].TriggerObject.SetRadius(SPAWN_TRIGGER_RADIUS);
            enemySpawnLocations[i].TriggerObject.SetLayer(LayerMask.NameToLayer(ENEMY_SPAWNER_TAG));
        }

        // The run totals are created once here, while each StartWave creates fresh per-wave stats.
        totalWaveStats = new WaveStats();
    }

    private void Start()
    {
        StartWave();
    }

    private void EventManager_OnEmergencyRepairShip()
    {
        // Counts as the single revive. The wave restarts from a clean board with the wave number
        // unchanged; a boss wave, whose start already moved nextBossWave on, gets its boss again.
        EventManager.SpecialUsed(SpecialType.Repair, 1);
        if (wave + BossSpawnInterval == nextBossWave) nextBossWave = wave;

        WelbeVel.Singleton<LoadInScenes>.Instance.ReloadAnimationScenes();
        ResetPlayer();
        ResetProjectiles();
        ClearEnemies();
        StartWave();
    }

    private void EventManager_OnWaveClearAnimationFinished()
    {
        WelbeVel.UI.MenuManager.Instance.OpenMenu("WaveComplete", false, true);
    }

    private void EventManager_OnWaveFailAnimationFinished()
    {
        WelbeVel.UI.MenuManager.Instance.OpenMenu("EndofEndless",false, true);
    }

    /// <summary>
    /// The first death offers the emergency repair instead of ending the run; any later death fails
    /// the wave.
    /// </summary>
    private void EventManager_OnPlayerKilled()
    {
        if(!usedRevive)
        {
            WelbeVel.UI.MenuManager.Instance.OpenMenu("EmergencyRepair", false, true);
            usedRevive = true;
        }
        else
        {
            WaveFailed();
        }
    }

    /// <summary>
    /// Makes the same one-time offer as a player death, for callers that must know whether it was
    /// made; returns true when the menu opened.
    /// </summary>
    public bool CheckRevive()
    {
        if(!usedRevive)
        {
            WelbeVel.UI.MenuManager.Instance.OpenMenu("EmergencyRepair", false, true);
            usedRevive = true;

            return true;
        }

        return false;
    }

    private void EventManager_OnEnemyKilled(Transform enemy)
    {
        // Clamped so extra kill events never push the count below zero.
        enemyCounter = Mathf.Max(0, enemyCounter - 1);
        currentWaveStats.Kills++;

        if (enemyCounter <= 0 && timeline.Count == 0)
        {
            WaveFinished();
            return;
        }

        // The spawn chain stops only at 5 alive, so only the kill that frees the fifth place
        // starts it again.
        if (enemyCounter == 4)
        {
            StartCoroutine(SpawnEnemies());
        }
    }

    private void EventManager_OnRegisterPlayer(Transform playerTransform)
    {
        player = playerTransform.GetComponent<Player>();
    }

    public void LoadNextWave()
    {
        // Undoes the pause set by the finish screen, then clears the old board before the weight
        // and wave number move on and the next wave is built.
        Time.timeScale = 1;
        WelbeVel.Singleton<LoadInScenes>.Instance.ReloadAnimationScenes();
        ResetPlayer();
        ResetProjectiles();
        ClearEnemies();
        NextWave();
        StartWave();
    }

    public void NextWave()
    {
        // The budget's growth itself grows: start 10, increase 2 and exponential 0.5 give 12, 14.5
        // and 17.5 on successive waves.
        curWeight += weightIncrease;
        weightIncrease += ExponentialWeightIncrease;

        statsModifier += (1f / (100 / StatsIncreasePerLevel));
        wave++;
    }

    private void StartWave()
    {
        currentWaveStats = new WaveStats();

        timeline.Clear();
        // The budget is truncated to whole weight, so 14.5 spends 14.
        int curW = (int)curWeight;

        int startingIndex = GetHighestPossibleEnemy();
        int i = startingIndex;

        // Walks down from the strongest unlocked enemy, queueing each one that still fits. Past
        // index 0 it starts again from the top if Enemies[0] still fits, or else it stops, even if
        // some other enemy would fit. Example with weights 1, 2, 3 and budget 7: 3, 2 and 1 leave
        // 1; the restart skips 3 and 2, and the last 1 ends it, giving 3, 2, 1, 1.
        while (curW > 0)
        {
            if (Enemies[i].Weight <= curW)
            {
                timeline.Add(Enemies[i]);
                curW -= Enemies[i].Weight;
            }
            i--;

            if (i < 0)
            {
                if (Enemies[0].Weight <= curW)
                {
                    i = startingIndex;
                }
                else
                {
                    break;
                }
            }
        }

        //Spawn boss?
        if (wave == nextBossWave)
        {
            // The boss is the entry just past the strongest unlocked enemy, queued last so it
            // spawns after the rest. When no such entry exists no boss is added, yet nextBossWave
            // still moves on.
            nextBossWave += BossSpawnInterval;

            if (startingIndex + 1 < Enemies.Length)
            {
                timeline.Add(Enemies[startingIndex + 1]);
            }
        }

        // A chain left from the board before (repair or next wave) must not run beside the new one.
        StopAllCoroutines();
        StartCoroutine(SpawnEnemies());

        //Event
        EventManager.WaveStart(wave);
    }

    private IEnumerator SpawnEnemies()
    {
        // Every spawn attempt waits 5 seconds of scaled time, so nothing spawns while timeScale is
        // 0.
        yield return new WaitForSeconds(5f);

        if (enemyCounter < 5 && timeline.Count > 0)
        {
            Transform spawn = null;
            int rollCounter = 0;

            // Up to four random points are tried; if none fits, this round spawns nothing and the
            // chain below tries again.
            while (spawn == null && rollCounter < 4)
            {
                int index = Random.Range(0, enemySpawnLocations.Length);
                float lDistanceSqr = (enemySpawnLocations[index].SpawnLocation.position - player.transform.position).sqrMagnitude;

                // A point qualifies when its trigger is empty and its squared distance to the
                // player lies between 7500 and 5,000,000, about 87 to 2236 units.
                if (enemySpawnLocations[index].TriggerObject.IsEmpty && lDistanceSqr > 7500f && lDistanceSqr < 5000000f)
                {
                    spawn = enemySpawnLocations[index].SpawnLocation;
                }
                else
                {
                    rollCounter++;
                }
            }

            if (spawn != null)
            {
                // Types whose name contains Mech use the mech prefab; all others use the tank
                // prefab.
                if (timeline[0].Type.ToString().Contains("Mech"))
                {
                    GameObject go = Instantiate(EnemyMechPrefab, spawn.position, spawn.rotation, transform);
                    EndlessMechAI mechScript = go.GetComponent<EndlessMechAI>();
                    // Unparented right after creation, so the enemy does not stay under the
                    // manager.
                    mechScript.transform.SetParent(null);

                    // The flag is true once wave reaches StartLevel + 5; for example, StartLevel 3
                    // gets it from wave 8 on.
                    mechScript.SetEnemy(timeline[0].Type, statsModifier, timeline[0].StartLevel + 5 <= wave);
                }
                else
                {
                    GameObject go = Instantiate(EnemyTankPrefab, spawn.position, spawn.rotation, transform);
                    EndlessAI tankScript = go.GetComponent<EndlessAI>();
                    tankScript.transform.SetParent(null);

                    tankScript.SetEnemy(timeline[0].Type, statsModifier, timeline[0].StartLevel + 5 <= wave);
                }

                timeline.RemoveAt(0);
                enemyCounter++;
            }
        }

        // The chain continues while fewer than 5 enemies are alive and some are left to spawn. Once
        // it reaches 5, the kill that frees a place starts it again.
        if (enemyCounter < 5 && timeline.Count > 0)
        {
            StartCoroutine(SpawnEnemies());
        }
    }

    private void ClearEnemies()
    {
        // Only objects tagged Enemy are destroyed. The queue and live count are reset too, so a
        // chain still running finds nothing to spawn.
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

        for (int i = 0; i < enemies.Length; i++)
        {
            Destroy(enemies[i]);
        }

        timeline.Clear();
        enemyCounter = 0;
    }

    public void ResetPlayer()
    {
        // Needs a registered player and a PlayerSpawner in the scene; steering and throttle inputs
        // are zeroed as well.
        player.transform.position = FindObjectOfType<PlayerSpawner>().transform.position;
        player.ResetSpeed();
        player.ResetFlag();

        EventManager.UpdateSteeringInput(0f);
        EventManager.UpdateThrottleInput(0f);
    }

    private void ResetProjectiles()
    {
        Projectile[] projectiles = FindObjectsOfType<Projectile>();
        for (int i = 0; i < projectiles.Length; i++)
        {
            projectiles[i].DoSelfDestruct();
        }
    }

    private void WaveFinished()
    {
        Debug.Log("Finished!");
        FetchStats();
        EventManager.WaveClear(wave);
    }

    private void WaveFailed()
    {
        Debug.Log("Failed!");
        FetchStats();
        EventManager.WaveFailed(wave);
    }

    /// <summary>
    /// GameStats counters are treated as running totals, so this wave's share is the counter minus
    /// the run totals so far: 900 units destroyed with 600 already counted gives 300. The wave
    /// reward is 125 plus 25 per wave, so wave 3 pays 200 soft and 1 hard.
    /// </summary>
    private void FetchStats()
    {
        currentWaveStats.KillRewards = GameStats.Instance.UnitsDestroyed - totalWaveStats.KillRewards;
        currentWaveStats.ItemDropsSoft = GameStats.Instance.TotalPickedUpCash - totalWaveStats.ItemDropsSoft;
        currentWaveStats.ItemDropsHard = GameStats.Instance.TotalPickedUpGold - totalWaveStats.ItemDropsHard;
        currentWaveStats.WaveRewardsSoft = 125 + ((wave) * 25);
        currentWaveStats.WaveRewardsHard = 1;

        //Total
        totalWaveStats.Kills += currentWaveStats.Kills;
        // Totals are updated only after the deltas above, since those deltas subtract the totals
        // as they stood.
        totalWaveStats.KillRewards += currentWaveStats.KillRewards;
        totalWaveStats.WaveRewardsSoft += currentWaveStats.WaveRewardsSoft;
        totalWaveStats.WaveRewardsHard += currentWaveStats.WaveRewardsHard;
        totalWaveStats.ItemDropsSoft += currentWaveStats.ItemDropsSoft;
        totalWaveStats.ItemDropsHard += currentWaveStats.ItemDropsHard;
    }

    /// <summary>
    /// Scans from the end and returns the highest index already unlocked at this wave, or 0 when
    /// none is.
    /// </summary>
    private int GetHighestPossibleEnemy()
    {
        for (int i = Enemies.Length - 1; i > -1; i--)
        {
            if (Enemies[i].StartLevel <= wave)
            {
                return i;
            }
        }

        return 0;
    }

    public void GetWeightValues(out float startWeight, out float weightIncreasePerLevel, out float exponentialWeightIncrease)
    {
        startWeight = StartWeight;
        weightIncreasePerLevel = WeightIncreasePerLevel;
        exponentialWeightIncrease = ExponentialWeightIncrease;
    }
}
