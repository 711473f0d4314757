/*
 * Covers the daily missions panel: drawing two missions a day, cash and gold rewards per
 * difficulty, the shared reroll count, completion overlays, day rollover, starting a mission
 * through the flow's scene loads, and the victory payout. DailyHost creates the handler inactive,
 * assigns every field and then activates it, so the handler's startup sees a complete panel. The
 * clock comes from ProtectedTime.CurrentUTCTime and mission draws from the seeded Random. The
 * saved state sits in secure prefs, so a second host built later reads what an earlier one wrote.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The menu's daily missions panel: the handler with its texts, overlays and reroll buttons as children.
internal sealed class DailyHost
{
    public DailyMissionsHandler handler;
    public Text[] timers, counters;
    public GameObject[] rerollObj;
    public GameObject refreshText, completedText, deactive1, deactive2;
    public DailyMissionsHandler.Descriptions panel1, panel2;

    /// <summary>
    /// Each difficulty has its own cash and gold reward. The panel is expected to show cash doubled
    /// and gold unchanged.
    /// </summary>
    internal static MissionDataObject Mission(string name, int easyCash, int easyGold, int normalCash, int normalGold, int hardCash, int hardGold)
    {
        var m = ScriptableObject.CreateInstance<MissionDataObject>();
        m.name = name;
        m.SubTitle = name + " title";
        m.Description = name + " text";
        m.EasyMoneyReward = easyCash; m.EasyGoldReward = easyGold;
        m.MediumMoneyReward = normalCash; m.MediumGoldReward = normalGold;
        m.HardMoneyReward = hardCash; m.HardGoldReward = hardGold;
        return m;
    }

    internal static DailyHost Build(params MissionDataObject[] missions)
    {
        var host = new DailyHost();
        var go = new GameObject("DailyMissions");
        // Unity runs Awake and OnEnable only when an object first becomes active, so keeping it
        // inactive until the activation at the end delays the handler's startup until all fields
        // are set.
        go.SetActive(false);
        var t = go.transform;
        // Every overlay starts hidden, so any shown overlay was switched on by the handler.
        GameObject Overlay(string name)
        {
            var o = new GameObject(name);
            o.transform.SetParent(t);
            o.SetActive(false);
            return o;
        }
        // Each panel has five texts parented under the handler, so destroying the handler destroys
        // them too.
        DailyMissionsHandler.Descriptions Panel(string name) => new DailyMissionsHandler.Descriptions
        {
            missionName = FlowHost.Text(name + "Name", t), missionDescription = FlowHost.Text(name + "Description", t),
            missionOverview = FlowHost.Text(name + "Overview", t), gold = FlowHost.Text(name + "Gold", t), Money = FlowHost.Text(name + "Money", t),
        };
        host.timers = new[] { FlowHost.Text("Timer1", t), FlowHost.Text("Timer2", t) };
        host.counters = new[] { FlowHost.Text("Rerolls1", t), FlowHost.Text("Rerolls2", t) };
        host.rerollObj = new[] { new GameObject("Reroll1"), new GameObject("Reroll2") };
        // The reroll buttons are parented as well, and tests read their active state to see if
        // rerolling is offered.
        foreach (var r in host.rerollObj) r.transform.SetParent(t);
        host.refreshText = Overlay("RefreshText");
        host.completedText = Overlay("CompletedText");
        host.deactive1 = Overlay("Mission1Deactive");
        host.deactive2 = Overlay("Mission2Deactive");
        host.panel1 = Panel("Mission1");
        host.panel2 = Panel("Mission2");

        var h = host.handler = go.AddComponent<DailyMissionsHandler>();
        h.missions = missions;
        h.timers = host.timers;
        h.rerollCounters = host.counters;
        h.rerollObj = host.rerollObj;
        h.refreshText = host.refreshText;
        h.missionsCompletedText = host.completedText;
        h.mission1Deactive = host.deactive1;
        h.mission2Deactive = host.deactive2;
        h.DescriptionComponentsMission1 = host.panel1;
        h.DescriptionComponentsMission2 = host.panel2;
        go.SetActive(true);
        return host;
    }
}

public class DailyMissionsTests : TestHost
{
    /// <summary>
    /// At 22:40 UTC there is 1 h 20 min left until midnight, which is the value the timers are
    /// expected to show.
    /// </summary>
    static readonly DateTime Evening = new DateTime(2024, 3, 10, 22, 40, 0, DateTimeKind.Utc);
    /// <summary>
    /// Mission05 shows 300 cash on easy (2 × 150) and 800 on hard (2 × 400), while its gold stays
    /// 10 and 25.
    /// </summary>
    readonly MissionDataObject m05 = DailyHost.Mission("Mission05", 150, 10, 250, 15, 400, 25);
    readonly MissionDataObject m30 = DailyHost.Mission("Mission30", 500, 30, 600, 35, 700, 40);

    /// <summary>
    /// A default of -1 separates a missing key from a saved 0.
    /// </summary>
    static int Pref(string key) => SecurePlayerPrefs.GetInt(key, -1);
    /// <summary>
    /// "tomorrow" is saved as a DateTime.ToBinary value in string form; "0" decodes to
    /// DateTime.MinValue when nothing is saved.
    /// </summary>
    static string Tomorrow() => DateTime.FromBinary(Convert.ToInt64(SecurePlayerPrefs.GetString("tomorrow", "0"))).ToString("s");
    static bool[] Shown(params GameObject[] objects) => objects.Select(o => o.activeSelf).ToArray();

    /// <summary>The menu's first run at 22:40 UTC; seed 3 draws Mission05 for slot 1 and Mission30 for slot 2.</summary>
    DailyHost FirstRun()
    {
        // The clock and the seed are fixed before the build, because the handler draws its
        // missions and reads the time when it activates.
        WelbeVel.TimeTools.ProtectedTime.CurrentUTCTime = Evening;
        UnityEngine.Random.InitState(3);
        return DailyHost.Build(m05, m30);
    }

    /// <summary>
    /// The briefing's dialogue and objective lists are private, so they are set by reflection. The
    /// three texts start as "-", so a text the briefing never writes still reads "-".
    /// </summary>
    static MissionBriefing Briefing(int missions)
    {
        return Make<MissionBriefing>("Briefing", b =>
        {
            SetField(b, "briefing", Enumerable.Range(1, missions).Select(i =>
            {
                var d = ScriptableObject.CreateInstance<DialogueData>();
                d.Dialogue.Dialogues.Add(new DialogueData.DialogueLine { Text = "brief " + i });
                return d;
            }).ToList());
            SetField(b, "missionData", Enumerable.Range(1, missions).Select(i =>
            {
                var o = ScriptableObject.CreateInstance<MissionDataObjective>();
                o.MissionName = "Operation " + i;
                o.Objectives = new[] { "sink " + i };
                return o;
            }).ToList());
            b.briefingText = FlowHost.Text("Text", b.transform, "-");
            b.missionName = FlowHost.Text("Name", b.transform, "-");
            b.missionObjectives = FlowHost.Text("Objectives", b.transform, "-");
            b.hint = new GameObject("Hint");
            b.hint.transform.SetParent(b.transform);
        });
    }

    [Fact]
    public void FirstRunDrawsTwoMissionsAndStartingOneLoadsItAsADailyMission()
    {
        MissionBriefing briefing = null;
        // Loading scene index 5 builds the briefing, so it exists only once the mission scene
        // loads.
        FlowHost.RegisterScenes(new System.Collections.Generic.Dictionary<int, Action> { [5] = () => briefing = Briefing(5) });
        // A 10 s fake load keeps the loading screen's progress low while the game is already able
        // to start.
        var (flow, screen, _) = FlowHost.Globals(fakeLoadTime: 10f);
        // The ship index is expected to be written to prefs when the mission starts.
        Account.Instance.CurrentShipIndex = 4;
        var menu = FirstRun();

        Assert.Equal("2024-03-11T00:00:00", Tomorrow());
        // The first run gives 3 shared rerolls, no completions, and slots 1 and 2 on entries 0 and
        // 1 of the missions array.
        Assert.Equal(new[] { 3, 0, 0, 0, 1 }, new[] { "missionRerolls", "dailyMission1Completed", "dailyMission2Completed", "dailyMission1Number", "dailyMission2Number" }.Select(Pref));
        Assert.All(menu.counters, c => Assert.Equal("3", c.text));
        // 150 easy cash shows as 300 and the gold as 10; Mission30 shows 1000 (2 × 500) and 30.
        Assert.Equal(new[] { "Mission05 title", "Mission05 text", "300", "10" }, new[] { menu.panel1.missionName, menu.panel1.missionDescription, menu.panel1.Money, menu.panel1.gold }.Select(t => t.text));
        Assert.Equal(new[] { "Mission30 title", "1000", "30" }, new[] { menu.panel2.missionName, menu.panel2.Money, menu.panel2.gold }.Select(t => t.text));
        EngineLoop.Step(0.1f);
        // The timer format does not pad the seconds, so 1 h 20 min reads "1:20:0".
        Assert.All(menu.timers, t => Assert.Equal("1:20:0", t.text));
        // A second panel built the same day reads the saved slots and rerolls rather than drawing
        // again.
        var again = DailyHost.Build(m05, m30);
        Assert.Equal(new[] { "Mission05 title", "300", "Mission30 title", "1000", "3" }, new[] { again.panel1.missionName, again.panel1.Money, again.panel2.missionName, again.panel2.Money, again.counters[0] }.Select(t => t.text));

        // Difficulty 2 is hard: 2 × 400 = 800 cash, and the gold stays 25.
        menu.handler.SetMission1Difficulty(2);
        Assert.Equal(new[] { "800", "25" }, new[] { menu.panel1.Money.text, menu.panel1.gold.text });
        // DontDestroyOnLoad keeps the handler alive through the scene loads that StartMission1
        // triggers.
        UnityEngine.Object.DontDestroyOnLoad(menu.handler.gameObject);
        menu.handler.StartMission1();
        // Slot 1, mission 5 taken from the name "Mission05", difficulty 2, the briefing's static
        // mission, and the saved ship index 4.
        Assert.Equal(new[] { 1, 5, 2, 5, 4 }, new[] { flow.dailyMissionNumber, flow.CurrentMission, flow.Difficulty, MissionBriefing.staticCurrentMission, Pref("CurrentShipIndex") });
        Assert.False(flow.ShowAdvertisement);
        // The wait is capped at 20 steps (2 s), so a flow that never becomes ready fails the
        // asserts below instead of hanging.
        for (int i = 0; i < 20 && !flow.CanStartGame; i++)
            EngineLoop.Step(0.1f);

        // The expected load order is the level scene, the shared scenes, and then the mission
        // scene itself.
        Assert.Equal(new[] { "Level_Scene", "Essentials", "VictoryAnimation", "DefeatAnimation", "Mission5" }, FlowHost.LoadedScenes());
        Assert.True(flow.CanStartGame && flow.isDailyMission && !flow.isSpecialMission);
        // The game can start while the 10 s fake load has barely begun. Running the full 10 s then
        // brings the progress to exactly 1.
        Assert.InRange(screen.Progress, 0.01f, 0.1f);
        // The objective line is written as "- " plus the text plus a newline.
        Assert.Equal(new[] { "brief 5", "Operation 5", "- sink 5" + Environment.NewLine }, new[] { briefing.briefingText.text, briefing.missionName.text, briefing.missionObjectives.text });
        Assert.False(briefing.hint.activeSelf);
        EngineLoop.RunFor(10f, 0.1f);
        Assert.Equal(1f, screen.Progress);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Theory]
    [InlineData("Mission30", 2, "CampaignBulge")]
    [InlineData("Mission36", 1, "CampaignBaltics")]
    public void TheMissionNumberPicksTheLevelScene(string asset, int slot, string level)
    {
        // Substring(7) skips "Mission", so "Mission36" gives 36, the mission number and scene
        // index.
        int number = int.Parse(asset.Substring(7));
        FlowHost.RegisterScenes(number);
        var (flow, _, _) = FlowHost.Globals();
        WelbeVel.TimeTools.ProtectedTime.CurrentUTCTime = Evening;
        // The list holds a single mission, so either slot is expected to start it.
        var menu = DailyHost.Build(DailyHost.Mission(asset, 1, 1, 1, 1, 1, 1));
        UnityEngine.Object.DontDestroyOnLoad(menu.handler.gameObject);

        if (slot == 1) menu.handler.StartMission1(); else menu.handler.StartMission2();
        // Running 2 s gives the flow enough steps to load every scene in the list.
        EngineLoop.RunFor(2f, 0.1f);

        Assert.Equal(new[] { level, "Essentials", "VictoryAnimation", "DefeatAnimation", asset }, FlowHost.LoadedScenes());
        Assert.Equal(number, flow.CurrentMission);
        Assert.Equal(slot, flow.dailyMissionNumber);
        Assert.True(flow.isDailyMission);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void DailyVictoryPaysDoubleCashWithoutHalvingAndTheMenuGreysItOut()
    {
        var (flow, _, _) = FlowHost.Globals();
        // FirstRun saves a day's daily state, and destroying its handler leaves only that saved
        // state behind.
        UnityEngine.Object.Destroy(FirstRun().handler.gameObject);
        EventManager.SetMission(5);
        EventManager.SetDifficulty(2);
        flow.isDailyMission = true;
        flow.dailyMissionNumber = 1;
        // Mission 5 is marked as already beaten on difficulty 2, in plain prefs. The test name
        // ties this to halving, and the daily cash below still comes out doubled.
        PlayerPrefs.SetInt("Completed5Difficulty2", 1);
        var ship = new GameObject("Ship");
        ship.SetActive(false);
        ship.AddComponent<ShipObject>().ShipData = ScriptableObject.CreateInstance<PlayerShipData>();
        Make<Database>("Database", d => d.Tanks.Add(new Database.Tank { Prefab = ship }));
        Make<GameStats>("Stats");
        var victory = Make<MissionFinishUI>("Victory", ui =>
        {
            ui.FailType = MissionFinishUI.eFailType.Complete;
            ui.Difficultys = new[] { "Easy", "Normal", "Hard" }.Select(d => new MissionFinishUI.DifficultyInfo { Difficulty = d }).ToArray();
            ui.DifficultyText = FlowHost.Text("Difficulty", ui.transform);
            ui.menuBtn = new GameObject("Menu").transform;
            ui.nextBtn = new GameObject("Next").transform;
            ui.ReplayBTN = new GameObject("Replay").transform;
            ui.UpgradesBTN = new GameObject("Upgrades").transform;
            ui.MissionRewardBar = new MissionFinishUI.StatsBar(); ui.GoldenShipBonus = new MissionFinishUI.StatsBar();
            ui.UnitsDestroyedBar = new MissionFinishUI.StatsBar(); ui.ItemDropsBar = new MissionFinishUI.StatsBar();
            ui.RepairBar = new MissionFinishUI.StatsBar(); ui.TotalBar = new MissionFinishUI.StatsBar();
            ui.CurrentCurrency = new MissionFinishUI.StatsBar { CashText = FlowHost.Text("Cash", ui.transform), GoldText = FlowHost.Text("Gold", ui.transform) };
        });
        // The reward is the same 400 cash and 25 gold on every difficulty.
        var reward = new Mission.MissionReward(400, 25);
        MissionEvents.RegisterMissionData(new Mission.MissionData("Mission05", "", 5, reward, reward, reward));

        MissionEvents.MissionComplete();

        // 2 × 400 = 800 cash and 25 gold are paid, and only slot 1's completion is recorded.
        Assert.Equal(new[] { 800, 25, 1, 0 }, new[] { Account.Instance.SoftCurrency, Account.Instance.HardCurrency, Pref("dailyMission1Completed"), Pref("dailyMission2Completed") });
        // A daily victory hides both the replay and the next buttons.
        Assert.Equal(new[] { false, false }, Shown(victory.ReplayBTN.gameObject, victory.nextBtn.gameObject));
        // The video pays the daily reward once more, doubled and not halved.
        Make<LevelManager>("Levels");
        victory.RewardVideo = Make<WelbeVel.UI.UIButton>("Video");
        // SendMessage calls the handler by name. The video pays 800 cash and 25 gold more, for
        // totals of 1600 and 50.
        victory.SendMessage("RewardVideoComplete");
        Assert.Equal((1600, 50), (Account.Instance.SoftCurrency, Account.Instance.HardCurrency));
        var menu = DailyHost.Build(m05, m30);
        // With one completion and rerolls left, the menu greys out slot 1 and shows the refresh
        // text instead of the all-done text.
        Assert.Equal(new[] { true, true, false, false }, Shown(menu.refreshText, menu.deactive1, menu.deactive2, menu.completedText));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void RerollsAreSharedAndSavedAndBothDoneWithoutRerollsShowsOnlyTheCompletedText()
    {
        FlowHost.Globals();
        var menu = FirstRun();
        // Marks slot 1 done and rebuilds, so the panel's startup greys that slot out.
        SecurePlayerPrefs.SetInt("dailyMission1Completed", 1);
        UnityEngine.Object.Destroy(menu.handler.gameObject);
        menu = DailyHost.Build(m05, m30);
        Assert.True(menu.deactive1.activeSelf);

        // The reroll spends one of the shared rerolls (3 to 2) and clears slot 1's completion.
        // Slot 1 draws entry 1, Mission30.
        menu.handler.RefreshMission1();
        Assert.Equal(new[] { 2, 0, 1 }, new[] { "missionRerolls", "dailyMission1Completed", "dailyMission1Number" }.Select(Pref));
        // Both counters show the same 2 because the rerolls are shared between slots.
        Assert.All(menu.counters, c => Assert.Equal("2", c.text));
        Assert.False(menu.deactive1.activeSelf);
        Assert.Equal("Mission30 title", menu.panel1.missionName.text);
        // The two ad refreshes use up the two remaining rerolls. After a step, both reroll buttons
        // are hidden.
        menu.handler.WatchAdForRefresh(1);
        menu.handler.WatchAdForRefresh(2);
        EngineLoop.Step(0.1f);
        Assert.Equal(0, Pref("missionRerolls"));
        Assert.Equal(new[] { false, false }, Shown(menu.rerollObj));

        // With both slots done and no rerolls left, only the all-done text shows and the refresh
        // text stays hidden.
        SecurePlayerPrefs.SetInt("dailyMission1Completed", 1);
        SecurePlayerPrefs.SetInt("dailyMission2Completed", 1);
        var done = DailyHost.Build(m05, m30);
        Assert.Equal(new[] { true, true, true, false }, Shown(done.completedText, done.deactive1, done.deactive2, done.refreshText));
        Assert.All(done.counters, c => Assert.Equal("0", c.text));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ANewDayResetsTheMissionsAndRerollsWhetherOpenOrClosed()
    {
        FlowHost.Globals();
        UnityEngine.Object.Destroy(FirstRun().handler.gameObject);
        SecurePlayerPrefs.SetInt("dailyMission1Completed", 1);
        SecurePlayerPrefs.SetInt("dailyMission2Completed", 1);
        // The exhausted state is saved before the build, so the open panel starts with nothing to
        // reroll.
        SecurePlayerPrefs.SetInt("missionRerolls", 0);
        var open = DailyHost.Build(m05, m30);
        EngineLoop.Step(0.1f);
        Assert.Equal(new[] { false, false }, Shown(open.rerollObj));

        // One second past the saved midnight, the next step of the open panel resets the day.
        WelbeVel.TimeTools.ProtectedTime.CurrentUTCTime = new DateTime(2024, 3, 11, 0, 0, 1, DateTimeKind.Utc);
        EngineLoop.Step(0.1f);
        Assert.Equal(new[] { 3, 0, 0 }, new[] { "missionRerolls", "dailyMission1Completed", "dailyMission2Completed" }.Select(Pref));
        // After the reset, "tomorrow" moves on to the following midnight.
        Assert.Equal("2024-03-12T00:00:00", Tomorrow());
        Assert.All(open.counters, c => Assert.Equal("3", c.text));
        Assert.Equal(new[] { false, false, false, false, true, true }, Shown(open.completedText, open.refreshText, open.deactive1, open.deactive2, open.rerollObj[0], open.rerollObj[1]));
        EngineLoop.Step(0.1f);
        // One second after midnight, the time left until the next midnight reads 23:59:59.
        Assert.All(open.timers, t => Assert.Equal("23:59:59", t.text));

        UnityEngine.Object.Destroy(open.handler.gameObject);
        SecurePlayerPrefs.SetInt("dailyMission1Completed", 1);
        SecurePlayerPrefs.SetInt("missionRerolls", 1);
        // With the panel closed and the clock past the saved midnight, the reset happens when the
        // next panel activates, not on a step.
        WelbeVel.TimeTools.ProtectedTime.CurrentUTCTime = new DateTime(2024, 3, 12, 8, 0, 0, DateTimeKind.Utc);
        var closed = DailyHost.Build(m05, m30);
        Assert.Equal(new[] { 3, 0 }, new[] { "missionRerolls", "dailyMission1Completed" }.Select(Pref));
        Assert.Equal("2024-03-13T00:00:00", Tomorrow());
        Assert.Equal(new[] { false, false }, Shown(closed.refreshText, closed.deactive1));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ABriefingWithoutAMissionLevelOnlyWarns()
    {
        // With mission level 0, the briefing leaves its texts at "-" and shows the hint, and
        // nothing throws.
        MissionBriefing.SetMissionLevel(0);
        var briefing = Briefing(0);
        Assert.Equal("-", briefing.briefingText.text);
        Assert.True(briefing.hint.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
