/*
 * Checks the in-battle special powers: HUD buttons that spend account charges, the airstrike
 * spawner and its aircraft's behaviour tree, the flamethrower, torpedoes, repair, and an equipped
 * special cannon with its fire button. AddToScene and AddToPlayer are hooks for the base scene
 * builder; AddToScene mounts the special gun only when SpecialCannon has set specialGun before
 * calling Scene. Powers builds the scene and the power buttons, records each reported use in used,
 * and Click presses one button. Time moves only through EngineLoop: RunUntil steps to an absolute
 * scene time, and PlayClosingAds steps for a span while closing the ad popup.
 */
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel.Serialize;
using WelbeVel.UI;
using Xunit;

// Power buttons spend a charge and fire an airstrike, the flamethrower, torpedoes or a repair.
public class SpecialPowersTests : PlayerScene
{
    AirstrikeSpawner airstrike;
    GameObject aircraft;
    SpecialPowers powers;
    readonly List<SpecialType> used = new List<SpecialType>();
    SpecialGun specialGun;
    SpecialTurretFireButton turretButton;

    protected override void AddToScene()
    {
        // The spawner's object stays inactive until AircraftPrefab is assigned, so it has the
        // prefab when it starts.
        var go = new GameObject("Airstrike");
        go.SetActive(false);
        airstrike = go.AddComponent<AirstrikeSpawner>();
        // Kept in a field so a fact can instantiate its own plane without going through the
        // spawner.
        aircraft = Asset("Aircraft");
        aircraft.AddComponent<AirCraftController>();
        // Its payload: the airstrike's bomb, on the special powers' layer.
        var payload = Asset("Payload", typeof(Rigidbody));
        payload.layer = LayerMask.NameToLayer("SpecialPower");
        payload.GetComponent<Rigidbody>().isKinematic = true;
        payload.AddComponent<SphereCollider>().isTrigger = true;
        payload.AddComponent<InstantKillTrigger>();
        aircraft.AddComponent<AirCraftFireLoad>().Payload = payload;
        // Tree order: release the turn, fire, check firing, then throttle. The throttle slows the
        // plane within 50 units of the target: 0.7 while far away and 0.5 at 49.
        aircraft.AddComponent<BehaviorTree>().tasks = new List<Task>
        {
            new ReleaseTurn(), new AirCraftFire(), new IsFiring(), new Throttle { DistanceToDeAccelerate = 50 },
        };
        airstrike.AircraftPrefab = aircraft;
        go.SetActive(true);
        // specialGun is set only by SpecialCannon, before it calls Scene.
        if (specialGun != null)
            MountSpecialGun();
    }

    // The equipped special gun: its prefab carries the turret, its target finder and one barrel;
    // the HUD shows its fire button.
    void MountSpecialGun()
    {
        var prefab = Asset("SpecialC1", typeof(PlayerTurretAI));
        // The turret looks only at the Enemy layer.
        prefab.GetComponent<PlayerTurretAI>().ViewLayer = LayerMask.GetMask("Enemy");
        // One barrel 3 units above the prefab root, which also serves as its only fire position.
        var barrel = Child(prefab, "Barrel", new Vector3(0, 3, 0));
        var gun = barrel.AddComponent<Gun>();
        gun.FirePositions = new[] { barrel.transform };
        var turret = prefab.AddComponent<SpecialTurret>();
        turret.SpecialGun = specialGun;
        turret.Guns.Add(gun);
        Resources.Register("Guns/SpecialC1", prefab);
        // The prefab is found through the registered resource path, not a direct reference.
        specialGun.Prefab.Path = "Guns/SpecialC1";
        database.SpecialGuns.Add(specialGun);
        // The gun is equipped by rewriting the player ship's saved stats, read and written as XML
        // under ShipId.
        var stats = SerializeToString.XmlDeserializeFromString<ShipStats>(SecurePlayerPrefs.GetString(ShipId + "_Stats"));
        stats.SpecialGunId = specialGun.ID;
        SecurePlayerPrefs.SetString(ShipId + "_Stats", SerializeToString.XmlSerializeToString(stats));

        // Built inactive so its three images are assigned before it starts; the facts expect all
        // of them enabled.
        var go = new GameObject("SpecialTurretButton");
        go.SetActive(false);
        turretButton = go.AddComponent<SpecialTurretFireButton>();
        turretButton.FireButtonImage = Ui<Image>("Fire", Vector3.zero);
        turretButton.ButtonTimerImage = Ui<Image>("Timer", Vector3.zero);
        turretButton.ButtonIconImage = Ui<Image>("Icon", Vector3.zero);
        go.SetActive(true);
    }

    /// <summary>
    /// Every player gets a torpedo launcher: one tube at the prefab origin wired to a
    /// SpecialFireable of type Torpedo that fires FlakCannon projectiles. The torpedo fact expects
    /// three shells from its single gun.
    /// </summary>
    protected override void AddToPlayer(GameObject prefab)
    {
        var tube = Child(prefab, "Torpedo", Vector3.zero);
        var gun = tube.AddComponent<Gun>();
        gun.FirePositions = new[] { tube.transform };
        var torpedo = prefab.AddComponent<SpecialFireable>();
        torpedo.SpecialPowerType = SpecialType.Torpedo;
        torpedo.ProjectileType = ProjectileType.FlakCannon;
        torpedo.Guns.Add(gun);
    }

    // The HUD's power buttons, with the account's charges.
    void Powers(params (SpecialType type, int amount)[] charges)
    {
        Scene(enemy: true);
        foreach (var (type, amount) in charges)
            Account.Instance.SpecialPowerAmounts[type] = amount;
        // Inactive until OnUse and the power list are filled in.
        var go = new GameObject("Powers");
        go.SetActive(false);
        var events = go.AddComponent<PowerUpsEvent>();
        events.OnUse = new PowerUpsEvent.SpecialUnityEvent();
        // Each use that the events report is appended as its power type.
        events.OnUse.AddListener(used.Add);
        powers = go.AddComponent<SpecialPowers>();
        // One button and label per charge entry, named after the type.
        foreach (var (type, _) in charges)
            powers.Specials.Add(new SpecialPowers.Power
            {
                Type = type, Button = Ui<UIButton>(type + "Button", Vector3.zero), Label = Ui<Text>(type + "Label", Vector3.zero),
            });
        go.SetActive(true);
        // One step lets the buttons start and show their counts.
        EngineLoop.Step(Dt);
    }

    // The player spawns with a special cannon equipped: 300 a shot, a shot a second for 10 s, then
    // 30 s to cool down.
    void SpecialCannon(bool enemy)
    {
        specialGun = ScriptableObject.CreateInstance<SpecialGun>();
        specialGun.ID = "SpecialC1";
        specialGun.TurretType = TurretType.Cannon;
        specialGun.ProjectileType = ProjectileType.FlakCannon;
        specialGun.Duration = 10;
        specialGun.CoolDown = 30;
        specialGun.Damage = 0.5f;
        specialGun.FireRate = 0.9f;
        specialGun.Sprite.Path = "Icons/SpecialC1";
        // The icon is registered so the fire button can load it, and the fact checks that the
        // button shows this same sprite.
        Resources.Register("Icons/SpecialC1", GarageScene.Sprite());
        // Called last, so AddToScene finds specialGun set and mounts the gun.
        Scene(enemy: enemy);
    }

    // Plays on for the given seconds; the ad popup that the player's shots bring up is closed at once.
    int PlayClosingAds(float seconds)
    {
        int ads = 0;
        for (float end = Time.time + seconds; Time.time < end;)
        {
            EngineLoop.Step(Dt);
            // A time scale of 0 means the popup is open; Continue is clicked at once so play
            // resumes, and each pause counts as one ad. It is checked after every step, so a pause
            // lasts at most one step.
            if (Time.timeScale == 0)
            {
                ads++;
                pop.Continue.onClick.Invoke();
            }
        }
        return ads;
    }

    SpecialPowers.Power Click(SpecialType type)
    {
        // Looks up the first power of that type and returns it so the fact can check its label.
        var power = powers.Specials.Find(p => p.Type == type);
        power.Button.OnPointerClick(new PointerEventData());
        return power;
    }

    static void RunUntil(float time)
    {
        // The argument is an absolute scene time: at Time.time 1.2, RunUntil(4) runs 2.8 s in Dt
        // steps.
        EngineLoop.RunFor(time - Time.time, Dt);
    }

    GameObject[] Aircraft()
    {
        // Every live aircraft, found by its controller component.
        return Object.FindObjectsOfType<AirCraftController>().Select(a => a.gameObject).ToArray();
    }

    [Fact]
    public void AirstrikeSendsAnAircraftAtTheTargetAndRefundsWithinTheCooldown()
    {
        Powers((SpecialType.Airstrike, 2));
        Camera.main.transform.position = new Vector3(0, 30, 0);
        Transform enemy = enemyHealth.transform;
        // Clicked at 4 s, past the start-up window in which a click is refunded.
        RunUntil(4);
        EventManager.TargetChanged(enemy);
        var power = Click(SpecialType.Airstrike);
        Assert.Equal(1, Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike]);
        Assert.Equal("1", power.Label.text);
        Assert.Equal(new[] { SpecialType.Airstrike }, used);
        var plane = Assert.Single(Aircraft());
        // Spawned 50 up and 10 back on z at a random x within 200, facing 0 degrees, with the
        // target passed to its tree.
        Assert.Equal(50f, plane.transform.position.y, 3);
        Assert.Equal(-10f, plane.transform.position.z, 3);
        Assert.InRange(plane.transform.position.x, -200f, 200f);
        Assert.Equal(0f, plane.transform.eulerAngles.y, 3);
        Assert.Same(enemy, ((SharedTransform)plane.GetComponent<BehaviorTree>().GetVariable("Target")).Value);

        // Its tree heads forward, fires and throttles up while far from the target.
        EngineLoop.Step(Dt);
        Assert.Equal(0.7f, plane.GetComponent<AirCraftController>().Throttle, 4);

        RunUntil(5);
        // A second click at 5 s falls inside the cooldown: the charge comes back, the label stays
        // 1, and no second aircraft spawns.
        Click(SpecialType.Airstrike);
        Assert.Equal(1, Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike]);
        Assert.Equal("1", power.Label.text);
        Assert.Single(Aircraft());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AirstrikeAircraftDropsItsPayloadOnceOnTheCruiserForTheAirstrikeDamage()
    {
        Powers((SpecialType.Airstrike, 3));
        // 700 health, so a 600-point drop leaves 100, which confirms the payload hit once.
        enemyHealth.StartHealth = 700;
        enemyHealth.ResetHealth();
        RunUntil(4);
        EventManager.TargetChanged(enemyHealth.transform);
        Click(SpecialType.Airstrike);
        Assert.Equal(2, Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike]);
        var load = Assert.Single(Aircraft()).GetComponent<AirCraftFireLoad>();
        Assert.False(load.IsFiring);

        // Released at the tree's first update, it lands on the cruiser a second later.
        EngineLoop.Step(Dt);
        // 0.9 s after release the payload is still falling and nothing has been hit.
        RunUntil(Time.time + 0.9f);
        Assert.True(load.IsFiring);
        Assert.Equal(700f, enemyHealth.CurrentHealth);
        RunUntil(Time.time + 0.2f);
        Assert.False(load.IsFiring);
        Assert.Equal(100f, enemyHealth.CurrentHealth);
        // Two more seconds bring no further damage, so there was only one drop.
        RunUntil(Time.time + 2);
        Assert.Equal(100f, enemyHealth.CurrentHealth);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AirstrikeAircraftReleasesNothingWhenItsTargetIsGone()
    {
        Powers((SpecialType.Airstrike, 1));
        RunUntil(4);
        EventManager.TargetChanged(enemyHealth.transform);
        Click(SpecialType.Airstrike);
        // Destroyed before the tree's first update: the aircraft never fires and no payload
        // trigger ever exists.
        Object.DestroyImmediate(enemyHealth.gameObject);
        EngineLoop.Step(Dt);
        Assert.False(Assert.Single(Aircraft()).GetComponent<AirCraftFireLoad>().IsFiring);
        Assert.Empty(Object.FindObjectsOfType<InstantKillTrigger>());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AirstrikeRefundsRightAfterTheSpawnerStartsAndAtADeadTarget()
    {
        Powers((SpecialType.Airstrike, 1));
        EventManager.TargetChanged(enemyHealth.transform);
        // At 1 s the spawner is still starting, so the click is refunded.
        RunUntil(1);
        Click(SpecialType.Airstrike);
        Assert.Equal(1, Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike]);

        RunUntil(4);
        // Killed before it is targeted: a click at a dead target refunds the charge and spawns
        // nothing.
        enemyHealth.Damage(1000);
        EventManager.TargetChanged(enemyHealth.transform);
        Click(SpecialType.Airstrike);
        Assert.Equal(1, Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike]);
        Assert.Empty(Aircraft());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ThrottleSlowsTheAircraftOnceItIsNearItsTarget()
    {
        // With no charges, this only builds the scene.
        Powers();
        var plane = Object.Instantiate(aircraft);
        var target = new GameObject("Target").transform;
        target.position = new Vector3(0, 0, 100);
        ((SharedTransform)plane.GetComponent<BehaviorTree>().GetVariable("Target")).Value = target;
        var craft = plane.GetComponent<AirCraftController>();

        EngineLoop.Step(Dt);
        Assert.Equal(0.7f, craft.Throttle, 4);
        // 49 units ahead is inside DistanceToDeAccelerate (50), so the throttle drops to 0.5.
        target.position = plane.transform.position + new Vector3(0, 0, 49);
        EngineLoop.Step(Dt);
        Assert.Equal(0.5f, craft.Throttle, 4);
    }

    [Fact]
    public void EquippedSpecialCannonFiresFromItsButtonForItsDurationThenCoolsDown()
    {
        var inRange = new List<bool>();
        // Subscribed before the scene is built, so the first in-range report is caught.
        EventManager.OnSpecialTurretInRange += inRange.Add;
        SpecialCannon(enemy: true);
        Assert.True(turretButton.FireButtonImage.enabled && turretButton.ButtonTimerImage.enabled && turretButton.ButtonIconImage.enabled);
        Assert.Same(specialGun.Sprite.Value, turretButton.ButtonIconImage.sprite);
        Assert.True(turretButton.FireButtonImage.raycastTarget);

        enemyHealth.StartHealth = 5000;
        enemyHealth.ResetHealth();
        Transform enemy = enemyHealth.transform;
        // 60 ahead is in the turret's range and 200 is not; each move is reported after one step.
        enemy.position = new Vector3(0, 0, 60);
        EventManager.RegisterEnemy(enemy);
        EngineLoop.Step(Dt);
        Assert.True(inRange.Last());
        enemy.position = new Vector3(0, 0, 200);
        EngineLoop.Step(Dt);
        Assert.False(inRange.Last());
        enemy.position = new Vector3(0, 0, 60);
        EngineLoop.Step(Dt);
        Assert.True(inRange.Last());

        // Fired: a shot a second for 10 s while the timer drains; the sixth shot brings up the ad.
        var hits = new List<float>();
        enemyHealth.OnHit += () => hits.Add(Time.time);
        var durations = new List<float>();
        EventManager.OnUpdateSpecialTurretDuration += durations.Add;
        // raycastTarget is off while the gun fires and cools down, so the button takes no clicks.
        turretButton.FireButtonClicked();
        Assert.False(turretButton.FireButtonImage.raycastTarget);
        Assert.Equal(0, PlayClosingAds(5));
        Assert.Equal(5, hits.Count);
        Assert.Equal(0, PlayerFireable.fireCount);
        // 5 of the 10 s have passed, so the timer is half drained.
        Assert.Equal(0.5f, turretButton.ButtonTimerImage.fillAmount, 1);
        // The next 6 s bring the other five hits and one ad.
        Assert.Equal(1, PlayClosingAds(6));
        Assert.Equal(new[] { 1f, 0f }, new[] { durations.First(), durations.Last() });
        // Durations go from 1 to 0 and never rise.
        Assert.Equal(durations.OrderByDescending(d => d), durations);
        Assert.Equal(10, hits.Count);
        // Ten hits of 300 leave 5000 - 3000 = 2000.
        Assert.Equal(2000f, enemyHealth.CurrentHealth, 3);
        for (int i = 1; i < hits.Count; i++)
            Assert.InRange(hits[i] - hits[i - 1], 1f - Dt / 2, 1f + 3 * Dt);

        // Then it cools down for 30 s, the timer filling back, and takes clicks again.
        PlayClosingAds(15);
        // 15 s into the 30 s cooldown the timer has filled back to half, and the enemy takes no
        // damage meanwhile.
        Assert.Equal(0.5f, turretButton.ButtonTimerImage.fillAmount, 1);
        Assert.False(turretButton.FireButtonImage.raycastTarget);
        Assert.Equal(2000f, enemyHealth.CurrentHealth, 3);
        // Past 30 s the button takes clicks again, and the next second brings one more hit: 2000 -
        // 300 = 1700.
        PlayClosingAds(15.5f);
        Assert.True(turretButton.FireButtonImage.raycastTarget);
        turretButton.FireButtonClicked();
        PlayClosingAds(1);
        Assert.Equal(1700f, enemyHealth.CurrentHealth, 3);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SpecialCannonWithNoTargetFiresNothingButItsTimersRun()
    {
        SpecialCannon(enemy: false);
        turretButton.FireButtonClicked();
        PlayClosingAds(5);
        Assert.Equal(0.5f, turretButton.ButtonTimerImage.fillAmount, 1);
        // With no target the burst fires no shells, though its timer still drains.
        Assert.Empty(ShellsOut());
        PlayClosingAds(36);
        Assert.True(turretButton.FireButtonImage.raycastTarget);
        Assert.Equal(5, PlayerFireable.fireCount);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FlamethrowerBurnsTenSecondsAndAUseWhileBurningIsGivenBack()
    {
        Powers((SpecialType.Flamethrower, 2));
        var flame = player.GetComponentInChildren<FlamethrowerCollision>();
        var particles = flame.GetComponent<ParticleSystem>();
        var sound = flame.GetComponent<AudioSource>();

        // The first use spends a charge and starts both the particles and the sound.
        Click(SpecialType.Flamethrower);
        Assert.Equal(1, Account.Instance.SpecialPowerAmounts[SpecialType.Flamethrower]);
        Assert.True(particles.isPlaying);
        Assert.True(sound.isPlaying);
        float start = Time.time;

        RunUntil(3);
        // A use at 3 s while still burning is given back, leaving 1.
        Click(SpecialType.Flamethrower);
        Assert.Equal(1, Account.Instance.SpecialPowerAmounts[SpecialType.Flamethrower]);

        // 105 per second (3 x primary damage 35), for 1/20 s after the hit.
        var target = enemyHealth.gameObject;
        // One particle collision on the enemy; the expected loss is 105 per second over two steps
        // of Dt.
        particles.Collide(target, new ParticleCollisionEvent(target.transform.position, Vector3.up, Vector3.zero, target.GetComponent<Collider>()));
        EngineLoop.Run(5, Dt);
        Assert.Equal(300f - 105f * 2 * Dt, enemyHealth.CurrentHealth, 3);

        // Still burning at 9.9 s and stopped by 10.3 s.
        RunUntil(start + 9.9f);
        Assert.True(particles.isPlaying);
        Assert.True(sound.isPlaying);
        RunUntil(start + 10.3f);
        Assert.True(particles.isStopped);
        Assert.False(sound.isPlaying);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TorpedoesLeaveLeftAheadAndRightWithOneAndAHalfTimesTheMainDamage()
    {
        Powers((SpecialType.Torpedo, 1));
        Click(SpecialType.Torpedo);
        Assert.Equal(0, Account.Instance.SpecialPowerAmounts[SpecialType.Torpedo]);

        var shells = ShellsOut();
        Assert.Equal(3, shells.Count);
        // Three shells: one straight ahead and two offset 50 to either side at 750 ahead, all on
        // the SpecialPower layer.
        foreach (var aim in new[] { new Vector3(50, 0, 750), new Vector3(0, 0, 750), new Vector3(-50, 0, 750) })
            Assert.Contains(shells, s => Vector3.Angle(s.transform.forward, aim) < 0.01f);
        Assert.All(shells, s => Assert.Equal(LayerMask.NameToLayer("SpecialPower"), s.gameObject.layer));
        // 52.5 = 1.5 x 35, the primary damage.
        Assert.All(shells, s => Assert.Equal(52.5f, s.damage, 3));
        // The player's special shots count towards the ad popup; enemy and ground guns don't.
        Assert.Equal(2, PlayerFireable.fireCount);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void RepairHealsToStartHealthAndAnEmptyPowerDoesNothing()
    {
        Powers((SpecialType.Repair, 1), (SpecialType.Torpedo, 0));
        var healths = new List<float>();
        EventManager.OnPlayerHealthChanged += healths.Add;
        health.StartHealth = 80;
        // 30 of 80 before the repair.
        health.SetHealth(30);

        Click(SpecialType.Repair);
        Assert.Equal(0, Account.Instance.SpecialPowerAmounts[SpecialType.Repair]);
        Assert.Equal(80f, health.CurrentHealth);
        // The health event reports a fraction: 80/80 = 1.
        Assert.Equal(1f, healths.Last());

        used.Clear();
        // A power with no charges reports no use and fires no shells, and its label shows 0 in
        // EmptyColor.
        var torpedo = Click(SpecialType.Torpedo);
        Assert.Empty(used);
        Assert.Empty(ShellsOut());
        Assert.Equal("0", torpedo.Label.text);
        Assert.Equal(powers.EmptyColor, torpedo.Label.color);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void InstantKillTriggerDealsTheAirstrikeDamageToTheRootHealth()
    {
        Powers();
        var bomb = new GameObject("Bomb", typeof(Rigidbody));
        bomb.GetComponent<Rigidbody>().isKinematic = true;
        bomb.AddComponent<SphereCollider>().isTrigger = true;
        bomb.AddComponent<InstantKillTrigger>();
        enemyHealth.StartHealth = 1000;
        enemyHealth.ResetHealth();
        EngineLoop.Step(Dt);

        bomb.transform.position = enemyHealth.transform.position;
        EngineLoop.Step(Dt);
        // 1000 - 400 = 600, the damage the trigger deals on overlap.
        Assert.Equal(400f, enemyHealth.CurrentHealth);
    }

    [Fact]
    public void AircraftKeepsItsHeadingAndTurnsFromIt()
    {
        var craft = Make<AirCraftController>(a => a.transform.eulerAngles = new Vector3(0, 90, 0));
        EngineLoop.RunFor(1, Dt);
        // The 90-degree heading holds, and the aircraft flies along +x for more than 10 units in
        // one second.
        Assert.Equal(90f, craft.transform.eulerAngles.y, 1);
        Assert.True(craft.transform.position.x > 10);
        // Left: the heading turns 0.25 degrees a step and the aircraft follows it.
        craft.TurnLeft();
        EngineLoop.RunFor(1, Dt);
        // Turning left for 1 s takes the heading from 90 to between 77 and 78; turning right for 2
        // s ends between 102 and 103.
        Assert.InRange(craft.transform.eulerAngles.y, 77f, 78f);
        craft.TurnRight();
        EngineLoop.RunFor(2, Dt);
        Assert.InRange(craft.transform.eulerAngles.y, 102f, 103f);
    }
}
