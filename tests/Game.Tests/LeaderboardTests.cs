/*
 * Tests the endless-mode leaderboard flow against the host's fake Social platform. It covers
 * posting the run's kills to the board that matches the current tank, saving the kills when signed
 * out, swapping the logged-in and logged-out panels, and the leaderboard and achievements buttons.
 * Scene builds the result screen in order: Account, Database, EndlessManager, then
 * LeaderboardHighscore last, once the objects it reads exist. Logs captures console output so
 * tests can check the scripts' messages.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LeaderboardTests : TestHost
{
    /// <summary>
    /// Scene fills these fields, and the tests assert on them afterwards.
    /// </summary>
    GameObject notLoggedIn, loggedIn;
    Text worldRank, socialRank, tankName;

    static void Click<T>() where T : Component
    {
        Click(UnityEngine.Object.FindObjectOfType<T>());
    }

    /// <summary>
    /// The prefab is inactive and carries a ShipObject whose data holds the display name. The
    /// highscore panel shows that name, so the Panther tank displays as "Panther".
    /// </summary>
    static Database.Tank Tank(string id, TankType type, string uiName)
    {
        var prefab = new GameObject(id);
        prefab.SetActive(false);
        var data = ScriptableObject.CreateInstance<PlayerShipData>();
        data.UIFriendlyName = uiName;
        prefab.AddComponent<ShipObject>().ShipData = data;
        return new Database.Tank { ID = id, TankType = type, Prefab = prefab };
    }

    // The endless result scene: Account on tank 1, the tank list, a run of 42 kills, then the
    // highscore panel.
    LeaderboardHighscore Scene(bool postOnStart, params LeaderboardHighscore.LeaderboardData[] ids)
    {
        // Index 1 selects the second tank added below, DE_Panther, so board_panther is the board
        // that matches.
        SecurePlayerPrefs.SetInt("CurrentShipIndex", 1);
        MakeUi<Account>();
        MakeUi<Database>(d =>
        {
            d.Tanks.Add(Tank("US_Sherman", TankType.US_Sherman, "Sherman"));
            d.Tanks.Add(Tank("DE_Panther", TankType.DE_Panther, "Panther"));
        });
        var spawns = new GameObject("Spawns").transform;
        // The endless manager gets an empty spawn parent and no enemies. The 42 kills set next are
        // the score the tests expect to be posted or saved.
        MakeUi<EndlessManager>(e => { e.SpawnsParent = spawns; e.Enemies = new EndlessManager.EndlessEnemy[0]; });
        EndlessManager.Instance.TotalWaveStats.Kills = 42;

        notLoggedIn = new GameObject("NotLoggedIn");
        loggedIn = new GameObject("LoggedIn");
        worldRank = MakeUi<Text>();
        socialRank = MakeUi<Text>();
        tankName = MakeUi<Text>();
        return MakeUi<LeaderboardHighscore>(h =>
        {
            h.LeaderboardIDs = ids;
            h.NotLoggedInState = notLoggedIn;
            h.LoggedInState = loggedIn;
            h.WorldRank = worldRank;
            h.SocialRank = socialRank;
            h.TankName = tankName;
            h.PostScoreOnStart = postOnStart;
        });
    }

    static LeaderboardHighscore.LeaderboardData Board(TankType type, string id)
    {
        return new LeaderboardHighscore.LeaderboardData { TankType = type, LeaderBoardID = id };
    }

    /// <summary>
    /// Authenticating with a null callback signs the fake local user in.
    /// </summary>
    static void SignIn() { Social.localUser.Authenticate(null); }

    // Everything the scripts log while the action runs.
    static string Logs(Action action)
    {
        // Standard output and error both go to one writer, and Debug.printLogs is on only while
        // the action runs. The finally block restores both streams and the flag even if the action
        // throws.
        var writer = new StringWriter();
        TextWriter output = Console.Out, error = Console.Error;
        Console.SetOut(writer);
        Console.SetError(writer);
        Debug.printLogs = true;
        try { action(); }
        finally { Console.SetOut(output); Console.SetError(error); Debug.printLogs = false; }
        return writer.ToString();
    }

    [Fact]
    public void PostScoreOnStartReportsTheRunsKillsToTheCurrentTanksBoard()
    {
        SignIn();
        // Two boards are given, but only the Panther board matches tank 1, so exactly one score is
        // reported: 42 to board_panther.
        Scene(true, Board(TankType.US_Sherman, "board_a"), Board(TankType.DE_Panther, "board_panther"));

        EngineLoop.Step(0.1f);

        Assert.Single(Social.ReportedScores);
        Assert.Equal(42, Social.ReportedScores["board_panther"]);
        Assert.True(loggedIn.activeSelf);
        Assert.False(notLoggedIn.activeSelf);
        // While signed in, the kills are reported rather than kept under EndlessKills.
        Assert.False(ZPlayerPrefs.HasKey("EndlessKills"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SignedOutLeaderboardClickSignsInAndTheNextClickShowsTheBoard()
    {
        MakeUi<ShowLeaderboardsUI>();
        MakeUi<ShowAchievementsUI>();

        // The achievements button shows its UI even while signed out, and the click does not sign
        // the user in.
        Click<ShowAchievementsUI>();
        Assert.False(Social.localUser.authenticated);
        Assert.Equal(1, Social.achievementsUIShown);

        // While signed out, the first leaderboard click only signs in and shows nothing. The
        // second click shows the board.
        Click<ShowLeaderboardsUI>();
        Assert.True(Social.localUser.authenticated);
        Assert.Equal(0, Social.leaderboardUIShown);

        Click<ShowLeaderboardsUI>();
        Assert.Equal(1, Social.leaderboardUIShown);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SignedOutPanelsSwapOnlyWhenLogInSucceeds()
    {
        var highscore = Scene(false, Board(TankType.DE_Panther, "board_panther"));

        Assert.True(notLoggedIn.activeSelf);
        Assert.False(loggedIn.activeSelf);
        // Before any sign-in both ranks read "-". The tank name comes from the tank at index 1.
        Assert.Equal("-", worldRank.text);
        Assert.Equal("-", socialRank.text);
        Assert.Equal("Panther", tankName.text);

        // A refused sign-in leaves the signed-out panel showing.
        Social.refuseSignIn = true;
        highscore.LogIn();
        Assert.True(notLoggedIn.activeSelf);
        Assert.False(loggedIn.activeSelf);

        Social.refuseSignIn = false;
        highscore.LogIn();
        Assert.False(notLoggedIn.activeSelf);
        Assert.True(loggedIn.activeSelf);
        // After a successful sign-in the panels swap, and the ranks still read "-".
        Assert.Equal("-", worldRank.text);
        Assert.Equal("-", socialRank.text);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SignedOutPostSavesTheKillsAndTheReportFails()
    {
        Scene(true, Board(TankType.DE_Panther, "board_panther"));

        // Only the step is captured, so the logs hold the post attempt and not the scene build.
        string logs = Logs(() => EngineLoop.Step(0.1f));

        // Signed out, the 42 kills are saved under EndlessKills instead of being reported.
        Assert.Equal(42, ZPlayerPrefs.GetInt("EndlessKills"));
        Assert.Empty(Social.ReportedScores);
        Assert.Contains("Post score success: False", logs);
        // A board exists for the tank here, so the empty-ID error must not appear.
        Assert.DoesNotContain("Leaderboard ID is empty!", logs);
    }

    [Fact]
    public void NoBoardForTheTankLogsAnErrorAndTheReportFails()
    {
        SignIn();
        string logs = Logs(() =>
        {
            // The scene build is inside the capture so that messages logged while it is set up are
            // included. The only board is for the Sherman while tank 1 is the Panther, so no board
            // ID matches.
            Scene(true, Board(TankType.US_Sherman, "board_a"));
            EngineLoop.Step(0.1f);
        });

        Assert.Contains("leaderboardId is empty", logs);
        Assert.Contains("Error: Leaderboard ID is empty!", logs);
        Assert.Contains("Post score success: False", logs);
        Assert.Empty(Social.ReportedScores);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
