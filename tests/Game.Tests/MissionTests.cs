/*
 * Plays campaign missions end to end through the engine loop and checks their events, rewards,
 * saved progress and HUD text. MissionSceneHost builds the shared world: level manager, scene
 * loader, account, a database of tanks and missions, the victory and defeat screens, and the
 * objectives HUD. It also counts each mission event into fields. Most tests call BuildWorld, add a
 * Mission with its inspector fields filled through AddMission, step time, and then assert on the
 * counters, currencies and saved keys. The remaining tests drive conditions, global objectives,
 * the time slider and the music player directly, without a mission.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelbeVel.UI;
using Xunit;

// The host's part of a mission scene: the persistent managers, the HUD, the two finish screens,
// and counters of the mission events. Shared with SpecialMissionTests.
public abstract class MissionSceneHost : TestHost
{
    protected LevelManager levels;
    protected LoadInScenes loader;
    protected Account account;
    protected MissionFinishUI victory, defeat;
    protected Text hudTitle;
    protected MissionObjectiveUI hud;
    /// <summary>
    /// BuildWorld's MissionEvents handlers increment these counters, and each test reads them after
    /// stepping time.
    /// </summary>
    protected int begun, completed, specialCompleted, failed, objectivesCompleted;
    /// <summary>
    /// One entry for each objective that begins: the HUD title and its first line, joined by " | ".
    /// For example, "Objectives 1/2 | Reach".
    /// </summary>
    protected readonly List<string> shown = new List<string>();

    /// <summary>
    /// The tests show that a limit with successOnZero true never reports failure, while one with it
    /// false fails the mission when it runs out.
    /// </summary>
    protected static ObjectiveConditionData TimeLimit(float seconds, bool successOnZero)
    {
        return new ObjectiveConditionData { ConditionType = ConditionType.TimeLimit, TimeLimit = seconds, SuccessOnZero = successOnZero };
    }

    protected static MissionObjective Objective(params ObjectiveConditionData[] conditions)
    {
        return new MissionObjective { ObjectiveConditionData = new List<ObjectiveConditionData>(conditions) };
    }

    /// <summary>Managers, HUD and screens; the player's ship has the given reward multiplier.</summary>
    protected void BuildWorld(float rewardMultiplier, int shipIndex = 0)
    {
        // Each entry is "term=translation". It is split on "=" into an I2 term under "Objectives/"
        // and its English text, which gives the HUD the words Objectives, Time and Reach.
        foreach (var term in new[] { "Objectives Text=Objectives", "Time Limit Objective=Time", "Reach Destination Objective=Reach" })
            LocalizationManager.AddTerm("English", "Objectives/" + term.Split('=')[0], term.Split('=')[1]);
        // The tests expect "%" to be replaced by the level number, as in "Mission 11" and "Mission
        // 36".
        LocalizationManager.AddTerm("English", "Missions Screen/Mission Text", "Mission %");

        levels = Make<LevelManager>();
        loader = Make<LoadInScenes>();
        account = Make<Account>();
        // All tanks share one prefab, so every ship index that finds a tank gives the same reward
        // multiplier.
        account.CurrentShipIndex = shipIndex;
        var ship = ScriptableObject.CreateInstance<PlayerShipData>();
        ship.RewardMultiplier = rewardMultiplier;
        var prefab = new GameObject("ShipPrefab");
        prefab.SetActive(false);
        prefab.AddComponent<ShipObject>().ShipData = ship;
        Make<Database>(db =>
        {
            // Eight tanks share the ship prefab, and eleven blank missions cover the level numbers
            // used here. The campaign-seven test adds more missions itself.
            for (int i = 0; i < 8; i++) db.Tanks.Add(new Database.Tank { Prefab = prefab });
            for (int i = 0; i < 11; i++) db.Missions.Add(ScriptableObject.CreateInstance<MissionDataObject>());
            db.SpecialMissions.Add(ScriptableObject.CreateInstance<SpecialMissionDataObject>());
        });
        Make<GameStats>();
        // One finish screen for each outcome. Tests read each screen's DifficultyText to tell
        // which screen was filled in.
        victory = Screen(MissionFinishUI.eFailType.Complete);
        defeat = Screen(MissionFinishUI.eFailType.Failed);

        hudTitle = Make<Text>();
        var line = new GameObject("LinePrefab");
        // The line prefab stays inactive. The first Text under the HUD object is what the
        // OnNewObjectiveBegin handler records as the objective's first line.
        line.SetActive(false);
        line.AddComponent<Text>();
        hud = Make<MissionObjectiveUI>(ui => { ui.ObjectiveText = hudTitle; ui.ObjectiveTextPrefab = line; });

        MissionEvents.OnMissionBegin += () => begun++;
        MissionEvents.OnMissionComplete += () => completed++;
        MissionEvents.OnSpecialMissionComplete += () => specialCompleted++;
        MissionEvents.OnMissionFail += () => failed++;
        MissionEvents.OnObjectiveComplete += () => objectivesCompleted++;
        // Subscribed after the HUD, so this sees the lines it has just written.
        MissionEvents.OnNewObjectiveBegin += () => shown.Add(hudTitle.text + " | " + hud.GetComponentsInChildren<Text>(true)[0].text);
    }

    static MissionFinishUI Screen(MissionFinishUI.eFailType type)
    {
        return Make<MissionFinishUI>(s =>
        {
            s.FailType = type;
            s.Difficultys = new[] { "Easy", "Normal", "Hard" }.Select(d => new MissionFinishUI.DifficultyInfo { Difficulty = d }).ToArray();
            s.DifficultyText = Make<Text>();
            // Every public StatsBar field gets a new StatsBar through reflection before the
            // screen's texts are set.
            foreach (FieldInfo f in typeof(MissionFinishUI).GetFields())
                if (f.FieldType == typeof(MissionFinishUI.StatsBar)) f.SetValue(s, new MissionFinishUI.StatsBar());
            s.CurrentCurrency.CashText = Make<Text>();
            s.CurrentCurrency.GoldText = Make<Text>();
        });
    }

    /// <summary>A mission object (Mission or SpecialMission) as the scene holds it, inspector fields set.</summary>
    protected static T AddMission<T>(ScriptableObject data, uint number, List<ObjectiveConditionData> globals, params MissionObjective[] objectives) where T : MonoBehaviour
    {
        return Make<T>(m =>
        {
            // The fields are set by name, by reflection, inside Make's configure callback. A null
            // globals list becomes an empty one.
            SetField(m, "Data", data);
            SetField(m, "MissionNumber", number);
            SetField(m, "Objectives", new List<MissionObjective>(objectives));
            SetField(m, "GlobalConditions", globals ?? new List<ObjectiveConditionData>());
        });
    }
}

public class MissionTests : MissionSceneHost
{
    MissionDescriptions menu;

    MissionDataObject MissionData(int soft, int gold)
    {
        // This is the database's mission at index 5. Only its easy rewards are set, and the tests
        // read those amounts back from the menu and the account.
        var data = Database.Instance.GetMission(5);
        data.SubTitle = "Harbour";
        data.EasyMoneyReward = soft;
        data.EasyGoldReward = gold;
        return data;
    }

    void BuildMenu()
    {
        menu = Make<MissionDescriptions>(m =>
        {
            // Three episode titles. The campaign-seven test adds four more before choosing
            // campaign index 6.
            m.episodeTitlesData = new List<string> { "One", "Two", "Three" };
            m.DescriptionComponents = new MissionDescriptions.Components();
            // Every public field of Components gets its own Text, so the menu has somewhere to
            // write money, gold and the mission number.
            foreach (FieldInfo f in typeof(MissionDescriptions.Components).GetFields())
                f.SetValue(m.DescriptionComponents, Make<Text>());
        });
    }

    [Fact]
    public void CampaignMissionIsChosenPlayedWonPaidAndUnlocksTheNext()
    {
        BuildWorld(rewardMultiplier: 1.5f);
        // With completedLevel at 5, mission 5 shows its full easy reward of 200 cash and 10 gold.
        // The replay test, with 6 and a cleared flag, shows half the cash and no gold.
        SecurePlayerPrefs.SetInt("completedLevel", 5);
        var data = MissionData(200, 10);
        BuildMenu();
        EventManager.SetDifficulty(0);
        EventManager.SetMission(5);
        Assert.Equal(("200", "10"), (menu.DescriptionComponents.money.text, menu.DescriptionComponents.gold.text));

        var destination = new GameObject("D").transform;
        var registered = new List<Transform>();
        EventManager.OnRegisterDestination += registered.Add;
        var player = new GameObject("Player");
        player.layer = LayerMask.NameToLayer("Player");
        player.AddComponent<SphereCollider>();
        player.AddComponent<Rigidbody>().isKinematic = true;
        // The destination stands at the origin and the player starts 500 units away, so the first
        // step leaves the reach objective open. Moving to 10 units completes it on the next step.
        player.transform.position = new Vector3(0f, 0f, 500f);
        // Two objectives in order: reach the destination, then a 30-second limit that succeeds at
        // zero.
        AddMission<Mission>(data, 5, null,
            Objective(new ObjectiveConditionData { ConditionType = ConditionType.ReachDestination, Destination = destination }),
            Objective(TimeLimit(30f, true)));

        EngineLoop.Step(0.1f);
        Assert.Equal(1, begun);
        Assert.Equal(new[] { destination }, registered);
        // Only the first objective has begun, so the HUD shows 1 of 2 with the Reach line.
        Assert.Equal(new[] { "Objectives 1/2 | Reach" }, shown);

        player.transform.position = new Vector3(0f, 0f, 10f);
        EngineLoop.Step(0.1f);
        Assert.Equal(1, objectivesCompleted);
        // The second objective's line shows the 30 seconds left as 00:30, in orange.
        Assert.Equal("Objectives 2/2 | Time <color=orange>00:30</color>", shown[1]);

        // Running 29.8 more seconds still falls short of the limit, and one more second ends it
        // and completes the mission.
        EngineLoop.RunFor(29.8f, 0.1f);
        Assert.Equal(0, completed);
        EngineLoop.RunFor(1f, 0.1f);
        Assert.Equal(1, completed);
        Assert.Equal(0, failed);

        // Winning mission 5 moves completedLevel from 5 to 6, sets the difficulty-0 flag for
        // mission 5, and sets AskToRate.
        Assert.Equal(6, SecurePlayerPrefs.GetInt("completedLevel"));
        Assert.Equal(1, PlayerPrefs.GetInt("Completed5Difficulty0"));
        Assert.Equal(1, PlayerPrefs.GetInt("AskToRate"));
        // Rewards are multiplied by the ship's 1.5: 200 × 1.5 = 300 cash and 10 × 1.5 = 15 gold.
        Assert.Equal((300, 15), (account.SoftCurrency, account.HardCurrency));
        // Only the victory screen received the difficulty name, Easy for difficulty 0; the defeat
        // screen's text stays empty.
        Assert.Equal("Easy", victory.DifficultyText.text);
        Assert.Equal("", defeat.DifficultyText.text);

        // A death after the victory changes nothing.
        EventManager.PlayerKilled();
        Assert.Equal(0, failed);
        Assert.Empty(EngineLoop.Exceptions);

        EventManager.SetMission(5);
        // Now that it is cleared, mission 5 shows the replay reward: half of 200, so 100 cash, and
        // no gold.
        Assert.Equal(("100", "0"), (menu.DescriptionComponents.money.text, menu.DescriptionComponents.gold.text));
        // Campaign index 2 opens on level 11, and the menu shows it through the "Mission %" term.
        EventManager.SetCampaign(2);
        Assert.Equal(11, levels.CurrentLevel);
        Assert.Equal("Mission 11", menu.DescriptionComponents.missionNumber.text);

        // Scene 1 is named GUI. After the abort button, ten 0.1-second steps must raise
        // OnAbortMission once and leave GUI as the active scene.
        SceneManager.RegisterScene(1, "GUI");
        int aborted = 0;
        MissionEvents.OnAbortMission += () => aborted++;
        Make<AbortMission>().OnAbortButton();
        EngineLoop.Run(10, 0.1f);
        Assert.Equal(1, aborted);
        Assert.Equal("GUI", SceneManager.GetActiveScene().name);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ReplayOfAClearedMissionPaysHalfCashNoGoldAndUnlocksNothing()
    {
        BuildWorld(rewardMultiplier: 1.5f);
        SecurePlayerPrefs.SetInt("completedLevel", 6);
        // The difficulty-0 flag for mission 5 marks this run as a replay.
        PlayerPrefs.SetInt("Completed5Difficulty0", 1);
        var data = MissionData(200, 10);
        BuildMenu();
        EventManager.SetMission(5);
        Assert.Equal(("100", "0"), (menu.DescriptionComponents.money.text, menu.DescriptionComponents.gold.text));

        AddMission<Mission>(data, 5, null, Objective(TimeLimit(1f, true)));
        EngineLoop.RunFor(2f, 0.1f);

        Assert.Equal(1, completed);
        // A replay pays half the cash times the multiplier, 200 / 2 × 1.5 = 150, and no gold.
        // completedLevel stays at 6, so nothing new unlocks.
        Assert.Equal((150, 0), (account.SoftCurrency, account.HardCurrency));
        Assert.Equal(6, SecurePlayerPrefs.GetInt("completedLevel"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TimeRunningOutFailsTheMissionOnceAndALaterDeathChangesNothing()
    {
        BuildWorld(rewardMultiplier: 1.5f);
        EventManager.SetMission(5);
        // The first objective is a 2-second limit that fails at zero, so the second objective is
        // never reached.
        AddMission<Mission>(MissionData(200, 10), 5, null, Objective(TimeLimit(2f, false)), Objective(TimeLimit(5f, true)));
        EngineLoop.Step(0.1f);
        // A 150 cash pickup during the mission counts even though the mission then fails.
        EventManager.Pickup(PickupType.Cash, 150f);
        int before = account.SoftCurrency;

        // After 3 seconds the first limit has run out and failed the mission. The later death and
        // the external fail must not count a second time.
        EngineLoop.RunFor(3f, 0.1f);
        EventManager.PlayerKilled();
        MissionEvents.ExternalFailMission();

        Assert.Equal(1, failed);
        Assert.Equal(0, completed);
        // Only the pickup's 150 cash was added. No mission reward or gold was paid.
        Assert.Equal((150, 0), (account.SoftCurrency - before, account.HardCurrency));
        Assert.Equal("", victory.DifficultyText.text);
        // completedLevel reads 1 with a default of 1, so the failure unlocked nothing.
        Assert.Equal(1, SecurePlayerPrefs.GetInt("completedLevel", 1));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void DeathMidMissionFailsItOnce()
    {
        BuildWorld(rewardMultiplier: 1f);
        AddMission<Mission>(MissionData(200, 10), 5, null, Objective(TimeLimit(30f, true)));
        EngineLoop.Step(0.1f);

        // Two deaths, then time past the 30-second limit. Only the first death counts, and the
        // limit reaching zero afterwards does not complete the failed mission.
        EventManager.PlayerKilled();
        EventManager.PlayerKilled();
        EngineLoop.RunFor(31f, 0.1f);

        Assert.Equal(1, failed);
        Assert.Equal(0, completed);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A condition with fewer HUD texts than lines (a global condition: one line, no texts) must
    // not stop the mission; the global time limit ends the objective.
    [Fact]
    public void ObjectiveSubscribedToAGlobalConditionRunsToTheEnd()
    {
        BuildWorld(rewardMultiplier: 1f);
        var globals = new List<ObjectiveConditionData> { TimeLimit(2f, true) };
        AddMission<Mission>(MissionData(200, 10), 5, globals,
            Objective(new ObjectiveConditionData { ConditionType = ConditionType.SubscribeToGlobal, GlobalIndex = 0 }));

        EngineLoop.RunFor(3f, 0.1f);

        // The global condition gives a line with no text, so the recorded first line is empty
        // after the separator.
        Assert.Equal(new[] { "Objectives 1/1 | " }, shown);
        Assert.Equal(1, completed);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Kill completion counts an empty field only once something has spawned: before the first
    // spawn nothing ends the objective.
    [Fact]
    public void SpawnerWithKillCompletionWaitsForItsFirstSpawn()
    {
        // Only the loader is made; no mission or world is built. The spawn and target parents
        // below are empty transforms.
        Make<LoadInScenes>();
        int cleared = 0;
        MissionEvents.OnClearEnableGameObjectsCondition += () => cleared++;
        var tank = new GameObject("Tank");
        tank.SetActive(false);
        tank.AddComponent<EnemyTankAI>();
        Make<SpawnerObjective>(s =>
        {
            s.CompleteObjectiveOnKillsMade = true;
            s.EnemyTankPrefab = tank;
            s.SpawnLocationsParent = new GameObject("Spawns").transform;
            s.EnemyTargetPositionsParent = new GameObject("Targets").transform;
        });

        // Three seconds pass without the clear event firing, since no spawn has happened.
        EngineLoop.RunFor(3f, 0.1f);

        Assert.Equal(0, cleared);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Theory]
    [InlineData(3, false)]
    [InlineData(8, true)]
    public void NextMissionFromMission30NeedsALateShip(int ship, bool loads)
    {
        BuildWorld(rewardMultiplier: 1f, shipIndex: ship);
        var message = new GameObject("WrongMechMessage").AddComponent<RectTransform>();
        message.gameObject.SetActive(false);
        Make<MenuManager>(m => m.Menus.Add(new MenuInfo { Name = "WrongMechMessage", MenuRect = message }));
        EventManager.SetMission(30);
        string[] scenes = { "CampaignBulge", "Essentials", "VictoryAnimation", "DefeatAnimation", "Mission31" };
        // The scenes are registered at indices 1 to 5 under the names the next-mission flow loads.
        for (int i = 0; i < scenes.Length; i++) SceneManager.RegisterScene(i + 1, scenes[i]);
        int nextLoads = 0;
        EventManager.OnLoadNextMission += () => nextLoads++;

        var button = Make<GamePlayButtonUI>(b => b.Type = GamePlayButtonUI.ButtonType.NextMission);
        // The button's UIButton click is invoked directly, as a press would.
        button.GetComponent<UIButton>().onClick.Invoke();

        Assert.Equal(loads ? 1 : 0, nextLoads);
        Assert.Equal(!loads, message.gameObject.activeSelf);
        // Ship 3 shows the wrong-mech message and stays on mission 30. Ship 8 loads once and
        // advances the loader to 31.
        Assert.Equal(loads ? 31 : 30, loader.CurrentMission);
    }

    [Fact]
    public void ObjectiveCountsOnlyItsCompletedConditions()
    {
        BuildWorld(rewardMultiplier: 1f);
        var objective = Objective(TimeLimit(1f, true), TimeLimit(5f, false));
        AddMission<Mission>(MissionData(200, 10), 5, null, objective);
        EngineLoop.Step(0.1f);
        // After 0.1 seconds neither condition counts as complete. After 1.6 seconds in total, both
        // do.
        Assert.Equal(0, objective.ObjectiveConditionCompleteCount());
        EngineLoop.RunFor(1.5f, 0.1f);
        Assert.Equal(2, objective.ObjectiveConditionCompleteCount());
    }

    // No run of a mission completes a global condition; Stop does it here. The objective then ends
    // at once, and the condition after the global one is never started.
    [Fact]
    public void AnAlreadyCompleteGlobalConditionEndsTheObjectiveBeforeLaterConditionsStart()
    {
        // A global objective is built and begun directly, outside any mission, and its only
        // condition is stopped, which completes it.
        var global = new GlobalMissionObjective(new List<ObjectiveConditionData> { TimeLimit(1f, true) });
        global.Begin();
        global.objectiveConditions[0].Stop();
        var gate = new GameObject("Gate");
        gate.SetActive(false);
        var objective = Objective(new ObjectiveConditionData { ConditionType = ConditionType.SubscribeToGlobal, GlobalIndex = 0 },
            new ObjectiveConditionData { ConditionType = ConditionType.EnableGameObjects, EnableGameObjects = new[] { gate } });
        int succeeded = 0;
        objective.ObjectiveSuccess += () => succeeded++;

        // Begin takes the global objective by reference.
        objective.Begin(ref global);
        // The clear event fires after Begin, yet success counts once and the gate stays inactive.
        // This shows the EnableGameObjects condition never started.
        MissionEvents.ClearEnableGameObjectsCondition();

        Assert.Equal(1, succeeded);
        Assert.False(gate.activeSelf);
    }

    [Fact]
    public void TimeLimitThatSucceedsOnZeroNeverReportsFailure()
    {
        // A 1-second limit is stepped 1.5 seconds and then updated directly. With success on zero,
        // neither failure event may fire.
        var limit = new TimeLimitCondition(1f, true);
        int failures = 0;
        limit.GlobalConditionFail += () => failures++;
        limit.ConditionFail += () => failures++;
        limit.Begin();
        EngineLoop.Step(1.5f);
        limit.UpdateCondition();
        Assert.Equal(0, failures);
    }

    // Disabled and enabled again, then destroyed: a later time limit must not reach the old bar.
    [Fact]
    public void TimeSliderDestroyedAfterBeingReEnabledHearsNoMoreTimeLimits()
    {
        var ui = MakeUi<MissionTimeSliderUI>(u =>
        {
            u.gameObject.AddComponent<Image>();
            u.TimeSlider = MakeUi<Image>();
            u.ObjectiveDescriptionText = MakeUi<Text>();
        });
        // Disabling and then enabling runs the component's disable and enable paths once. Unity
        // destroys the object at the end of the following step.
        ui.gameObject.SetActive(false);
        ui.gameObject.SetActive(true);
        Object.Destroy(ui.gameObject);
        EngineLoop.Step(0.1f);

        // A limit of 15 of 15 seconds with a description is announced after the destruction. The
        // old bar's image and text must stay disabled.
        EventManager.SetObjectiveTimeLimit(15f, 15f, "Hold");

        Assert.False(ui.TimeSlider.enabled);
        Assert.False(ui.ObjectiveDescriptionText.enabled);
    }

    [Fact]
    public void MusicPlaysItsListInOrderOnceTheGameStartsAndEndsAfterTheLastEntry()
    {
        // Intro is one second of audio (44100 samples at 44100 Hz) and Theme is ten seconds, with
        // EndFrame 2.
        var music = Make<AudioSequencePlayer>("Music", p =>
        {
            p.gameObject.AddComponent<AudioSource>();
            p.PlayList = new List<AudioData>
            {
                new AudioData { Clip = AudioClip.Create("Intro", 44100, 1, 44100, false) },
                new AudioData { Clip = AudioClip.Create("Theme", 441000, 1, 44100, false), EndFrame = 2 },
            };
        }).GetComponent<AudioSource>();
        Make<LoadInScenes>();
        // Once the loader exists, a single step starts the list with Intro.
        EngineLoop.Step(0.1f);
        Assert.Equal("Intro", music.clip.name);
        // After 1.3 seconds in total, Intro has ended and Theme is playing.
        EngineLoop.RunFor(1.2f, 0.1f);
        Assert.Equal("Theme", music.clip.name);
        Assert.True(music.isPlaying);
        // Theme is the last entry, so three more seconds leave it as the clip, with no further
        // entry.
        EngineLoop.RunFor(3f, 0.1f);
        Assert.Equal("Theme", music.clip.name);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Campaign 1's last level won on hard, then on easy: all its levels keep hard's unlock.
    // The seventh campaign opens on its first level.
    [Fact]
    public void AnEasyWinAfterAHardOneKeepsTheHigherUnlockAndCampaignSevenOpensOnLevel36()
    {
        BuildWorld(rewardMultiplier: 1f);
        foreach (int difficulty in new[] { 2, 0 })
        {
            // The time scale is reset before each round, so the second mission's timer runs at
            // normal speed however the first round ended.
            Time.timeScale = 1f;
            EventManager.SetMission(3);
            EventManager.SetDifficulty(difficulty);
            var mission = AddMission<Mission>(MissionData(200, 10), 3, null, Objective(TimeLimit(1f, true)));
            EngineLoop.RunFor(2f, 0.1f);
            // The first round's mission object is destroyed and a step is run before the next
            // mission is added, so only one mission exists at a time.
            Object.Destroy(mission.gameObject);
            EngineLoop.Step(0.1f);
        }

        Assert.Equal(2, completed);
        // Levels 1 to 3 all report unlock 3 after the hard win, and the easy win afterwards does
        // not lower them.
        Assert.Equal(new[] { 3, 3, 3 }, new[] { 1, 2, 3 }.Select(levels.GetDifficultyUnlocked));
        BuildMenu();
        menu.episodeTitlesData.AddRange(new[] { "Four", "Five", "Six", "Seven" });
        while (Database.Instance.Missions.Count < 36) Database.Instance.Missions.Add(ScriptableObject.CreateInstance<MissionDataObject>());
        EventManager.SetCampaign(6);
        // Campaign index 6 opens on level 36, and the menu shows "Mission 36".
        Assert.Equal(36, levels.CurrentLevel);
        Assert.Equal("Mission 36", menu.DescriptionComponents.missionNumber.text);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
