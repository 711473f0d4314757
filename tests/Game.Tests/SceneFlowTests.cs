/*
 * Tests scene flow. FlowHost registers the build scenes and numbered mission scenes and builds the
 * objects kept across loads: account, loading screen with progress bar, and LoadInScenes. Tests
 * start missions through the daily handler, result buttons, EventManager calls, the endless button
 * or a SceneLoader. They check which scenes end up loaded, the mission state LoadInScenes holds,
 * and the loading screen's progress and visibility as fixed time steps pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelbeVel.LoadingScreen;
using WelbeVel.UI;
using Xunit;
using static TestHost;

// What the scenes hold, built as the editor would: objects made inactive, fields set, then enabled.
internal static class FlowHost
{
    /// <summary>
    /// Each name is registered under its array index as build index, so GUI is build index 1, which
    /// the abort test checks.
    /// </summary>
    internal static readonly string[] BuildScenes =
    {
        "StartUpScene", "GUI", "Level_Scene", "CampaignBulge", "CampaignBaltics", "Essentials",
        "VictoryAnimation", "DefeatAnimation", "Endless",
    };

    /// <summary>Registers the build scenes, then MissionN for every mission given (builder optional).</summary>
    internal static void RegisterScenes(Dictionary<int, Action> missions)
    {
        for (int i = 0; i < BuildScenes.Length; i++)
            SceneManager.RegisterScene(i, BuildScenes[i]);
        // Missions go under 100 plus their number, clear of the build indices; a builder, when
        // given, runs on each load of that scene, as the restart test counts.
        foreach (var m in missions)
            SceneManager.RegisterScene(100 + m.Key, "Mission" + m.Key, m.Value);
    }

    internal static void RegisterScenes(params int[] missions)
    {
        // Each number gets a null builder; calling with no numbers registers only the build
        // scenes, and a repeated number makes ToDictionary throw.
        RegisterScenes(missions.ToDictionary(m => m, m => (Action)null));
    }

    internal static Text Text(string name, Transform parent, string value = "")
    {
        var text = Make<Text>(name, null, parent);
        text.text = value;
        return text;
    }

    /// <summary>The objects kept across scene loads (after the boot scene's prefs key): account, loading screen (with its bar and screen) and LoadInScenes.</summary>
    internal static (LoadInScenes flow, LoadingScreen screen, Text percent) Globals(float fakeLoadTime = 1f)
    {
        var account = Make<Account>("Account");
        UnityEngine.Object.DontDestroyOnLoad(account.gameObject);

        var root = new GameObject("LoadingScreen");
        // The root is inactive while the fake load time, Screen child and percent text are set, so
        // both components see them when enabled.
        root.SetActive(false);
        var screen = root.AddComponent<LoadingScreen>();
        screen.FakeLoadTime = fakeLoadTime;
        screen.Screen = Child(root.transform, "Screen");
        var bar = root.AddComponent<ProgressBar>();
        bar.Text = Text("Percent", root.transform);
        root.SetActive(true);

        var flow = Make<LoadInScenes>("LoadInScenes");
        return (flow, screen, bar.Text);
    }

    internal static string[] LoadedScenes()
    {
        // Names come back in SceneManager's index order, which the tests compare as whole arrays.
        return Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).ToArray();
    }
}

public class SceneFlowTests : TestHost
{
    /// <summary>
    /// The mission's shared scenes load first, level scene leading, and the mission scene comes
    /// last.
    /// </summary>
    static readonly string[] Mission3Scenes = { "Level_Scene", "Essentials", "VictoryAnimation", "DefeatAnimation", "Mission3" };

    [Fact]
    public void DailyMissionLoadsItsScenesAndStartsTheGameOnce()
    {
        AudioSource music = null;
        FlowHost.RegisterScenes(new Dictionary<int, Action>
        {
            [3] = () => music = Make<AudioSequencePlayer>("Music", p =>
            {
                p.gameObject.AddComponent<AudioSource>();
                p.PlayList = new List<AudioData> { new AudioData { Clip = AudioClip.Create("theme", 44100, 1, 44100, false), Loop = true } };
            }).GetComponent<AudioSource>(),
        });
        var (flow, screen, percent) = FlowHost.Globals();
        var daily = DailyHost.Build(DailyHost.Mission("Mission03", 100, 5, 200, 10, 300, 15));
        UnityEngine.Object.DontDestroyOnLoad(daily.handler.gameObject);
        EngineLoop.Step(0.1f);
        int started = 0;
        LoadInScenes.OnDoneHandler += () => started++;

        daily.handler.SetMission1Difficulty(1);
        daily.handler.StartMission1();

        Assert.Equal(3, flow.CurrentMission);
        Assert.Equal(1, flow.Difficulty);
        Assert.Equal(1, flow.dailyMissionNumber);
        Assert.Equal(3, MissionBriefing.staticCurrentMission);
        // Up to twenty 0.1 s steps (2 s) are allowed for the scenes to load; the game must not
        // have started yet.
        for (int i = 0; i < 20 && !flow.CanStartGame; i++)
            EngineLoop.Step(0.1f);
        Assert.True(flow.CanStartGame);
        Assert.True(flow.isDailyMission);
        Assert.False(flow.isSpecialMission);
        Assert.Equal(Mission3Scenes, FlowHost.LoadedScenes());
        Assert.True(screen.Screen.activeSelf);
        Assert.Equal(0, started);

        // With a fake load time of 1 s, 1.5 s later the bar reads 100%, the screen is hidden and
        // the done event has fired exactly once.
        EngineLoop.RunFor(1.5f, 0.1f);
        Assert.Equal(1f, screen.Progress);
        Assert.Equal("100%", percent.text);
        Assert.False(screen.Screen.activeSelf);
        Assert.Equal(1, started);
        Assert.True(music.isPlaying);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ResultButtonsLoadTheNextMissionRestartAndGoBackToTheMenu()
    {
        int mission4Built = 0;
        FlowHost.RegisterScenes(new Dictionary<int, Action> { [3] = null, [4] = () => mission4Built++ });
        var (flow, screen, _) = FlowHost.Globals();
        // Mission 3 at difficulty 2 is set before Next, so the load must move to mission 4 and
        // keep difficulty 2.
        EventManager.SetMission(3);
        EventManager.SetDifficulty(2);
        EngineLoop.Step(0.1f);

        var next = Make<GamePlayButtonUI>("Next", b => b.Type = GamePlayButtonUI.ButtonType.NextMission);
        next.GetComponent<UIButton>().onClick.Invoke();
        // The click resets progress to 0 at once, before any step runs.
        Assert.Equal(0.0f, screen.Progress);
        EngineLoop.RunFor(1.5f, 0.1f);
        Assert.Equal(new[] { "Level_Scene", "Essentials", "VictoryAnimation", "DefeatAnimation", "Mission4" }, FlowHost.LoadedScenes());
        Assert.Equal(4, flow.CurrentMission);
        Assert.Equal(2, flow.Difficulty);
        Assert.Equal(2, flow.CurrentCampaign);
        Assert.Equal(4, MissionBriefing.staticCurrentMission);
        Assert.Equal(1f, screen.Progress);

        Make<GamePlayButtonUI>("Restart", b => b.Type = GamePlayButtonUI.ButtonType.RestartMission)
            .GetComponent<UIButton>().onClick.Invoke();
        EngineLoop.RunFor(1.5f, 0.1f);
        // The builder ran twice, once for Next and once for Restart, so restarting loads the
        // mission scene again.
        Assert.Equal(2, mission4Built);
        Assert.Equal(4, flow.CurrentMission);

        Make<AbortMission>("Abort").OnAbortButton();
        EngineLoop.RunFor(1.5f, 0.1f);
        // Aborting leaves only GUI loaded and active, and the same LoadInScenes object is still
        // the instance.
        Assert.Equal(new[] { "GUI" }, FlowHost.LoadedScenes());
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.True(LoadInScenes.Instance == flow);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Theory]
    [InlineData(27, "Level_Scene", "Mission28")]
    [InlineData(28, "CampaignBulge", "Mission29")]
    [InlineData(34, "CampaignBulge", "Mission35")]
    [InlineData(35, "CampaignBaltics", "Mission36")]
    [InlineData(39, "GUI", null)]
    public void NextMissionPicksTheLevelSceneByNumberAndTheLastGoesToTheMenu(int from, string level, string mission)
    {
        // In the shown cases the first scene depends on the next mission's number: 28 gets
        // Level_Scene, 29 and 35 CampaignBulge, 36 CampaignBaltics; from 39 only GUI loads and the
        // mission number stays put.
        FlowHost.RegisterScenes(28, 29, 35, 36);
        var (flow, _, _) = FlowHost.Globals();
        EventManager.SetMission(from);

        EventManager.LoadNextMission();
        EngineLoop.RunFor(1.5f, 0.1f);

        Assert.Equal(level, FlowHost.LoadedScenes()[0]);
        Assert.Equal(mission, FlowHost.LoadedScenes().ElementAtOrDefault(4));
        Assert.Equal(mission == null ? from : from + 1, flow.CurrentMission);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PlayEndlessLoadsEndlessAfterTheSharedScenesAndClearsTheMissionKind()
    {
        FlowHost.RegisterScenes();
        var (flow, screen, _) = FlowHost.Globals();
        // The daily flag is set first so the test can see PlayEndless clear it.
        flow.isDailyMission = true;

        Make<PlayEndless>("Play").GetComponent<UIButton>().onClick.Invoke();
        EngineLoop.RunFor(1.5f, 0.1f);

        Assert.Equal(new[] { "Level_Scene", "Essentials", "VictoryAnimation", "DefeatAnimation", "Endless" }, FlowHost.LoadedScenes());
        Assert.False(flow.isDailyMission);
        Assert.Equal(1f, screen.Progress);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LoadingScreenWidgetsRefreshOnEveryLoad()
    {
        FlowHost.RegisterScenes(1, 2);
        for (int i = 0; i < 7; i++)
            I2.Loc.LocalizationManager.AddTerm("English", "Loading Screen Tips/Tip " + i, "tip " + i);
        I2.Loc.LocalizationManager.AddTerm("English", "Loading Screen Tips/Tip Ad", "ad tip");
        // A 10 s fake load keeps the screen up long enough to watch the dots grow: one by 1 s, two
        // by 3 s, three by 5 s.
        var (flow, screen, _) = FlowHost.Globals(fakeLoadTime: 10f);
        var parent = screen.Screen.transform;
        var dots = Make<LoadingText>("Dots", t => t.textComponent = FlowHost.Text("Label", t.transform, "Loading"), parent);
        var textures = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1) };
        var image = Make<LoadingScreenImage>("Image", s => { s.gameObject.AddComponent<RawImage>(); s.Screens = textures; }, parent);
        var tips = Make<LoadingScreenTips>("Tips", t => t.text = FlowHost.Text("Tip", t.transform), parent);
        EngineLoop.Step(0.1f);
        // Before any load the loading screen starts hidden.
        Assert.False(screen.Screen.activeSelf);

        EventManager.SetMission(1);
        EventManager.LoadNextMission();
        EngineLoop.RunFor(1f, 0.1f);
        Assert.Equal("Loading.", dots.textComponent.text);
        EngineLoop.RunFor(2f, 0.1f);
        Assert.Equal("Loading..", dots.textComponent.text);
        EngineLoop.RunFor(2f, 0.1f);
        Assert.Equal("Loading...", dots.textComponent.text);
        var rawImage = image.GetComponent<RawImage>();
        Assert.Same(textures[0], rawImage.texture);
        Assert.Contains(tips.text.text, Enumerable.Range(0, 7).Select(i => "tip " + i).Append("ad tip"));

        EngineLoop.RunFor(8f, 0.1f);
        Assert.False(screen.Screen.activeSelf);
        // After the 13 s load the screen is hidden; the restart shows the second texture at once,
        // so the image moves on with each load.
        EventManager.RestartMission();
        Assert.Same(textures[1], rawImage.texture);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ASceneHoldingStartFakeLoadingOpensWithAFullFakeLoad()
    {
        FlowHost.RegisterScenes();
        // GUI is registered again under build index 1, now with a builder that adds
        // StartFakeLoading to the scene.
        SceneManager.RegisterScene(1, "GUI", () => Make<StartFakeLoading>("FakeLoad"));
        var (_, screen, _) = FlowHost.Globals(fakeLoadTime: 2f);
        var loader = Make<SceneLoader>("SceneLoader");

        loader.LoadScenes(new[] { "GUI", "Essentials" });
        EngineLoop.RunFor(1f, 0.1f);
        Assert.Equal(new[] { "GUI", "Essentials" }, FlowHost.LoadedScenes());
        Assert.True(screen.Screen.activeSelf);
        // With a 2 s fake load, progress lies between 0.2 and 0.5 after 1 s, and reaches 1 with
        // the screen hidden by 2.6 s.
        Assert.InRange(screen.Progress, 0.2f, 0.5f);
        EngineLoop.RunFor(1.6f, 0.1f);
        Assert.Equal(1f, screen.Progress);
        Assert.False(screen.Screen.activeSelf);
        Assert.True(SceneLoader.Instance == loader);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
