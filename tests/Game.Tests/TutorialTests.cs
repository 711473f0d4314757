using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;
using Xunit;

public class TutorialTests : TestHost
{
    // The ten parts the steering tutorial hides come first.
    static readonly string[] HudParts =
    {
        "Radar", "MissionObjectives", "Status", "Targetting", "NewControls/Fire", "NewControls/Power-Ups",
        "NewControls/Pauze", "NewControls/FireBTN", "NewControls/Boost", "NewControls/Zoom",
        "NewControls/Power-Ups/Airstrike", "NewControls/Power-Ups/Repair", "NewControls/Targetting/MissionTimeBG",
    };

    readonly Battle battle;
    GUIInputController hud;
    Player player;
    GameCamera gameCamera;

    public TutorialTests()
    {
        battle = new Battle();
    }

    // A mission scene: account and database, the player, the game camera and the HUD with its
    // special power buttons.
    void Scene()
    {
        battle.Essentials();
        MakeUi<LoadInScenes>();
        player = Object.Instantiate(battle.PlayerPrefab).GetComponent<Player>();
        var cameraGo = new GameObject("GameCamera");
        cameraGo.tag = "GameCamera";
        // Kept inactive so GameCamera wakes only when activated below, after the Main Camera child
        // exists.
        cameraGo.SetActive(false);
        gameCamera = cameraGo.AddComponent<GameCamera>();
        // Disabled so it gets no Update calls. The tutorial still sets its yaw.
        gameCamera.enabled = false;
        var view = new GameObject("Main Camera", typeof(Camera));
        view.tag = "MainCamera";
        view.transform.SetParent(cameraGo.transform, false);
        cameraGo.SetActive(true);
        hud = MakeUi<GUIInputController>(h =>
        {
            foreach (string path in HudParts)
            {
                Transform part = h.transform;
                foreach (string name in path.Split('/'))
                {
                    // Parents shared by several paths, such as NewControls, are found rather than
                    // made twice.
                    Transform child = part.Find(name) ?? new GameObject(name, typeof(RectTransform)).transform;
                    child.SetParent(part, false);
                    part = child;
                }
            }
        });
        var powers = Part("NewControls/Power-Ups").gameObject.AddComponent<SpecialPowers>();
        foreach (var type in new[] { SpecialType.Airstrike, SpecialType.Repair })
        {
            GameObject button = Part("NewControls/Power-Ups/" + type).gameObject;
            // Only Airstrike and Repair get buttons. Flamethrower has none.
            powers.Specials.Add(new SpecialPowers.Power { Type = type, Button = button.AddComponent<UIButton>(), Label = button.AddComponent<Text>() });
        }
    }

    Transform Part(string path)
    {
        return hud.transform.Find(path);
    }

    // The tutorial object with its pages as children, the first one showing.
    static T Tutorial<T>(int pages, System.Action<T> set = null) where T : UIPageSequence
    {
        return MakeUi<T>(t =>
        {
            for (int i = 0; i < pages; i++)
            {
                var page = new GameObject("Page" + i);
                page.transform.SetParent(t.transform, false);
                page.SetActive(i == 0);
            }
            set?.Invoke(t);
        });
    }

    // The one page showing, or -1.
    static int Page(Component sequence)
    {
        var shown = Enumerable.Range(0, sequence.transform.childCount).Where(i => sequence.transform.GetChild(i).gameObject.activeSelf).ToArray();
        // Both no page and several pages showing give -1, so two visible pages fail the test.
        return shown.Length == 1 ? shown[0] : -1;
    }

    ShootingTutorial StartShooting(int flamethrower, int repair, int airstrike)
    {
        Scene();
        var amounts = Account.Instance.SpecialPowerAmounts;
        (amounts[SpecialType.Flamethrower], amounts[SpecialType.Repair], amounts[SpecialType.Airstrike]) = (flamethrower, repair, airstrike);
        var tutorial = Tutorial<ShootingTutorial>(7);
        // Long enough to pass the tutorial's start delay, after which the powers are lent.
        EngineLoop.RunFor(0.25f, 0.05f);
        return tutorial;
    }

    // Fire, target and kill: the special power step (page 3).
    static void ReachSpecialStep()
    {
        var enemy = new GameObject("Enemy").transform;
        EventManager.FireInput();
        EventManager.TargetChanged(enemy);
        EventManager.EnemyKilled(enemy);
    }

    [Fact]
    public void ShootingTutorialWalksFromFireToRepairWithLentPowers()
    {
        var tutorial = StartShooting(2, 0, 0);
        var account = Account.Instance;
        var health = player.GetComponent<PlayerHealth>();
        bool completed = false;
        MissionEvents.OnExternalCompleteMission += () => completed = true;

        // Repair and Airstrike are lent from 0 to 1 while Flamethrower keeps its 2. Saving is off
        // so the lent counts are not stored.
        Assert.Equal((2, 1, 1), (account.SpecialPowerAmounts[SpecialType.Flamethrower], account.SpecialPowerAmounts[SpecialType.Repair], account.SpecialPowerAmounts[SpecialType.Airstrike]));
        Assert.True(account.IgnoreSave);
        Assert.Equal(160, gameCamera.yaw);
        Assert.False(Part("Status").gameObject.activeSelf);
        Assert.False(Part("NewControls/Power-Ups").gameObject.activeSelf);
        Assert.Equal(0, Page(tutorial));

        EventManager.FireInput();
        Assert.Equal(1, Page(tutorial));
        EventManager.TargetChanged(new GameObject("Enemy").transform);
        Assert.Equal(2, Page(tutorial));
        EventManager.EnemyKilled(new GameObject("Enemy").transform);
        Assert.Equal(3, Page(tutorial));
        Assert.True(Part("NewControls/Power-Ups").gameObject.activeSelf);
        Assert.False(Part("NewControls/Power-Ups/Repair").gameObject.activeSelf);
        Assert.False(Part("NewControls/Fire").gameObject.activeSelf);

        // Using the airstrike leaves its count at 1 and drops the player to 40 health for the
        // repair step.
        Click(Part("NewControls/Power-Ups/Airstrike"));
        Assert.Equal(4, Page(tutorial));
        Assert.Equal(1, account.SpecialPowerAmounts[SpecialType.Airstrike]);
        Assert.Equal(40, health.CurrentHealth);
        Assert.True(new[] { "NewControls/Fire", "Status", "NewControls/Power-Ups/Repair" }.All(p => Part(p).gameObject.activeSelf));

        Click(Part("NewControls/Power-Ups/Repair"));
        Assert.Equal(5, Page(tutorial));
        // Repair restores 40 to 80.
        Assert.Equal(80, health.CurrentHealth);
        // The mission completes 4s after the repair: not at 3.9s, but by 4.1s.
        EngineLoop.RunFor(3.9f, 0.1f);
        Assert.False(completed);
        EngineLoop.RunFor(0.2f, 0.1f);
        Assert.Equal(6, Page(tutorial));
        Assert.True(completed);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LentPowersAreDroppedOnDestroyAndPickupsKept()
    {
        var tutorial = StartShooting(2, 0, 0);
        // A pickup made during the tutorial is kept.
        EventManager.Pickup(PickupType.Airstrike, 1);

        Object.Destroy(tutorial.gameObject);
        EngineLoop.Step(0.05f);

        Assert.False(Account.Instance.IgnoreSave);
        // Made again so the counts come from what was saved.
        Object.DestroyImmediate(Account.Instance.gameObject);
        var amounts = MakeUi<Account>().SpecialPowerAmounts;
        // Airstrike is 1 from the pickup, Flamethrower keeps its 2 and the lent Repair is gone.
        Assert.Equal((1, 2, 0), (amounts[SpecialType.Airstrike], amounts[SpecialType.Flamethrower], amounts[SpecialType.Repair]));
    }

    [Fact]
    public void RepairStepKeepsHealthAboveHalfAndIgnoresOtherInput()
    {
        var tutorial = StartShooting(2, 0, 0);
        ReachSpecialStep();
        Click(Part("NewControls/Power-Ups/Airstrike"));
        var health = player.GetComponent<PlayerHealth>();

        // On the repair step, health of 30 is raised to 70 on the next step.
        health.SetHealth(30);
        EngineLoop.Step(0.05f);
        Assert.Equal(70, health.CurrentHealth);

        // Fire and a second airstrike do not move past page 4.
        EventManager.FireInput();
        Click(Part("NewControls/Power-Ups/Airstrike"));
        Assert.Equal(4, Page(tutorial));
        // An unknown part name gives null.
        Assert.Null(hud.TurnOffByName("NoSuchPart"));
    }

    [Theory]
    [InlineData(ControlType.Touch, 1)]
    [InlineData(ControlType.Tilt, 2)]
    public void SteeringTutorialShowsTheControlsPageOnceThenTheRadar(ControlType controls, int controlsPage)
    {
        // Added before the scene is built so the player instance has a vehicle controller.
        battle.PlayerPrefab.AddComponent<EVP.VehicleController>();
        Scene();
        Account.Instance.RotateControls = controls;
        var target = new GameObject("Target");
        var tutorial = Tutorial<SteeringTutorial>(5, t => t.Target = target);
        EngineLoop.Step(0.05f);
        Assert.False(target.activeSelf);
        // The first ten HUD parts are hidden at the start.
        Assert.True(HudParts.Take(10).All(p => !Part(p).gameObject.activeSelf));

        // Throttle held: the ship drives off, and the controls page shows once it has gone 30.
        for (int i = 0; i < 200 && Page(tutorial) == 0; i++)
        {
            EventManager.UpdateThrottleInput(1);
            EngineLoop.Step(0.05f);
        }
        // Touch controls show page 1 and tilt controls show page 2.
        Assert.Equal(controlsPage, Page(tutorial));
        // The page shows once the ship reaches 30, within one 0.05s step of overshoot.
        Assert.InRange(player.transform.position.z, 30, 30.3f);

        EngineLoop.RunFor(2, 0.05f);
        EventManager.UpdateXAcceleration(0.4f);
        // Steering held for 2.9s stays on the controls page. At 3.2s the radar page shows.
        EngineLoop.RunFor(2.9f, 0.05f);
        Assert.Equal(controlsPage, Page(tutorial));
        EngineLoop.RunFor(0.3f, 0.05f);
        Assert.Equal(3, Page(tutorial));
        Assert.True(target.activeSelf);
        Assert.True(Part("Radar").gameObject.activeSelf);

        // Steering no longer moves the radar page on. Only mission completion does.
        EventManager.UpdateXAcceleration(0.4f);
        EngineLoop.RunFor(1, 0.05f);
        Assert.Equal(3, Page(tutorial));
        MissionEvents.MissionComplete();
        // A second completion stays on the last page (page 4).
        MissionEvents.MissionComplete();
        Assert.Equal(4, Page(tutorial));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Destroyed before its short start delay ends: nothing is lent, the real counts and saving stay.
    [Fact]
    public void ShootingTutorialDestroyedBeforeItStartsKeepsThePowersAndSaving()
    {
        Scene();
        var amounts = Account.Instance.SpecialPowerAmounts;
        (amounts[SpecialType.Flamethrower], amounts[SpecialType.Repair], amounts[SpecialType.Airstrike]) = (3, 2, 4);
        // The real counts are saved before the tutorial exists.
        Account.Instance.Save();
        var tutorial = Tutorial<ShootingTutorial>(7);
        // Destroyed before the start delay ends.
        Object.Destroy(tutorial.gameObject);
        EngineLoop.RunFor(0.3f, 0.05f);

        Assert.False(Account.Instance.IgnoreSave);
        Object.DestroyImmediate(Account.Instance.gameObject);
        amounts = MakeUi<Account>().SpecialPowerAmounts;
        Assert.Equal((3, 2, 4), (amounts[SpecialType.Flamethrower], amounts[SpecialType.Repair], amounts[SpecialType.Airstrike]));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
