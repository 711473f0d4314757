/*
 * Tests of the Endless mode run inside a simulated engine loop. A fresh Battle per test builds the
 * shared prefabs and the database, and EndlessScene builds the mode's manager, spawn points,
 * player, banners and result menus. Each test then advances time, kills enemies through their
 * Health, clicks buttons, and checks waves, rewards, menus and currency. EndlessScene must run
 * before ClearWaveOne or any click, since those read the fields it fills. Most tests set up
 * Essentials before the scene; the first test instead loads both through registered scenes.
 */
using System;
using System.Linq;
using System.Reflection;
using EVP;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelbeVel.Audio;
using WelbeVel.UI;
using Xunit;
using static TestHost;

// The parts every battle scene shares: account, database (player tank "US_Sherman" with one
// controllable gun and armor 80, enemy tanks of 100 health worth 20 each) and the player prefab.
// Prefabs are active objects under an inactive holder that survives scene loads.
class Battle
{
    public readonly Transform Assets;
    public readonly GameObject PlayerPrefab;

    public Battle()
    {
        var holder = new GameObject("Assets");
        holder.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(holder);
        Assets = holder.transform;

        var data = ScriptableObject.CreateInstance<PlayerShipData>();
        data.name = "ShermanData";
        data.ArmorLvlMin = data.ArmorLvlMax = 0.75f;
        data.GunModifiers = new GunSlotTypeModifier[0];
        var model = Prefab("ShermanModel", typeof(ShipObject));
        // The mount child is named after the same SlotType that the gun slot below is given.
        Child(model.transform, "MainGunsA1");
        var ship = model.GetComponent<ShipObject>();
        ship.ShipData = data;
        // The upgrade gun name equals the data's name and the gun ID that Essentials puts in the
        // database.
        ship.GunSlots.Add(new GunSlot { SlotType = SlotType.MainGunsA1, Controllable = true, UpgradeGunNames = { "ShermanData" } });
        // The player's entry comes first, then one entry per listed enemy type, each built by
        // EnemyTank.
        Tanks = new[] { new Database.Tank { ID = "US_Sherman", TankType = TankType.US_Sherman, Prefab = model } }
            .Concat(new[] { TankType.UK_Cromwell, TankType.DE_PanzerIV }.Select(EnemyTank)).ToArray();
        Gun = Prefab("Gun", typeof(Gun));

        PlayerPrefab = Prefab("Player", typeof(Rigidbody), typeof(SetVehicleStats), typeof(PlayerHealth), typeof(Player));
        PlayerPrefab.tag = "Player";
        // With gravity off and no ground in the scene, the player body stays where it is placed,
        // and the next-wave test compares its position to the origin exactly.
        PlayerPrefab.GetComponent<Rigidbody>().useGravity = false;
    }

    /// <summary>
    /// Built once in the constructor and added to every Database that Essentials makes, so loaded
    /// scenes share these prefab objects.
    /// </summary>
    readonly Database.Tank[] Tanks;
    readonly GameObject Gun;

    /// <summary>
    /// Each enemy type gets its own model named after the type, with 100 health and a reward of 20.
    /// Three wave-one kills give the 60 kill rewards the first test expects, and five kills give
    /// the 100 of the run totals.
    /// </summary>
    Database.Tank EnemyTank(TankType type)
    {
        var data = ScriptableObject.CreateInstance<EnemyShipData>();
        data.DestructionReward = 20;
        data.Health = 100;
        var model = Prefab(type + "Model", typeof(ShipObject));
        model.GetComponent<ShipObject>().EnemyData = data;
        return new Database.Tank { ID = type.ToString(), TankType = type, Prefab = model };
    }

    /// <summary>
    /// Every prefab hangs under the holder, so it sits in an inactive hierarchy while copies made
    /// from it run.
    /// </summary>
    public GameObject Prefab(string name, params Type[] components) { return Child(Assets, name, components); }

    // What each battle scene holds besides its own objects: stats first (its kill handler runs
    // before the others), then audio, account and database.
    public void Essentials()
    {
        MakeUi<GameStats>();
        MakeUi<AudioManager>();
        MakeUi<Account>();
        // The gun entry's ID is the upgrade gun name of the player's slot. One blank commander and
        // one FlakCannon projectile with blank data fill the other lists.
        MakeUi<Database>(d =>
        {
            d.Tanks.AddRange(Tanks);
            d.Commanders.Add(ScriptableObject.CreateInstance<CommanderDataObject>());
            d.Guns.Add(new Database.Gun { ID = "ShermanData", Prefab = Gun });
            d.Projectiles.Add(new Database.Projectile { Type = ProjectileType.FlakCannon, ProjectileData = ScriptableObject.CreateInstance<ProjectileData>() });
        });
    }
}

public class EndlessTests : TestHost
{
    readonly Battle battle;
    Transform spawns;
    GameObject clearBanner, failBanner;
    EndlessEventsHandler events;
    EndlessFinishUI waveComplete, repair, endOfEndless;
    GamePlayButtonUI nextWave;
    Player player;
    /// <summary>
    /// Number of the last wave announced by OnWaveStart; it stays 0 until a wave starts.
    /// </summary>
    int waveStarted;

    public EndlessTests()
    {
        // xUnit makes a new EndlessTests for each test, so every test gets its own Battle and its
        // own holder.
        battle = new Battle();
    }

    // The Endless scene: enemies A (level 1, weight 1), B (3, 3); spawn points given, the player
    // spawner at the origin, the wave banners and the three result menus.
    void EndlessScene(params Vector3[] spawnPoints)
    {
        // Subscribed before the manager exists, so the first wave's start is recorded.
        EventManager.OnWaveStart += wave => waveStarted = wave;
        spawns = new GameObject("Spawns").transform;
        // Each point becomes a child of Spawns, the transform handed to the manager as
        // SpawnsParent.
        foreach (var point in spawnPoints)
            Child(spawns, "Spawn").transform.position = point;

        var tank = battle.Prefab("EnemyTank", typeof(Rigidbody), typeof(VehicleController), typeof(EnemyHealth));
        tank.tag = "Enemy";
        // Kinematic, so physics does not move a spawned tank; the tests compare spawn positions
        // exactly.
        tank.GetComponent<Rigidbody>().isKinematic = true;
        var ai = tank.AddComponent<EndlessAI>();
        ai.FrontCollision = Child(tank.transform, "Front", typeof(BoxCollisionEvents)).GetComponent<BoxCollisionEvents>();
        ai.BackCollision = Child(tank.transform, "Back", typeof(BoxCollisionEvents)).GetComponent<BoxCollisionEvents>();
        ai.Navigator = Child(tank.transform, "Agent", typeof(NavMeshAgent)).GetComponent<NavMeshAgent>();

        MakeUi<EndlessManager>(m =>
        {
            // With StartWeight 3, wave 1 holds three weight-1 Cromwells, and
            // WeightIncreasePerLevel 2 makes wave 2 weigh 5, seen as five Cromwells.
            // StatsIncreasePerLevel 10 takes wave-2 health from 100 to 110, and BossSpawnInterval
            // 2 adds a PanzerIV boss in wave 2.
            m.Enemies = new[]
            {
                new EndlessManager.EndlessEnemy { Type = TankType.UK_Cromwell, StartLevel = 1, Weight = 1 },
                new EndlessManager.EndlessEnemy { Type = TankType.DE_PanzerIV, StartLevel = 3, Weight = 3 },
                new EndlessManager.EndlessEnemy { Type = TankType.US_MechWalker, StartLevel = 5, Weight = 5 },
            };
            m.SpawnsParent = spawns;
            m.StartWeight = 3;
            m.WeightIncreasePerLevel = 2;
            m.ExponentialWeightIncrease = 1;
            m.StatsIncreasePerLevel = 10;
            m.BossSpawnInterval = 2;
            m.EnemyTankPrefab = tank;
        });
        MakeUi<PlayerSpawner>(s => s.PlayerPrefab = battle.PlayerPrefab);
        // Looked up right after the spawner is made, so the spawner must create the player during
        // its setup.
        player = GameObject.FindObjectOfType<Player>();

        clearBanner = new GameObject("WaveClear");
        failBanner = new GameObject("WaveFailed");
        // Both banners start hidden; the tests read activeSelf to tell a cleared wave from a
        // failed one.
        clearBanner.SetActive(false);
        failBanner.SetActive(false);
        events = MakeUi<EndlessEventsHandler>(h =>
        {
            h.EnableOnWaveEnd = new[] { clearBanner };
            h.EnableOnWaveFailed = new[] { failBanner };
            h.DisableOnWaveClearAnimationFinished = new GameObject[0];
            h.DisableOnWaveFailedAnimationFinished = new GameObject[0];
        });

        // Each result menu is registered with this MenuManager under its name, and the next-wave
        // button sits inside the wave-complete menu.
        var menus = MakeUi<MenuManager>();
        waveComplete = Menu(menus, "WaveComplete", MissionFinishUI.eFailType.Complete);
        nextWave = MakeUi<GamePlayButtonUI>(b => { b.gameObject.AddComponent<UIButton>(); b.Type = GamePlayButtonUI.ButtonType.NextWave; }, waveComplete.transform);
        repair = Menu(menus, "EmergencyRepair", MissionFinishUI.eFailType.FailRepair);
        // After a repair, the tests expect this button to be non-interactable and the pulse
        // hidden.
        repair.RepairVideo = new GameObject("RepairVideo").AddComponent<UIButton>();
        repair.RepairPulse = new GameObject("RepairPulse");
        endOfEndless = Menu(menus, "EndofEndless", MissionFinishUI.eFailType.Fail);
        // Posts the score on start under the ID "endless" for the player tank; the run-end test
        // reads that entry from Social.ReportedScores.
        var highscore = MakeUi<LeaderboardHighscore>(h =>
        {
            h.LeaderboardIDs = new[] { new LeaderboardHighscore.LeaderboardData { TankType = TankType.US_Sherman, LeaderBoardID = "endless" } };
            h.NotLoggedInState = new GameObject("NotLoggedIn");
            h.LoggedInState = new GameObject("LoggedIn");
            h.WorldRank = MakeUi<Text>();
            h.SocialRank = MakeUi<Text>();
            h.TankName = MakeUi<Text>();
            h.PostScoreOnStart = true;
        }, endOfEndless.transform);
    }

    // A result menu as the scene holds it: hidden, every stats bar with its two labels.
    static EndlessFinishUI Menu(MenuManager menus, string name, MissionFinishUI.eFailType type)
    {
        // The RectTransform is needed because MenuRect casts the transform to one.
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        var ui = go.AddComponent<EndlessFinishUI>();
        ui.FailType = type;
        // Reflection fills every public StatsBar field with cash and gold labels, so no bar is
        // left null; the tests read TotalBar and RepairBar texts.
        foreach (FieldInfo field in typeof(EndlessFinishUI).GetFields().Where(f => f.FieldType == typeof(MissionFinishUI.StatsBar)))
            field.SetValue(ui, new MissionFinishUI.StatsBar { CashText = new GameObject("Cash").AddComponent<Text>(), GoldText = new GameObject("Gold").AddComponent<Text>() });
        menus.Menus.Add(new MenuInfo { Name = name, MenuRect = (RectTransform)go.transform });
        return ui;
    }

    /// <summary>
    /// The scene loader plus the two animation scenes, under the same numbers the first test
    /// registers.
    /// </summary>
    void Essentials()
    {
        battle.Essentials();
        MakeUi<LoadInScenes>();
        SceneManager.RegisterScene(3, "VictoryAnimation");
        SceneManager.RegisterScene(4, "DefeatAnimation");
    }

    static EndlessAI[] Alive()
    {
        // Dead enemies can still be found as objects, so only those whose Health reports alive are
        // counted.
        return GameObject.FindObjectsOfType<EndlessAI>().Where(e => e.GetComponent<Health>().IsAlive()).ToArray();
    }

    static void Kill(Component unit)
    {
        Health health = unit.GetComponent<Health>();
        // Damage equal to the current health, exactly enough to kill.
        health.TakeDamage(health.CurrentHealth);
    }

    // Wave 1 cleared: three tanks spawned and killed, 40 cash picked up, the clear animation done.
    void ClearWaveOne()
    {
        // Enemies come 5 s apart, the first about 5 s in, so 15.5 s covers all three of wave 1.
        EngineLoop.RunFor(15.5f, 0.1f);
        EventManager.Pickup(PickupType.Cash, 40);
        foreach (var enemy in Alive()) Kill(enemy);
        // Ends the clear animation, which opens the wave-complete screen.
        events.WaveClearedAnimationFinished();
    }

    [Fact]
    public void PlayEndlessLoadsTheModeAndAClearedFirstWavePaysOnTheCompleteScreen()
    {
        // Scenes are registered by number. Essentials and Endless run their builders when loaded,
        // Endless with one spawn point 100 ahead.
        SceneManager.RegisterScene(1, "Level_Scene");
        SceneManager.RegisterScene(2, "Essentials", battle.Essentials);
        SceneManager.RegisterScene(3, "VictoryAnimation");
        SceneManager.RegisterScene(4, "DefeatAnimation");
        SceneManager.RegisterScene(5, "Endless", () => EndlessScene(new Vector3(0, 0, 100)));
        MakeUi<LoadInScenes>();
        var play = MakeUi<PlayEndless>(p => p.gameObject.AddComponent<UIButton>());

        Click(play);
        // Ten short steps let the clicked button load the scenes and start wave 1.
        EngineLoop.Run(10, 0.01f);

        Assert.Equal(1, waveStarted);
        Assert.Equal(1, EndlessManager.Instance.CurrentWave);
        var account = Account.Instance;
        // Known balances make the payout a difference: 960 + 60 kill rewards + 150 wave reward +
        // 40 picked up = 1210, and 5 + 1 gold = 6.
        account.SoftCurrency = 960;
        account.HardCurrency = 5;
        // No enemy appears in the first 4.8 s, the first by 5.3 s, and then one more every 5 s.
        EngineLoop.RunFor(4.8f, 0.1f);
        Assert.Empty(Alive());
        EngineLoop.RunFor(0.5f, 0.1f);
        EndlessAI first = Assert.Single(Alive());
        Assert.Equal(TankType.UK_Cromwell, first.TankType);
        Assert.Equal(100, first.GetComponent<Health>().StartHealth);
        Assert.Equal(new Vector3(0, 0, 100), first.transform.position);
        EngineLoop.RunFor(5, 0.1f);
        Assert.Equal(2, Alive().Length);
        EngineLoop.RunFor(5, 0.1f);
        Assert.Equal(new[] { TankType.UK_Cromwell, TankType.UK_Cromwell, TankType.UK_Cromwell }, Alive().Select(e => e.TankType));

        EventManager.Pickup(PickupType.Cash, 40);
        foreach (var enemy in Alive()) Kill(enemy);
        // The clear banner shows at the last kill; the complete screen appears only once its
        // animation is reported finished.
        Assert.True(clearBanner.activeSelf);
        Assert.False(waveComplete.gameObject.activeSelf);
        events.WaveClearedAnimationFinished();

        Assert.True(waveComplete.gameObject.activeSelf);
        var stats = EndlessManager.Instance.CurrentWaveStats;
        Assert.Equal((3, 60, 150, 1, 40f), (stats.Kills, stats.KillRewards, stats.WaveRewardsSoft, stats.WaveRewardsHard, stats.ItemDropsSoft));
        Assert.Equal((1210, 6), (account.SoftCurrency, account.HardCurrency));
        // Time stands still while the complete screen is up, yet the bar text is filled after 3 s
        // of loop time: 60 + 150 = 210, without the 40 picked up.
        Assert.Equal(0, Time.timeScale);
        EngineLoop.RunFor(3, 0.1f);
        Assert.Equal("+ 210", waveComplete.TotalBar.CashText.text);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void NextWaveResetsThePlayerAndBuildsAHeavierWaveWithABoss()
    {
        Essentials();
        EndlessScene(new Vector3(0, 0, 100));
        ClearWaveOne();
        // Moved away so the reset to the spawner at the origin can be seen.
        player.transform.position = new Vector3(30, 0, 30);

        Click(nextWave);

        Assert.Equal(1, Time.timeScale);
        Assert.False(waveComplete.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, player.transform.position);
        Assert.Equal(2, waveStarted);
        Assert.Equal(0, EndlessManager.Instance.CurrentWaveStats.Kills);
        // 30 s with spawns 5 s apart fills wave 2 with its five Cromwells.
        EngineLoop.RunFor(30, 0.1f);
        Assert.Equal(Enumerable.Repeat(TankType.UK_Cromwell, 5), Alive().Select(e => e.TankType));
        Assert.All(Alive(), e => Assert.Equal(110, e.GetComponent<Health>().StartHealth, 3));
        // A kill among the five lets the wave's boss spawn within 5.1 s.
        Kill(Alive()[0]);
        EngineLoop.RunFor(5.1f, 0.1f);
        EndlessAI boss = Alive().Single(e => e.TankType != TankType.UK_Cromwell);
        Assert.Equal(TankType.DE_PanzerIV, boss.TankType);
        Assert.Equal(110, boss.GetComponent<Health>().StartHealth, 3);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FirstDeathIsRepairedOnceAndTheSecondEndsTheRunWithItsTotals()
    {
        Essentials();
        EndlessScene(new Vector3(0, 0, 100));
        // Logged in, so the highscore posts the run's score.
        Social.localUser.Authenticate(null);
        int killed = 0, failedWave = 0;
        EventManager.OnPlayerKilled += () => killed++;
        EventManager.OnWaveFailed += wave => failedWave = wave;
        ClearWaveOne();
        var account = Account.Instance;
        (int soft, int hard) = (account.SoftCurrency, account.HardCurrency);
        Click(nextWave);
        // 15 s brings wave 2's first units, and two kills make five in the run.
        EngineLoop.RunFor(15, 0.1f);
        Kill(Alive()[0]);
        Kill(Alive()[0]);
        var health = player.GetComponent<PlayerHealth>();
        Assert.Equal(80, health.StartHealth);

        // The first lethal hit opens the repair screen instead of killing the player or failing
        // the wave.
        health.TakeDamage(80);
        Assert.True(repair.gameObject.activeSelf);
        Assert.Equal(0, killed);
        Assert.False(failBanner.activeSelf);
        // The repair restores full health and cannot be used a second time.
        Click(repair.RepairVideo);
        Assert.Equal(80, health.CurrentHealth);
        Assert.False(repair.RepairVideo.Interactable);
        Assert.False(repair.RepairPulse.activeSelf);

        // The second lethal hit kills the player and fails wave 2.
        health.TakeDamage(80);
        Assert.Equal((1, 2), (killed, failedWave));
        Assert.True(failBanner.activeSelf);
        events.WaveFailedAnimationFinished();
        Assert.True(endOfEndless.gameObject.activeSelf);
        EngineLoop.RunFor(7, 0.1f);

        var total = EndlessManager.Instance.TotalWaveStats;
        // Totals over both waves: five kills at 20 each make 100, and the score posted is the 5
        // kills.
        Assert.Equal((5, 100, 325, 2, 40f), (total.Kills, total.KillRewards, total.WaveRewardsSoft, total.WaveRewardsHard, total.ItemDropsSoft));
        Assert.Equal("- 80", endOfEndless.RepairBar.CashText.text);
        Assert.Equal(("+ 385", "+ 2"), (endOfEndless.TotalBar.CashText.text, endOfEndless.TotalBar.GoldText.text));
        Assert.Equal((soft, hard), (account.SoftCurrency, account.HardCurrency));
        Assert.Equal(5, Social.ReportedScores["endless"]);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SpawnPointsTakenTooCloseOrTooFarAreSkipped()
    {
        Essentials();
        // 50 is too close and 3000 too far from the player at the origin; 100 is valid but blocked
        // below.
        EndlessScene(new Vector3(0, 0, 50), new Vector3(0, 0, 3000), new Vector3(0, 0, 100));
        var blocker = new GameObject("Blocker", typeof(Rigidbody), typeof(BoxCollider));
        blocker.GetComponent<Rigidbody>().isKinematic = true;
        blocker.transform.position = new Vector3(0, 0, 100);

        // While the only valid point is blocked, nothing spawns, even past the first spawn time.
        EngineLoop.RunFor(10.5f, 0.1f);
        Assert.Empty(Alive());

        UnityEngine.Object.Destroy(blocker);
        EngineLoop.RunFor(30, 0.1f);
        Assert.NotEmpty(Alive());
        // Every spawn lands on the one valid point.
        Assert.All(Alive(), e => Assert.Equal(new Vector3(0, 0, 100), e.transform.position));
    }

    [Fact]
    public void EndRunButtonEndsTheRunWithoutARepair()
    {
        Essentials();
        EndlessScene(new Vector3(0, 0, 100));
        var pause = new GameObject("Pause", typeof(RectTransform));
        MenuManager.Instance.Menus.Add(new MenuInfo { Name = "Pause", MenuRect = (RectTransform)pause.transform });
        var end = MakeUi<GamePlayButtonUI>(b =>
        {
            b.gameObject.AddComponent<UIButton>();
            b.gameObject.AddComponent<Text>();
            b.Type = GamePlayButtonUI.ButtonType.RestartMission;
            // In Endless, a variable RestartMission button turns into EndEndless, as asserted
            // below.
            b.VariableState = true;
        }, pause.transform);
        EngineLoop.RunFor(5.5f, 0.1f);
        Kill(Alive()[0]);
        // Paused as in play: the pause menu is open and time is stopped.
        MenuManager.Instance.OpenMenu("Pause", false, true);
        Time.timeScale = 0;

        Click(end);

        Assert.Equal(GamePlayButtonUI.ButtonType.EndEndless, end.Type);
        Assert.Equal(1, Time.timeScale);
        Assert.False(pause.activeSelf);
        // The run ends at once: the fail banner shows with no repair offer.
        Assert.True(failBanner.activeSelf);
        Assert.False(repair.gameObject.activeSelf);
        events.WaveFailedAnimationFinished();
        Assert.True(endOfEndless.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // One spawn chain at a time: a kill below five alive starts no second one, none outlives its
    // wave, so the next wave's first enemy comes 5 s after it starts. A repair screen shown twice
    // reports one repair per click.
    [Fact]
    public void OneSpawnChainAtATimeAndOneRepairPerClick()
    {
        Essentials();
        EndlessScene(new Vector3(0, 0, 100));
        int repairs = 0;
        EventManager.OnSpecialUsed += (type, n) => repairs += type == SpecialType.Repair ? n : 0;
        EngineLoop.RunFor(5.5f, 0.1f);
        // Had the kill started a second chain, two enemies would be alive 5.2 s later; the single
        // chain gives one.
        Kill(Assert.Single(Alive()));
        EngineLoop.RunFor(5.2f, 0.1f);
        Assert.Single(Alive());
        ClearWaveOne();
        Click(nextWave);
        // The old chain does not carry into wave 2, so the first enemy still waits about 5 s.
        EngineLoop.RunFor(4.8f, 0.1f);
        Assert.Empty(Alive());
        EngineLoop.RunFor(0.5f, 0.1f);
        Assert.Single(Alive());

        // Showing and hiding the screen once before the real death must not make one click count
        // twice.
        repair.gameObject.SetActive(true);
        repair.gameObject.SetActive(false);
        player.GetComponent<PlayerHealth>().TakeDamage(80);
        Click(repair.RepairVideo);
        Assert.Equal(1, repairs);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
