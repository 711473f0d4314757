/*
 * Tests the pickup loop from an enemy's death to the battle totals. Level builds the battle object
 * with its stats, drop manager and message, then the player's scene, then one pickup prefab per
 * type in the database; it must run before Drop or Collect, which rely on the database and the
 * player. Drop seeds Random through NextRolls so the drop manager's next two integer draws come
 * out as chosen, raises a drop at a fixed point and returns whichever new Pickup appeared. Collect
 * puts the ship onto a pickup and steps once. The tests then check balances, saved prefs, battle
 * totals and the message text and position.
 */
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A killed enemy drops a pickup (PickupManager), the player's ship collects it (Pickup), the
// message shows the gain (PickupMessage) and GameStats totals the battle.
public class PickupTests : PlayerScene
{
    /// <summary>
    /// Set by Level, which every test calls first.
    /// </summary>
    GameStats stats;
    Text message;
    Account account;

    // Seeds Random so that its next integer draws give these values.
    static void NextRolls(params (int min, int max, int value)[] rolls)
    {
        // Tries seeds from 0 upward until every roll matches in order; a match is the only way
        // out, so a value outside [min, max) keeps it searching forever.
        for (int seed = 0; ; seed++)
        {
            Random.InitState(seed);
            // Random.Range with ints excludes max, so (1, 24) yields 1 to 23.
            if (rolls.All(r => Random.Range(r.min, r.max) == r.value))
            {
                // The check used up the draws; seeding again replays them for the code under test.
                Random.InitState(seed);
                return;
            }
        }
    }

    // The level: the battle's stats, pickup drops and message, the player's scene, a pickup prefab
    // of each type.
    void Level()
    {
        // Fixes the message's rise, a tenth of the screen, at 108.
        Screen.height = 1080;
        // The message asserts compare English words such as "+200 Cash" and "+1 Airstrike", so
        // these terms must resolve.
        LocalizationManager.AddTerm("English", "Daily Spins/Cash Reward", "Cash");
        LocalizationManager.AddTerm("English", "Daily Spins/Gold Reward", "Gold");
        LocalizationManager.AddTerm("English", "Special Powers/Airstrike Label", "Airstrike");
        var battle = new GameObject("Battle");
        // Inactive while components are added, so PickupMessage wakes only after its Message is
        // set.
        battle.SetActive(false);
        stats = battle.AddComponent<GameStats>();
        battle.AddComponent<PickupManager>();
        message = Ui<Text>("Message", new Vector3(100, 200, 0));
        battle.AddComponent<PickupMessage>().Message = message;
        battle.SetActive(true);

        // No enemy from the shared scene; the only objects dropped here are pickups.
        Scene(enemy: false);
        account = Object.FindObjectOfType<Account>();
        // Speed has no database entry; the speed test builds its own pickup.
        foreach (var type in new[] { PickupType.Repair, PickupType.Gold, PickupType.Cash, PickupType.Airstrike, PickupType.Flamethrower })
            database.Pickups.Add(new Database.Pickup { Type = type, Prefab = PickupPrefab(type).gameObject });
    }

    Pickup PickupPrefab(PickupType type, Transform parent = null)
    {
        // Made under the inactive asset holder, so the prefab itself never collides.
        var go = Asset(type + "Pickup");
        if (parent != null) go.transform.SetParent(parent, false);
        go.AddComponent<SphereCollider>().isTrigger = true;
        // Child 0 is the model that the collect test follows as it flies.
        Child(go, "Model", Vector3.zero);
        var pickup = go.AddComponent<Pickup>();
        pickup.Type = type;
        return pickup;
    }

    // An enemy's death at the position with the given rolls; the pickup it dropped, if any.
    static Pickup Drop(int roll, int pick)
    {
        // The first draw decides whether anything drops and the second picks the type; in these
        // tests a roll of 0 or 23 drops and 24 does not.
        NextRolls((0, 100, roll), (1, 24, pick));
        var before = Object.FindObjectsOfType<Pickup>();
        EventManager.DropPickup(new Vector3(10, 0, 20));
        // Except keeps only the newly spawned pickup; SingleOrDefault gives null when nothing
        // dropped and throws if two appeared.
        return Object.FindObjectsOfType<Pickup>().Except(before).SingleOrDefault();
    }

    // The player's ship drives onto the pickup, its centre 2 short of it.
    void Collect(Pickup pickup)
    {
        // The ship's box is 8 long, so with its centre 2 short its front overlaps the pickup's
        // trigger.
        player.transform.position = pickup.transform.position - new Vector3(0, 0, 2);
        EngineLoop.Step(Dt);
    }

    [Fact]
    public void KilledEnemyDropsCashThatTheShipCollectsAndTheBattleTotals()
    {
        Level();
        account.SoftCurrency = 500;
        var data = ScriptableObject.CreateInstance<EnemyShipData>();
        data.Health = 100;
        data.DestructionReward = 150;
        var model = Asset("TigerModel", typeof(ShipObject));
        model.GetComponent<ShipObject>().EnemyData = data;
        database.Tanks.Add(new Database.Tank { ID = "DE_Tiger", Prefab = model });
        var enemy = new GameObject("Tiger");
        enemy.SetActive(false);
        enemy.transform.position = new Vector3(10, 0, 20);
        var enemyHealth = enemy.AddComponent<EnemyHealth>();
        enemy.AddComponent<Enemy>().TankType = TankType.DE_Tiger;
        enemy.SetActive(true);
        EngineLoop.Step(Dt);

        // Pick 15 falls in the Cash range 13–23 of the drop table.
        NextRolls((0, 100, 10), (1, 24, 15));
        // Damage equal to the enemy data's Health of 100 kills it.
        enemyHealth.Damage(100);
        var pickup = Object.FindObjectsOfType<Pickup>().Single();
        Assert.Equal(PickupType.Cash, pickup.Type);
        Assert.Equal(new Vector3(10, 0, 20), pickup.transform.position);
        // UnitsDestroyed adds the enemy's DestructionReward of 150, not a count of kills.
        Assert.Equal(150, stats.UnitsDestroyed);

        Collect(pickup);
        // 500 plus the cash pickup's 200 gives 700, both in the account and in the saved prefs.
        Assert.Equal(700, account.SoftCurrency);
        Assert.Equal(700, SecurePlayerPrefs.GetInt("SoftCurrency"));
        Assert.Equal(200f, stats.TotalPickedUpCash);
        Assert.Equal("+200 Cash", message.text);
        Assert.True(message.gameObject.activeSelf);

        // The model flies to the ship in 0.35 s, then the pickup is gone.
        var flying = pickup.transform.GetChild(0);
        EngineLoop.RunFor(0.3f, Dt);
        Assert.False(pickup == null);
        // 20 − 2 × 0.3/0.35 ≈ 18.29, compared to one decimal place.
        Assert.Equal(18.29f, flying.position.z, 1);
        // 0.36 s is past 0.35 s; Unity's == then reports the destroyed pickup as null.
        EngineLoop.RunFor(0.06f, Dt);
        Assert.True(pickup == null);

        // The message rises a tenth of the screen over 3 s, then hides at its start.
        EngineLoop.RunFor(1.14f, Dt);
        // 0.36 + 1.14 = 1.5 s, half of 3 s, so y = 200 + 108/2 = 254.
        Assert.Equal(254f, message.transform.localPosition.y, 0);
        // 3.02 s in total, past the 3 s rise.
        EngineLoop.RunFor(1.52f, Dt);
        Assert.False(message.gameObject.activeSelf);
        Assert.Equal(200f, message.transform.localPosition.y);

        // Kills count only units with enemy data; the player's losses are its damage cost.
        EventManager.AllyKilled(player.transform);
        // The player's transform has no enemy data, so the total stays 150.
        Assert.Equal(150, stats.UnitsDestroyed);
        health.Damage(26);
        Assert.Equal(26, stats.DamageCost);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void DropTableGivesEachTypeItsShareAndCashOnceFiveGoldsDropped()
    {
        Level();
        // Roll 24 drops nothing, so Drop returns null.
        Assert.Null(Drop(24, 1));
        // Picks 1–3 give Repair, 4–6 Airstrike, 7–9 Flamethrower, 10–12 Gold and 13–23 Cash; Gold
        // picks 10, 12 and three 11s make five Golds, so the next 11 gives Cash.
        var table = new[]
        {
            (1, PickupType.Repair), (3, PickupType.Repair), (4, PickupType.Airstrike), (6, PickupType.Airstrike),
            (7, PickupType.Flamethrower), (9, PickupType.Flamethrower), (10, PickupType.Gold), (12, PickupType.Gold),
            (13, PickupType.Cash), (23, PickupType.Cash), (11, PickupType.Gold), (11, PickupType.Gold),
            (11, PickupType.Gold), (11, PickupType.Cash),
        };
        // Each entry is a fresh drop with roll 23; a null drop would fail with an exception.
        foreach (var (pick, type) in table)
            Assert.Equal(type, Drop(23, pick).Type);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SpecialsAndGoldAreCreditedOnceWithTheirMessages()
    {
        Level();
        int changes = 0;
        // Counts OnChanged to show that each pickup credits the account exactly once.
        account.OnChanged += () => changes++;
        int airstrikes = account.SpecialPowerAmounts[SpecialType.Airstrike];
        int flamethrowers = account.SpecialPowerAmounts[SpecialType.Flamethrower];
        int gold = account.HardCurrency;

        // Pick 4 is Airstrike, 7 Flamethrower, 10 Gold and 13 Cash.
        Collect(Drop(0, 4));
        Assert.Equal(airstrikes + 1, account.SpecialPowerAmounts[SpecialType.Airstrike]);
        Assert.Equal(1, changes);
        Assert.Equal("+1 Airstrike", message.text);
        Collect(Drop(0, 7));
        Assert.Equal(flamethrowers + 1, account.SpecialPowerAmounts[SpecialType.Flamethrower]);
        Assert.Equal("+1 Flamethrower", message.text);
        Collect(Drop(0, 10));
        // A Gold pickup gives 5 hard currency and adds 5 to the battle's gold total.
        Assert.Equal(gold + 5, account.HardCurrency);
        Assert.Equal(5f, stats.TotalPickedUpGold);
        Assert.Equal("+5 Gold", message.text);

        // Leaving and entering again while the model flies counts nothing more.
        var cash = Drop(0, 13);
        Collect(cash);
        // 50 behind the origin is clear of the trigger; the next Collect enters again while the
        // model is still in its 0.35 s flight.
        player.transform.position = new Vector3(0, 0, -50);
        EngineLoop.Step(Dt);
        Collect(cash);
        // A single credit of 200 despite two entries.
        Assert.Equal(200, account.SoftCurrency);
        Assert.Equal(200f, stats.TotalPickedUpCash);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SpeedPickupRaisesTopSpeedForTenSecondsAndItsEndKeepsTheSpeed()
    {
        Level();
        // Under an active parent, unlike the database prefabs, so the boost sits in the world and
        // can be driven onto.
        var scene = new GameObject("Scene").transform;
        var boost = PickupPrefab(PickupType.Speed, scene);
        // Half again the ship's own 0.56 gives the 0.84 checked below.
        boost.Value = 0.5f;
        boost.transform.position = new Vector3(0, 0, 30);

        input.ToggleThrottle(true);
        Collect(boost);
        EngineLoop.RunFor(4f, Dt);
        Assert.Equal(0.84f, player.CurrentSpeed, 3);
        // 4 + 6.5 = 10.5 s, past the 10 s boost, and the speed reached is kept.
        EngineLoop.RunFor(6.5f, Dt);
        Assert.Equal(0.84f, player.CurrentSpeed, 3);

        // The boost is over: braked to 0.28, the throttle brings back only the ship's own 0.56.
        input.ToggleThrottle(false);
        // 100 frames are 2 s at 0.28 per second: 0.84 − 0.56 = 0.28.
        Hold(input.ToggleBrake, 100);
        Assert.Equal(0.28f, player.CurrentSpeed, 2);
        input.ToggleThrottle(true);
        EngineLoop.RunFor(2f, Dt);
        // Two seconds of throttle would add 0.56, but the speed stops at the ship's own 0.56.
        Assert.Equal(0.56f, player.CurrentSpeed, 3);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FeedBackIconCreditsItsAmountOnArrivalAndDropsItsCallbacks()
    {
        Level();
        account.SoftCurrency = 0;
        var icon = Ui<FeedBackObject>("Coin", Vector3.zero);
        int arrivals = 0, ready = 0;
        icon.OnReady += () => ready++;
        // Counts arrivals through the third callback only.
        icon.addCallbacks(null, null, item => arrivals++);
        var end = new Vector3(100, 300, 0);
        // The account starts at 0 and ends at 300, so the fourth argument is the amount credited
        // on arrival.
        icon.init(end, FeedBackInfo.FeedBackType.Cash, 500, 300, 0, 0);
        // Up to 500 frames (10 s), stopping as soon as OnReady fires.
        for (int i = 0; i < 500 && ready == 0; i++) EngineLoop.Step(Dt);
        Assert.True(Vector2.Distance(end, icon.transform.position) < 0.1f);
        Assert.Equal(1, arrivals);
        Assert.Equal(300, account.SoftCurrency);

        icon.init(Vector3.zero, FeedBackInfo.FeedBackType.Gold, 500, 5, 0, 0);
        // OnReady fires a second time but arrivals stay at 1, so the arrival callback is dropped
        // after its first use, while the gold is still credited.
        for (int i = 0; i < 500 && ready == 1; i++) EngineLoop.Step(Dt);
        Assert.Equal(2, ready);
        Assert.Equal(1, arrivals);
        Assert.Equal(5, account.HardCurrency);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
