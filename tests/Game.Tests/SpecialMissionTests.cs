/*
 * Plays special missions in a built mission world and checks winning, failing, rewards, difficulty
 * scaling and unlocks. Play seeds the completedSpecialMission counter and the EventManager's
 * special mission and difficulty before adding the mission, and it counts each ObjectiveSuccess in
 * successes. The other counters and the account, victory and levels objects come from the
 * MissionSceneHost base. Time advances only through the engine loop, so a 20 s limit is passed by
 * stepping rather than by waiting.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SpecialMissionTests : MissionSceneHost
{
    int successes;

    /// <summary>
    /// Medium rewards of 300 cash and 20 gold. Modifiers are kept in the order given, and the
    /// difficulty facts read the entry at index 1 under difficulty 1, so Data(null, x) puts x where
    /// it is read.
    /// </summary>
    SpecialMissionDataObject Data(params SpecialMissionDataObject.Difficulty[] modifiers)
    {
        var data = ScriptableObject.CreateInstance<SpecialMissionDataObject>();
        data.SubTitle = "Raid";
        data.MediumMoneyReward = 300;
        data.MediumGoldReward = 20;
        data.DifficultyModifiers = new List<SpecialMissionDataObject.Difficulty>(modifiers);
        return data;
    }

    SpecialMission Play(int special, params MissionObjective[] objectives)
    {
        BuildWorld(rewardMultiplier: 1f);
        SecurePlayerPrefs.SetInt("completedSpecialMission", special);
        // Difficulty 1 is the one the victory screen shows as Normal.
        EventManager.SetSpecialMission(special);
        EventManager.SetDifficulty(1);
        var mission = AddMission<SpecialMission>(Data(), (uint)special, null, objectives);
        // Counted once per objective, so completing two objectives at once adds 2.
        mission.ObjectiveSuccess += () => successes++;
        return mission;
    }

    [Fact]
    public void SpecialMissionIsPlayedWonPaidAndUnlocksTheNext()
    {
        // The mission is won when its 20 s limit runs out.
        var first = Play(2, Objective(TimeLimit(20f, true)));
        EngineLoop.Step(0.1f);
        Assert.Equal(1, begun);
        Assert.Equal(new[] { "Objectives 1/1 | Time <color=orange>00:20</color>" }, shown);

        // At 19.9 s in total, the limit has not yet run out; the next second passes it.
        EngineLoop.RunFor(19.8f, 0.1f);
        Assert.Equal(0, specialCompleted);
        EngineLoop.RunFor(1f, 0.1f);

        Assert.Equal((1, 0, 1), (specialCompleted, completed, successes));
        // Winning special 2 while the counter is 2 moves it to 3, which unlocks the next mission.
        Assert.Equal(3, SecurePlayerPrefs.GetInt("completedSpecialMission"));
        Assert.Equal(1, PlayerPrefs.GetInt("CompletedSpecial2Difficulty1"));
        Assert.Equal(1, PlayerPrefs.GetInt("AskToRate"));
        Assert.Equal("Normal", victory.DifficultyText.text);
        // The first clear pays the full reward and gold, and so does the rewarded video.
        Assert.Equal((300, 20), (account.SoftCurrency, account.HardCurrency));
        victory.RewardVideo = Make<WelbeVel.UI.UIButton>();
        // The rewarded video pays the first-clear reward again: 300 + 300 cash and 20 + 20 gold.
        victory.SendMessage("RewardVideoComplete");
        Assert.Equal((600, 40), (account.SoftCurrency, account.HardCurrency));

        // A death after the win does not fail the mission.
        EventManager.PlayerKilled();
        Assert.Equal(0, failed);

        // Won again: the replay rate, half cash and no gold.
        Object.Destroy(first.gameObject);
        EngineLoop.Step(0.1f);
        AddMission<SpecialMission>(Data(), 2, null, Objective(TimeLimit(20f, true)));
        EngineLoop.Step(0.1f);
        MissionEvents.ExternalCompleteMission();
        // The replay pays 750 - 600 = 150 cash and no gold.
        Assert.Equal((2, 750, 40), (specialCompleted, account.SoftCurrency, account.HardCurrency));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ExternalCompleteFinishesEveryRemainingObjective()
    {
        Play(2, Objective(TimeLimit(20f, true)), Objective(TimeLimit(20f, true)));
        EngineLoop.Step(0.1f);

        MissionEvents.ExternalCompleteMission();

        // Both objectives complete on the one call: successes reaches 2, while objectivesCompleted
        // and specialCompleted each reach 1.
        Assert.Equal((1, 1, 2), (objectivesCompleted, specialCompleted, successes));
        Assert.Equal(0, completed);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void DeathMidMissionFailsItOnceAndUnlocksNothing()
    {
        Play(2, Objective(TimeLimit(20f, true)));
        EngineLoop.Step(0.1f);

        // The second death and running past the 20 s limit change nothing after the first failure.
        EventManager.PlayerKilled();
        EventManager.PlayerKilled();
        EngineLoop.RunFor(21f, 0.1f);

        Assert.Equal((1, 0), (failed, specialCompleted));
        Assert.Equal(2, SecurePlayerPrefs.GetInt("completedSpecialMission"));
        Assert.Equal(0, PlayerPrefs.GetInt("CompletedSpecial2Difficulty1"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void RequestDifficultyScalesByShipDistanceWithAFloorOfHalf()
    {
        var mission = Play(2);
        // Worked values under difficulty 1: on ship 0 with target ship 2 (two ships lower), 1 +
        // 0.2 + 2 x 0.15 = 1.5.
        var lower = new SpecialMissionDataObject.Difficulty { BaseDifficultyModifier = 0.2f, TargetShip = 2, IncreasePerLowerShip = 0.15f };
        var higher = new SpecialMissionDataObject.Difficulty { BaseDifficultyModifier = -0.7f, TargetShip = 3, IncreasePerHigherShip = 0.1f };

        SetField(mission, "Data", Data(null, lower));
        account.CurrentShipIndex = 0;
        Assert.Equal(1.5f, EventManager.RequestDifficulty(), 4);

        SetField(mission, "Data", Data(null, higher));
        account.CurrentShipIndex = 4;
        // On ship 4 with target ship 3 (one ship higher), 1 - 0.7 + 0.1 = 0.4, which the floor
        // raises to 0.5.
        Assert.Equal(0.5f, EventManager.RequestDifficulty(), 4);

        SetField(mission, "Data", Data(lower));
        // A modifier at index 0 is not read under difficulty 1, so the value stays 1.
        Assert.Equal(1f, EventManager.RequestDifficulty(), 4);

        // MissionData with null rewards pays nothing at difficulty 3.
        var reward = new SpecialMission.MissionData("", "", 2, null, null, null).GetDifficultyReward(3);
        Assert.Equal((0, 0), (reward.SoftCurrencyReward, reward.HardCurrencyReward));
    }

    // Special mission 1 replayed on normal, with 3 unlocked and campaign 1's last level played
    // before: nothing more unlocks, and only its own next difficulty opens, saved.
    [Fact]
    public void ReplayingAnEarlierSpecialMissionUnlocksNoMissionAndOnlyItsOwnDifficulty()
    {
        Play(1, Objective(TimeLimit(1f, true)));
        SecurePlayerPrefs.SetInt("completedSpecialMission", 3);
        EventManager.SetMission(3);
        EventManager.SetSpecialMission(1);

        EngineLoop.RunFor(2f, 0.1f);

        Assert.Equal((1, 3), (specialCompleted, SecurePlayerPrefs.GetInt("completedSpecialMission")));
        // Special 1's difficulty rises to 2, the campaign's level-1 difficulty stays at 0, and the
        // saved XML holds the 2.
        Assert.Equal((2, 0), (levels.GetSpecialDifficultyUnlocked(1), levels.GetDifficultyUnlocked(1)));
        Assert.Contains("<int>2</int>", PlayerPrefs.GetString("SpecialDifficultyUnlocked"));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
