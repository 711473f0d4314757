/*
 * Tests of enemy and ally tank AI. Scene builds an inactive prefab holder, the managers, a
 * database with tank models, a two-barrel gun and a shell, and a player object 300 ahead.
 * UnitPrefab assembles a unit prefab with its SetAI variables filled by reflection, and
 * SpawnedTank registers it, spawns it through an EnemySpawner and steps one frame. Tests then
 * drive the nav agent and read the VehicleController inputs, fire through the behaviour event
 * listener, and check stat scaling, death, layers and global behaviour variables. Scene must run
 * before the other helpers, since they use db, prefabs and trees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BehaviorDesigner.Runtime;
using EVP;
using PathologicalGames;
using UnityEngine;
using UnityEngine.AI;
using WelbeVel.Audio;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests : TestHost
{
    /// <summary>
    /// Step length for every loop step here; the waits in the tests are multiples of it.
    /// </summary>
    const float Dt = 0.02f;

    Database db;
    Transform prefabs;
    GameObject explosion;
    GameObject player;
    /// <summary>
    /// Five empty trees handed to SetAI; the tests expect Patrol to pick trees[1] and Convoy
    /// trees[2].
    /// </summary>
    readonly List<ExternalBehaviorTree> trees = new List<ExternalBehaviorTree>();

    // Prefabs sit active under an inactive holder, so they never run but their copies do.
    GameObject Prefab(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        // Defaults to the prefab holder, which keeps the object inactive in the hierarchy.
        var go = Child(parent ?? prefabs, name);
        go.transform.localPosition = position;
        return go;
    }

    // The scene: managers, the database (a tank model with three gun slots, its gun and shell) and
    // the player's ship 300 ahead of the origin.
    void Scene(int difficulty, float modifier)
    {
        prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);
        explosion = Prefab("Explosion");

        var managers = new GameObject("Managers");
        // Components are added while the object is inactive; Unity runs their Awake only on
        // SetActive(true), when all of them already exist.
        managers.SetActive(false);
        db = managers.AddComponent<Database>();
        managers.AddComponent<LoadInScenes>();
        managers.AddComponent<AudioManager>();
        managers.AddComponent<SpawnPool>().poolName = "Projectiles";
        managers.AddComponent<SpawnPool>().poolName = "Ships";
        managers.AddComponent<SpawnManager>();
        managers.AddComponent<GameManager>().EnemyDestroyedEffect = explosion;
        managers.SetActive(true);
        EventManager.SetDifficulty(difficulty);
        // The tests expect difficulty 2 to lead the player, while the modifier scales health: 200
        // × 1.5 = 300 in the first test.
        EventManager.OnRequestDifficulty += () => modifier;
        for (int i = 0; i < 5; i++) trees.Add(ScriptableObject.CreateInstance<ExternalBehaviorTree>());

        var stats = ScriptableObject.CreateInstance<EnemyShipData>();
        stats.Health = 200; stats.Damage = 60; stats.FireRate = 2; stats.Range = 100; stats.Speed = 0.5f;
        // The model's data names its gun.
        stats.name = "EnemyCannon";

        var gun = Prefab("EnemyCannon").AddComponent<Gun>();
        // Turns to any aim within one step, so the yaw can be checked right after firing.
        gun.RotationSpeed = 1e6f;
        // Two barrels per gun and three gun slots per model give six shells per volley.
        gun.FirePositions = new[] { Prefab("Barrel", gun.transform, new Vector3(-0.5f, 0, 1)).transform, Prefab("Barrel", gun.transform, new Vector3(0.5f, 0, 1)).transform };
        db.Guns.Add(new Database.Gun { ID = "EnemyCannon", Prefab = gun.gameObject });

        foreach (string id in new[] { "DE_PanzerIV", "ConvoyTruck" })
        {
            var model = Prefab(id + "Model").AddComponent<ShipObject>();
            model.ShipData = stats;
            // One stats object serves as both ship and enemy data, for both models.
            model.EnemyData = stats;
            foreach (var slot in new[] { SlotType.MainGunsA1, SlotType.SideGunsB, SlotType.SideGunsC })
            {
                // Only the main slot is controllable. Each slot gets a mount child named after its
                // type, one unit up, at a z equal to the slot's enum value.
                model.GunSlots.Add(new GunSlot { SlotType = slot, Controllable = slot == SlotType.MainGunsA1 });
                Prefab(slot.ToString(), model.transform, new Vector3(0, 1, (int)slot));
            }
            db.Tanks.Add(new Database.Tank { ID = id, Prefab = model.gameObject });
        }

        var shell = Prefab("Shell");
        shell.AddComponent<Rigidbody>().useGravity = false;
        shell.AddComponent<StraightShell>();
        var shellData = ScriptableObject.CreateInstance<ProjectileData>();
        shellData.FireSounds = new AudioClip[0];
        db.Projectiles.Add(new Database.Projectile { Type = ProjectileType.FlakCannon, Shell = shell, ProjectileData = shellData });

        player = new GameObject("PlayerShip");
        player.SetActive(false);
        player.tag = "Player";
        player.transform.position = new Vector3(0, 0, 300);
        // The Player component is disabled before activation, so the object gets no per-frame
        // updates and serves as a tagged target 300 ahead.
        player.AddComponent<Player>().enabled = false;
        player.SetActive(true);
    }

    /// <summary>
    /// A trigger box at the given local z whose events report contacts to the AI; a wall of depth 2
    /// centred 4 away overlaps a box centred at 3.
    /// </summary>
    static BoxCollisionEvents Bumper(GameObject unit, string name, float z)
    {
        var go = Child(unit.transform, name);
        go.transform.localPosition = new Vector3(0, 0, z);
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        return go.AddComponent<BoxCollisionEvents>();
    }

    // A unit prefab as the scenes hold it: the vehicle, its health and death, the agent, bumpers,
    // the colliders and the behaviour tree that SetAI sets up.
    T UnitPrefab<T>(AIType aiType, bool ally) where T : EnemyTankAI
    {
        var unit = Prefab("Tank");
        unit.AddComponent<Rigidbody>().useGravity = false;
        var vehicle = unit.AddComponent<VehicleController>();
        unit.AddComponent<SetVehicleStats>();
        if (ally) unit.AddComponent<AllyHealth>(); else unit.AddComponent<EnemyHealth>();
        unit.AddComponent<TankDeath>();
        var agent = Prefab("Agent", unit.transform).AddComponent<NavMeshAgent>();
        agent.speed = 10;
        Prefab("Colliders", unit.transform).AddComponent<BoxCollider>();
        var ai = Prefab("AI", unit.transform);
        ai.AddComponent<BehaviorTree>();
        ai.AddComponent<BehaviorEventListener>();

        var tank = unit.AddComponent<T>();
        tank.TankType = TankType.DE_PanzerIV;
        tank.Navigator = agent;
        tank.VehicleController = vehicle;
        tank.FrontCollision = Bumper(unit, "Front", 3);
        tank.BackCollision = Bumper(unit, "Back", -3);
        // Units on these layers are not obstacles for the bumpers.
        tank.Layer = LayerMask.GetMask("Ally");

        var setAI = unit.AddComponent<SetAI>();
        // The shared variables SetAI fills are serialized fields: the scene holds an empty one of each.
        foreach (FieldInfo f in typeof(SetAI).GetFields().Where(f => typeof(SharedVariable).IsAssignableFrom(f.FieldType)))
            f.SetValue(setAI, Activator.CreateInstance(f.FieldType));
        // The AI type selects the tree and the variables that the tests read.
        setAI.aiType = aiType;
        setAI.AI = trees;
        return tank;
    }

    /// <summary>
    /// The spawner looks DE_PanzerIV up in db.Enemies; Single throws unless exactly one T exists,
    /// so each test spawns only once.
    /// </summary>
    static T Spawn<T>(T prefab, Vector3 position) where T : EnemyTankAI
    {
        Make<EnemySpawner>("Spawner", s => { s.transform.position = position; s.Type = TankType.DE_PanzerIV; });
        return Object.FindObjectsOfType<T>().Single();
    }

    T SpawnedTank<T>(AIType aiType, Vector3 position, Action<T> setup = null, bool ally = false) where T : EnemyTankAI
    {
        T prefab = UnitPrefab<T>(aiType, ally);
        // Setup changes the prefab before it is registered, so the spawned copy inherits the
        // change.
        setup?.Invoke(prefab);
        db.Enemies.Add(new Database.Enemy { Type = TankType.DE_PanzerIV, Prefab = prefab.gameObject });
        T tank = Spawn(prefab, position);
        // One step lets the copy finish its setup before the tests read it.
        EngineLoop.Step(Dt);
        return tank;
    }

    [Fact]
    public void SpawnedTankScalesWithDifficultyPatrolsShootsAndDiesOnce()
    {
        Scene(difficulty: 2, modifier: 1.5f);
        var waypoints = Enumerable.Range(0, 3).Select(i => new GameObject("Waypoint" + i)).ToList();
        var tank = SpawnedTank<EnemyTankAI>(AIType.Patrol, new Vector3(0, 0, 0), p => p.GetComponent<SetAI>().PatrolWayPoints = waypoints);
        var health = tank.GetComponent<EnemyHealth>();
        var vehicle = tank.VehicleController;

        // Health 200 scaled by the 1.5 modifier.
        Assert.Equal(300f, health.StartHealth);
        Assert.Equal(300f, health.CurrentHealth);
        Assert.Equal(10f, vehicle.maxSpeedForward);
        Assert.Equal(3, tank.Fireables.Count);
        foreach (var fireable in tank.Fireables)
        {
            Assert.IsType<EnemyFireable>(fireable);
            // Each fireable takes the data's fire rate 2 and range 100, and a damage of 30.
            Assert.Equal(new object[] { 30f, 2f, 100f }, new[] { GetField(fireable, "damage"), GetField(fireable, "kd"), GetField(fireable, "range") });
        }
        Assert.Equal(LayerMask.NameToLayer("Enemy"), tank.ShipObject.gameObject.layer);
        // The first registered enemy gets 11; each further registration raises it by one, as the
        // double-registration test shows.
        Assert.Equal(11, tank.Navigator.avoidancePriority);
        Assert.Equal(new[] { tank.gameObject }, (List<GameObject>)GlobalVariables.Instance.GetVariable("Enemy").GetValue());
        var tree = tank.GetComponentInChildren<BehaviorTree>();
        Assert.Same(trees[1], tree.ExternalBehavior);
        Assert.Same(player, tree.GetVariable("Player").GetValue());
        Assert.Equal(waypoints, (List<GameObject>)tree.GetVariable("Patrol").GetValue());
        // The clone's name gets the AI type appended.
        Assert.Equal("Tank(Clone) Patrol", tank.name);

        // The tree orders an attack on an ally due east: every barrel fires a shell aimed just above it.
        var ally = new GameObject("Ally");
        ally.transform.position = new Vector3(50, 0, 0);
        // Enemy fire leaves the player's fire counter as it was.
        PlayerFireable.fireCount = 3;
        var listener = tank.GetComponentInChildren<BehaviorEventListener>();
        listener.ShipAttack(ally.transform);
        var shells = Object.FindObjectsOfType<StraightShell>();
        Assert.Equal(6, shells.Length);
        foreach (var shell in shells)
        {
            Assert.Equal(LayerMask.NameToLayer("EnemyFire"), shell.gameObject.layer);
            Assert.Equal(15f, shell.damage);
            // The aim point is one unit above the ally.
            AssertNear((new Vector3(50, 1, 0) - shell.transform.position).normalized, shell.transform.forward);
        }
        // A yaw of 90 faces +x, where the ally stands.
        Assert.All(tank.Fireables.SelectMany(f => f.Guns), g => Assert.Equal(90f, g.transform.eulerAngles.y, 2));
        Assert.Equal(3, PlayerFireable.fireCount);

        // On Hard the player is led: 300 away, shells take 2 s, so the aim is 3 ahead of it.
        EngineLoop.RunFor(2.1f, Dt);
        listener.ShipAttack(player.transform);
        var lead = Object.FindObjectsOfType<StraightShell>().Where(s => !shells.Contains(s)).ToArray();
        Assert.Equal(6, lead.Length);
        Assert.All(lead, s => AssertNear((new Vector3(0, 1, 303) - s.transform.position).normalized, s.transform.forward));

        int killed = 0, deaths = 0;
        var drops = new List<Vector3>();
        EventManager.OnEnemyKilled += t => killed++;
        EventManager.OnDropPickup += p => drops.Add(p);
        health.OnDeath += () => deaths++;
        Vector3 at = tank.transform.position;
        // The second hit lands after death and must count nothing: one kill event, one death, and
        // one drop at the tank's position.
        health.Damage(300);
        health.Damage(50);
        Assert.Equal(1, killed);
        Assert.Equal(1, deaths);
        Assert.Equal(new[] { at }, drops);
        Assert.Equal(at, GameObject.Find("Explosion(Clone)").transform.position);
        // Death stops the AI: throttle 0, full brake, and the tree disabled.
        Assert.False(tank.enabled);
        Assert.Equal(0f, vehicle.throttleInput);
        Assert.Equal(1f, vehicle.brakeInput);
        Assert.False(tree.enabled);

        var body = tank.GetComponent<Rigidbody>();
        // The body turns kinematic between 0.28 and 0.32 s after death.
        EngineLoop.RunFor(0.28f, Dt);
        Assert.False(body.isKinematic);
        EngineLoop.RunFor(0.04f, Dt);
        Assert.True(body.isKinematic);
        // The colliders go after 3 s of real time, whatever the time scale.
        var colliders = tank.transform.Find("Colliders").gameObject;
        // At half time scale, 0.32 + 2.6 = 2.92 s and then 3.02 s since death bracket the 3 s
        // mark.
        Time.timeScale = 0.5f;
        EngineLoop.RunFor(2.6f, Dt);
        Assert.True(colliders.activeSelf);
        EngineLoop.RunFor(0.1f, Dt);
        Assert.False(colliders.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>
    /// Gives the agent a path 100 along desired, with its magnitude as speed, sets the body's
    /// forward speed, and steps once so the AI turns this into VehicleController inputs.
    /// </summary>
    static void Drive(EnemyTankAI tank, Vector3 desired, float speed = 0)
    {
        tank.Navigator.speed = desired.magnitude;
        tank.Navigator.SetDestination(tank.transform.position + desired.normalized * 100);
        tank.GetComponent<Rigidbody>().velocity = tank.transform.forward * speed;
        EngineLoop.Step(Dt);
    }

    static void AssertInputs(EnemyTankAI tank, float throttle, float steer, float brake)
    {
        Assert.Equal(throttle, tank.VehicleController.throttleInput, 3);
        Assert.Equal(steer, tank.VehicleController.steerInput, 3);
        Assert.Equal(brake, tank.VehicleController.brakeInput, 3);
    }

    [Fact]
    public void TankSteersTowardTheAgentAndEasesOffForTargetsBehind()
    {
        Scene(0, 1f);
        var tank = SpawnedTank<EnemyTankAI>(AIType.Patrol, Vector3.zero);
        // A kinematic body keeps the speed it is given.
        tank.GetComponent<Rigidbody>().isKinematic = true;

        // A path ahead gives full throttle and a path right gives full steer. A path behind eases
        // the throttle to 0.5 at speed 5 and to 0 at 20, and a near-zero path gives full brake.
        Drive(tank, new Vector3(0, 0, 10));
        AssertInputs(tank, 1, 0, 0);
        Drive(tank, new Vector3(10, 0, 0));
        AssertInputs(tank, 1, 1, 0);
        Drive(tank, new Vector3(0, 0, -10), speed: 5);
        AssertInputs(tank, 0.5f, 0, 0);
        Drive(tank, new Vector3(0, 0, -10), speed: 20);
        AssertInputs(tank, 0, 0, 0);
        Drive(tank, new Vector3(0, 0, 0.1f));
        AssertInputs(tank, 0, 0, 1);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TankBacksAwayFromAnObstacleAheadUntilASecondAfterItOrARearContact()
    {
        Scene(0, 1f);
        var tank = SpawnedTank<EnemyTankAI>(AIType.Patrol, Vector3.zero);
        tank.GetComponent<Rigidbody>().isKinematic = true;
        var ahead = new Vector3(10, 0, 10);
        var wall = new GameObject("Wall");
        wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 2);
        Vector3 front = new Vector3(0, 0, 4), away = new Vector3(0, 0, 50);

        // Units on a layer of Layer never count as obstacles.
        wall.layer = LayerMask.NameToLayer("Ally");
        wall.transform.position = front;
        Drive(tank, ahead);
        // A path 45° to the right steers 0.7071, the sine of 45°.
        AssertInputs(tank, 1, 0.7071f, 0);

        // Moved away for a step, so the bumper sees a fresh contact when the wall returns on the
        // default layer.
        wall.transform.position = away;
        Drive(tank, ahead);
        wall.layer = 0;
        wall.transform.position = front;
        Drive(tank, ahead);
        // An obstacle ahead inverts both throttle and steering.
        AssertInputs(tank, -1, -0.7071f, 0);
        Assert.True(tank.Drivebackwards);

        wall.transform.position = away;
        Drive(tank, ahead);
        // Reversing lasts about a second after the obstacle clears: still on at 0.9 s, off by 1.02
        // s.
        EngineLoop.RunFor(0.9f, Dt);
        AssertInputs(tank, -1, -0.7071f, 0);
        EngineLoop.RunFor(0.12f, Dt);
        AssertInputs(tank, 1, 0.7071f, 0);

        wall.transform.position = front;
        Drive(tank, ahead);
        Assert.True(tank.Drivebackwards);
        var rear = new GameObject("Rock");
        rear.AddComponent<BoxCollider>().size = new Vector3(4, 4, 2);
        rear.transform.position = new Vector3(0, 0, -4);
        // A rear contact ends reversing at once.
        Drive(tank, ahead);
        AssertInputs(tank, 1, 0.7071f, 0);
        Assert.False(tank.Drivebackwards);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void EnemyRegisteredTwiceIsListedOnceButUsesUpAPriority()
    {
        Scene(0, 1f);
        var tank = SpawnedTank<EnemyTankAI>(AIType.Patrol, Vector3.zero);
        // A second registration raises the priority again, but the Enemy list keeps one entry.
        EventManager.RegisterEnemy(tank.transform);
        Assert.Equal(12, tank.Navigator.avoidancePriority);
        Assert.Single((List<GameObject>)GlobalVariables.Instance.GetVariable("Enemy").GetValue());
    }

    [Fact]
    public void AllyConvoyDrivesATruckAsAScaledTargetWithItsRoute()
    {
        Scene(0, 1.5f);
        // The list must exist before spawning, since the convoy adds itself to it.
        GlobalVariables.Instance.SetVariable("ObjectivePositions", new SharedTransformList());
        var waypoint = new GameObject("Waypoint");
        var route = new List<GameObject> { new GameObject("Route0"), new GameObject("Route1") };
        var convoy = SpawnedTank<AllyConvoy>(AIType.Convoy, Vector3.zero, p =>
        {
            p.AddToGlobalObjectivePositions = true;
            var setAI = p.GetComponent<SetAI>();
            setAI.ConvoyWayPoint = waypoint;
            setAI.ConvoyIsAlone = false;
            setAI.ConvoyRouteToTarget = true;
            setAI.ConvoyRoute = route;
        }, ally: true);

        // The convoy resolves to the ConvoyTruck model, sits on the Ally layer and is scaled like
        // an enemy: 200 × 1.5 = 300.
        Assert.Equal("ConvoyTruck", convoy.ShipID);
        Assert.Equal(LayerMask.NameToLayer("Ally"), convoy.ShipObject.gameObject.layer);
        Assert.Equal(300f, convoy.GetComponent<Health>().StartHealth);
        // In Unity a lower avoidance priority number is more important, so other agents give way
        // to the convoy.
        Assert.Equal(1, convoy.Navigator.avoidancePriority);
        Assert.Equal(new[] { convoy.gameObject }, (List<GameObject>)GlobalVariables.Instance.GetVariable("Targets").GetValue());
        Assert.Equal(new[] { convoy.transform }, (List<Transform>)GlobalVariables.Instance.GetVariable("ObjectivePositions").GetValue());
        var tree = convoy.GetComponentInChildren<BehaviorTree>();
        Assert.Same(trees[2], tree.ExternalBehavior);
        Assert.Same(waypoint, tree.GetVariable("WayPoint").GetValue());
        Assert.Equal(false, tree.GetVariable("IsAlone").GetValue());
        Assert.Equal(true, tree.GetVariable("UseRouteToTarget").GetValue());
        Assert.Equal(route, (List<GameObject>)tree.GetVariable("RouteToTarget").GetValue());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TankOrderedToAnotherTargetAfterLeadingThePlayerAimsAtThatTarget()
    {
        Scene(difficulty: 2, modifier: 1f);
        var tank = SpawnedTank<EnemyTankAI>(AIType.Patrol, Vector3.zero);
        var ally = new GameObject("Ally");
        ally.transform.position = new Vector3(50, 0, 0);
        var listener = tank.GetComponentInChildren<BehaviorEventListener>();
        // Leading the player first must leave no offset for the next target.
        listener.ShipAttack(player.transform);
        EngineLoop.RunFor(2.1f, Dt);
        var before = Object.FindObjectsOfType<StraightShell>();
        listener.ShipAttack(ally.transform);
        var shells = Object.FindObjectsOfType<StraightShell>().Except(before).ToArray();
        Assert.Equal(6, shells.Length);
        Assert.All(shells, s => AssertNear((new Vector3(50, 1, 0) - s.transform.position).normalized, s.transform.forward));
    }

    [Fact]
    public void CanHitTargetTaskPassesOverAnEmptyGunEntry()
    {
        Scene(0, 1f);
        var tank = SpawnedTank<EnemyTankAI>(AIType.Patrol, Vector3.zero);
        // A null first entry; the task must still succeed on the guns after it.
        tank.Fireables.Insert(0, null);
        var task = new TankCanHitTarget { AllGuns = true, Target = player };
        SetField(task, "_characterShip", tank);
        Assert.Equal(BehaviorDesigner.Runtime.Tasks.TaskStatus.Success, task.OnUpdate());
    }

    [Fact]
    public void APooledPlaceholderSwapsOnlyTheSlotHoldingIt()
    {
        Scene(1, 1f);
        GameObject ship = Prefab("Ship"), placeholder = Prefab("Placeholder");
        ship.AddComponent<IsShipVisible>();
        placeholder.AddComponent<IsShipVisible>();
        Func<IsShipVisibleListener> slot = () =>
        {
            // Each slot is a listener under a fresh enemy object that carries Health.
            var s = Child<IsShipVisibleListener>(new GameObject("Enemy", typeof(Health)).transform, "Slot");
            s.SetShipPrefabs(ship, placeholder, null);
            return s;
        };
        var first = slot();
        var held = first.GetComponentInChildren<IsShipVisible>();
        // The first slot's ship turns visible.
        held.OnBecameVisible();
        Assert.True(first.VisibilityState);
        // The second slot takes the first's pooled placeholder; the first then holds a new one.
        var second = slot();
        Assert.Same(held, second.GetComponentInChildren<IsShipVisible>());
        first.GetComponentInChildren<IsShipVisible>().OnBecameInvisible();
        held.OnBecameVisible();
        Assert.True(second.VisibilityState);
        Assert.False(first.VisibilityState);
    }

    [Fact]
    public void TankIgnoresEveryLayerOfItsMaskAtTheRearAndNoneWithAnEmptyMask()
    {
        Scene(0, 1f);
        // Both the Ally and Player layers are ignored.
        var tank = SpawnedTank<EnemyTankAI>(AIType.Patrol, Vector3.zero, p => p.Layer = LayerMask.GetMask("Ally", "Player"));
        tank.GetComponent<Rigidbody>().isKinematic = true;
        var ahead = new Vector3(10, 0, 10);
        var wall = new GameObject("Wall");
        wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 2);
        // A default-layer wall ahead starts reversing.
        wall.transform.position = new Vector3(0, 0, 4);
        Drive(tank, ahead);
        Assert.True(tank.Drivebackwards);

        var ally = new GameObject("Ally") { layer = LayerMask.NameToLayer("Ally") };
        ally.AddComponent<BoxCollider>().size = new Vector3(4, 4, 2);
        ally.transform.position = new Vector3(0, 0, -4);
        Drive(tank, ahead);
        // An ally behind is ignored, so reversing goes on.
        Assert.True(tank.Drivebackwards);

        // With an empty mask no layer is ignored. The ally is moved away and back so its return is
        // a new rear contact, which ends reversing.
        tank.Layer = 0;
        ally.transform.position = new Vector3(0, 0, -50);
        Drive(tank, ahead);
        ally.transform.position = new Vector3(0, 0, -4);
        Drive(tank, ahead);
        Assert.False(tank.Drivebackwards);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TankTracksRunBackOnlyWhileReversing()
    {
        Scene(0, 1f);
        // The model gets ShipInfo with two track renderers, each with its own material, so their
        // offsets can be read.
        var model = db.Tanks[0].Prefab;
        var info = model.AddComponent<ShipInfo>();
        info.MeshRenderer = model.AddComponent<MeshRenderer>();
        info.Tracks = new[] { "Left", "Right" }.Select(n => (Renderer)Prefab(n, model.transform).AddComponent<MeshRenderer>()).ToArray();
        foreach (var r in info.Tracks) r.sharedMaterial = new Material((Shader)null);
        var tank = SpawnedTank<EnemyTankAI>(AIType.Patrol, Vector3.zero, p => p.gameObject.AddComponent<TrackMovement>());
        tank.GetComponent<Rigidbody>().isKinematic = true;
        var tracks = tank.GetComponentInChildren<ShipInfo>().Tracks;

        // The change of each track's texture offset over a frame at the given path and speed.
        Vector2 Scroll(Vector3 desired, float speed)
        {
            Drive(tank, desired, speed);
            float left = tracks[0].material.mainTextureOffset.x, right = tracks[1].material.mainTextureOffset.x;
            Drive(tank, desired, speed);
            return new Vector2(tracks[0].material.mainTextureOffset.x - left, tracks[1].material.mainTextureOffset.x - right);
        }
        // Driving straight or turning forward scrolls both tracks negative; reversing at -5
        // scrolls them positive.
        Vector2 straight = Scroll(new Vector3(0, 0, 10), 5), left = Scroll(new Vector3(-10, 0, 10), 5), back = Scroll(new Vector3(0, 0, -10), -5);
        Assert.True(straight.x < 0 && straight.y < 0, "straight " + straight);
        Assert.True(left.x < 0 && left.y < 0, "left " + left);
        Assert.True(back.x > 0 && back.y > 0, "reversing " + back);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void MechTurnsItsLegsTowardItsPathAndFoldsAPathBehindToTheFront()
    {
        Scene(0, 1f);
        // The agent does not rotate the mech, so the legs' local yaw shows the turn on its own.
        var mech = Make<EnemyMechAI>("Mech", m =>
        {
            m.gameObject.AddComponent<EnemyHealth>();
            m.TankType = TankType.DE_PanzerIV;
            m.Navigator = m.gameObject.AddComponent<NavMeshAgent>();
            m.Navigator.updateRotation = false;
            m.SpawnParent = Child(m.transform, "Legs", typeof(Animator)).transform;
        });

        // The legs' yaw after walking toward the given side for a few seconds.
        float Legs(Vector3 path)
        {
            mech.Navigator.SetDestination(mech.transform.position + path * 100);
            EngineLoop.RunFor(5, Dt);
            return Mathf.DeltaAngle(0, mech.SpawnParent.localEulerAngles.y);
        }
        // Paths 45° left and right give legs at about -45 and 45.
        Assert.InRange(Legs(new Vector3(-1, 0, 1)), -45.1f, -44f);
        Assert.InRange(Legs(new Vector3(1, 0, 1)), 44f, 45.1f);
        // Behind on the right: the legs turn 45 to the left and walk backwards.
        Assert.InRange(Legs(new Vector3(1, 0, -1)), -45.1f, -44f);
        // Walking backwards shows as a Movement value below -0.9.
        Assert.True(mech.Animator.GetFloat("Movement") < -0.9f);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
