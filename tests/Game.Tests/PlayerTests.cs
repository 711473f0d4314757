/*
 * Builds a level in code for tests of the player's ship. PlayerScene keeps prefabs active under an
 * inactive Assets holder and saves ship stats as XML in SecurePlayerPrefs. Scene then adds the
 * pools, the ad pop-up, a camera, database entries, the player prefab, a HUD with Targetting and
 * InputManager and an optional enemy, and makes the PlayerSpawner last, after which it finds the
 * spawned Player and steps once. Subclasses hook in through AddToPlayer, before the prefab is
 * spawned, and AddToScene, before the spawner exists. PlayerTests drives the ship through
 * InputManager and EventManager, advancing EngineLoop in 0.02 s steps, so the expected speeds,
 * damages and timings follow from the data set in Scene.
 */
using System.Collections.Generic;
using System.Linq;
using EVP;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Audio;
using WelbeVel.Serialize;
using Xunit;

// A level scene with the player's ship, shared by the player and special power tests.
public abstract class PlayerScene : TestHost
{
    /// <summary>
    /// 50 steps make one second, so holding a button for 50 frames lasts 1 s.
    /// </summary>
    protected const float Dt = 0.02f;
    protected const string ShipId = "US_Sherman";

    readonly GameObject assets;
    protected Database database;
    protected Player player;
    protected PlayerHealth health;
    protected InputManager input;
    protected Targetting targetting;
    protected Health enemyHealth;
    protected PopComponent pop;
    GameObject explosion;

    /// <summary>
    /// Each test gets a new instance, so every test starts with its own holder.
    /// </summary>
    protected PlayerScene()
    {
        // Prefabs: active objects under an inactive holder, so their copies start active.
        assets = new GameObject("Assets");
        assets.SetActive(false);
        // The ship's own shells and special powers pass through its body.
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("PlayerFire"));
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("SpecialPower"));
    }

    protected GameObject Asset(string name, params System.Type[] components) { return Child(assets.transform, name, components); }

    protected static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var go = Child(parent.transform, name);
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>
    /// The RectTransform is given at creation so UI components find one; the position is in world
    /// space.
    /// </summary>
    protected static T Ui<T>(string name, Vector3 position) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.position = position;
        return go.AddComponent<T>();
    }

    protected GameObject Shell(string name, int layer = 0)
    {
        // No gravity, so the shell flies straight at its CompleteSpeed of 100.
        var shell = Asset(name, typeof(Rigidbody));
        shell.layer = layer;
        shell.GetComponent<Rigidbody>().useGravity = false;
        shell.AddComponent<SphereCollider>().radius = 0.3f;
        shell.AddComponent<StraightShell>().CompleteSpeed = 100;
        return shell;
    }

    // The flame each player gun gets (Player.OnGunSpawned adds FlamethrowerFire): particles that
    // burn what they touch, and a looping sound.
    GameObject Flame()
    {
        var flame = Asset("Flame", typeof(AudioSource));
        var sound = flame.GetComponent<AudioSource>();
        // One second of mono audio (44100 samples at 44100 Hz), so isPlaying can be checked.
        sound.clip = AudioClip.Create("Flame", 44100, 1, 44100, false);
        sound.loop = true;
        var particles = flame.AddComponent<ParticleSystem>();
        var main = particles.main;
        // The particles emit only when the flame is fired.
        main.playOnAwake = false;
        main.startLifetime = 0.1f;
        var emission = particles.emission;
        emission.rate = 20;
        var collision = flame.AddComponent<FlamethrowerCollision>();
        collision.ImpactEffectPrefab = Asset("FlameImpact", typeof(AudioSource));
        // Impacts reuse the flame's clip.
        collision.ImpactAudioClips = new[] { sound.clip };
        return flame;
    }

    // Parts of the level that must hear the player register.
    protected virtual void AddToScene()
    {
    }

    // The level scene: account, database, pools, camera, HUD, input, a player spawner and, when
    // asked, an enemy 100 ahead of the player.
    protected void Scene(int speedLevel = 3, float commanderSpeed = 0, bool enemy = true)
    {
        // Saved ship stats: speed upgraded, everything else at level 0.
        if (speedLevel >= 0)
        {
            // A negative speedLevel saves nothing, so the ship falls back to default stats with
            // every upgrade at level 0.
            ShipStats stats = CharacterShip.CreateDefaultShipsStats(true);
            stats.GetUpgrade(UpgradeSlotType.Speed).Level = speedLevel;
            // Stored under the ship's ID plus "_Stats".
            SecurePlayerPrefs.SetString(ShipId + "_Stats", SerializeToString.XmlSerializeToString(stats));
        }

        new GameObject("Account").AddComponent<Account>();
        new GameObject("LoadInScenes").AddComponent<LoadInScenes>();
        new GameObject("Audio").AddComponent<AudioManager>();

        var spawn = new GameObject("SpawnManager");
        // Inactive until both pools exist, so SpawnManager wakes with them in place; the same
        // holds for the pop-up and HUD below.
        spawn.SetActive(false);
        spawn.AddComponent<SpawnPool>().poolName = "Projectiles";
        spawn.AddComponent<SpawnPool>().poolName = "Ships";
        spawn.AddComponent<SpawnManager>();
        spawn.SetActive(true);

        var popGo = new GameObject("Pop");
        popGo.SetActive(false);
        pop = popGo.AddComponent<PopComponent>();
        pop.popImages = new[] { Ui<Image>("PopImage", Vector3.zero) };
        pop.Continue = Ui<Button>("Continue", Vector3.zero);
        pop.bar = Ui<Image>("Bar", Vector3.zero);
        popGo.AddComponent<PopMananager>();
        popGo.SetActive(true);

        var camera = new GameObject("Camera");
        // The tag lets Camera.main find it.
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 2, 0);
        camera.AddComponent<Camera>();

        // The player's model, its gun and its shell.
        var shipData = ScriptableObject.CreateInstance<PlayerShipData>();
        shipData.name = "Sherman";
        // Speed is Lerp(SpeedLvlMin, SpeedLvlMax, level/5) plus the commander's speed, clamped to
        // 1: level 3 gives 0.2 + 0.6 × 0.6 = 0.56.
        shipData.SpeedLvlMin = 0.2f; shipData.SpeedLvlMax = 0.8f; shipData.CommanderSpeed = 1;
        shipData.ArmorLvlMin = 0.5f; shipData.ArmorLvlMax = 1f;
        shipData.PrimaryGunLvlMin = 0.2f; shipData.PrimaryGunLvlMax = 0.8f;
        shipData.GunModifiers = new[] { new GunSlotTypeModifier { SlotType = SlotType.MainGunsA1, Damage = 1 } };
        var model = Asset("ShermanModel", typeof(ShipObject));
        var shipObject = model.GetComponent<ShipObject>();
        shipObject.ShipData = shipData;
        // The upgrade name matches the database gun "Sherman", and the MainGunsA1 child, 1 up, is
        // where it mounts.
        shipObject.GunSlots.Add(new GunSlot { SlotType = SlotType.MainGunsA1, Controllable = true, UpgradeGunNames = { "Sherman" } });
        Child(model, "MainGunsA1", new Vector3(0, 1, 0));

        var gunPrefab = Asset("Cannon");
        // Two fire positions give two shells per press; Fire2 sits 4 further back, so its shell
        // lands a little later.
        gunPrefab.AddComponent<Gun>().FirePositions = new[]
        {
            Child(gunPrefab, "Fire1", new Vector3(0.5f, 0, 2)).transform,
            Child(gunPrefab, "Fire2", new Vector3(-0.5f, 0, -2)).transform,
        };

        var flak = ScriptableObject.CreateInstance<ProjectileData>();
        // The 1.1 s cooldown between shots.
        flak.FireRate = 1.1f;

        var enemyModel = Asset("T34Model", typeof(ShipObject));
        var enemyData = ScriptableObject.CreateInstance<EnemyShipData>();
        // The name Targetting shows for the locked enemy.
        enemyData.UIFriendlyName = "T-34";
        enemyModel.GetComponent<ShipObject>().EnemyData = enemyData;

        var commander = ScriptableObject.CreateInstance<CommanderDataObject>();
        // Added to the ship's speed, as in the theory's cases.
        commander.Speed = commanderSpeed;
        database = new GameObject("Database").AddComponent<Database>();
        database.Tanks.Add(new Database.Tank { ID = ShipId, Prefab = model });
        database.Tanks.Add(new Database.Tank { ID = "T34", Prefab = enemyModel });
        database.Guns.Add(new Database.Gun { ID = "Sherman", Prefab = gunPrefab });
        database.Projectiles.Add(new Database.Projectile { Type = ProjectileType.FlakCannon, Shell = Shell("Shell"), ProjectileData = flak });
        database.Projectiles.Add(new Database.Projectile { Type = ProjectileType.Flamethrower, Shell = Flame() });
        database.Commanders.Add(commander);

        // The player prefab.
        var prefab = Asset("Player", typeof(Rigidbody));
        prefab.tag = "Player";
        prefab.layer = LayerMask.NameToLayer("Player");
        prefab.GetComponent<Rigidbody>().useGravity = false;
        // 8 long, which Collect in the pickup tests relies on.
        prefab.AddComponent<BoxCollider>().size = new Vector3(4, 2, 8);
        prefab.AddComponent<SetVehicleStats>();
        prefab.AddComponent<VehicleController>();
        explosion = Asset("Explosion");
        var prefabHealth = prefab.AddComponent<PlayerHealth>();
        prefabHealth.ExplosionParticle = explosion;
        var prefabPlayer = prefab.AddComponent<Player>();
        // Speed changes by 0.28 per second: 50 frames of throttle give 0.28.
        prefabPlayer.Acceleration = 0.28f;
        prefabPlayer.RotationSpeed = 30;
        // Runs before the spawner copies the prefab, so anything added is part of the spawned
        // player.
        AddToPlayer(prefab);

        // HUD: crosshair at the screen centre, input with two throttle layouts.
        var center = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        var hud = new GameObject("Hud");
        hud.SetActive(false);
        targetting = hud.AddComponent<Targetting>();
        targetting.TargetLayer = LayerMask.GetMask("Enemy");
        targetting.AimCrosshair = (RectTransform)Ui<Image>("Aim", center).transform;
        targetting.Center = (RectTransform)new GameObject("Center", typeof(RectTransform)).transform;
        targetting.Center.position = center;
        targetting.HealthBar = Ui<Image>("HealthBar", center);
        targetting.TargetHealth = (RectTransform)targetting.HealthBar.transform;
        targetting.Name = Ui<Text>("Name", center);
        input = hud.AddComponent<InputManager>();
        input.TouchControlsScreen = new GameObject("Touch");
        // Starts hidden; after the spawn it is shown.
        input.TouchControlsScreen.SetActive(false);
        // Index 1 is the layout active after the spawn.
        input.ThrottleControls = new[] { new GameObject("Joystick"), new GameObject("Neutral") };
        hud.SetActive(true);

        if (enemy)
        {
            var enemyGo = new GameObject("Enemy");
            enemyGo.SetActive(false);
            enemyGo.layer = LayerMask.NameToLayer("Enemy");
            // 100 straight ahead of the player, in line with the centre crosshair.
            enemyGo.transform.position = new Vector3(0, 0, 100);
            enemyGo.AddComponent<BoxCollider>().size = new Vector3(6, 4, 10);
            enemyHealth = enemyGo.AddComponent<Health>();
            enemyHealth.StartHealth = 300;
            var enemyShip = enemyGo.AddComponent<CharacterShip>();
            enemyGo.SetActive(true);
            // Gives the enemy the T34 model, whose enemy data supplies the "T-34" name.
            enemyShip.SpawnShip("T34");
        }

        new GameObject("GameStats").AddComponent<GameStats>();
        // Listeners must exist before the spawner registers the player.
        AddToScene();
        Make<PlayerSpawner>(s => s.PlayerPrefab = prefab);

        // The prefab is under the inactive holder, so FindObjectOfType returns only the spawned
        // copy.
        player = Object.FindObjectOfType<Player>();
        health = player.GetComponent<PlayerHealth>();
        EngineLoop.Step(Dt);
    }

    // Extra parts of the player prefab.
    protected virtual void AddToPlayer(GameObject prefab)
    {
    }

    // A button held for the given frames; each frame's input moves the ship in the next physics step.
    protected static void Hold(System.Action<bool> toggle, int frames)
    {
        toggle(true);
        EngineLoop.Run(frames, Dt);
        toggle(false);
        // This last step applies the input of the final held frame.
        EngineLoop.Step(Dt);
    }

    protected static List<StraightShell> ShellsOut()
    {
        var pool = PoolManager.Pools["Projectiles"];
        // Only shells the pool reports as spawned count, so shells it has taken back are left out.
        return Object.FindObjectsOfType<StraightShell>().Where(s => pool.IsSpawned(s.transform)).ToList();
    }
}

// The player ship spawned by PlayerSpawner, driven by InputManager, aiming with Targetting,
// firing PlayerFireable shells from the pool, taking damage and dying.
public class PlayerTests : PlayerScene
{

    [Fact]
    public void PlayerSpawnsDrivesLocksOnFiresAndDies()
    {
        // Handlers are attached before Scene, so the spawn's own events are recorded.
        var registered = new List<Transform>();
        EventManager.OnRegisterPlayer += registered.Add;
        var speeds = new List<float>();
        EventManager.OnPlayerSpeedChanged += speeds.Add;
        var targets = new List<Transform>();
        EventManager.OnTargetChanged += targets.Add;
        var locks = new List<Transform>();
        EventManager.OnTargetLocked += locks.Add;
        var healths = new List<float>();
        EventManager.OnPlayerHealthChanged += healths.Add;
        int kills = 0;
        EventManager.OnPlayerKilled += () => kills++;

        Scene();

        // Spawned, registered and unparented; stats from the upgrades.
        Assert.Null(player.transform.parent);
        Assert.Contains(player.transform, registered);
        // 0.56 at upgrade level 3 with no commander speed.
        Assert.Equal(0.56f, player.Speed, 4);
        // 5 + 10 × 0.56 = 10.6.
        Assert.Equal(10.6f, player.GetComponent<VehicleController>().maxSpeedForward, 3);
        Assert.Equal(65f, health.StartHealth, 3);
        Assert.Equal(65f, health.CurrentHealth, 3);
        Assert.True(input.ThrottleControls[1].activeSelf);
        Assert.False(input.ThrottleControls[0].activeSelf);
        Assert.True(input.TouchControlsScreen.activeSelf);

        // Drive: throttle for 1 s, release, brake for 1 s. The vehicle moves the body straight
        // ahead at its top speed, keeps it when released and stops on the brake.
        var body = player.GetComponent<Rigidbody>();
        float topSpeed = player.GetComponent<VehicleController>().maxSpeedForward;
        // One second of throttle: 0.28 of the ship's 0.56.
        Hold(input.ToggleThrottle, 50);
        Assert.Equal(0.28f, player.CurrentSpeed, 3);
        // The reported speed is a fraction of the top speed: 0.28/0.56 = 0.5.
        Assert.Equal(0.5f, speeds.Last(), 3);
        Assert.Equal(topSpeed, body.velocity.z, 3);
        Assert.InRange(player.transform.position.z, 5, topSpeed);
        Assert.Equal(0f, player.transform.position.x, 3);
        EngineLoop.Run(20, Dt);
        Assert.Equal(0.28f, player.CurrentSpeed, 3);
        Assert.Equal(topSpeed, body.velocity.z, 3);
        Hold(input.ToggleBrake, 50);
        // 50 braking frames take away the 0.28.
        Assert.Equal(0f, player.CurrentSpeed, 3);
        Assert.Equal(0f, body.velocity.z);
        float stoppedAt = player.transform.position.z;
        EngineLoop.Run(10, Dt);
        Assert.Equal(stoppedAt, player.transform.position.z);

        // Aim: the crosshair ray finds the enemy.
        Transform enemy = enemyHealth.transform;
        // With the ship stopped, the crosshair ray already rests on the enemy.
        Assert.Equal(enemy, targets.Last());
        Assert.Equal(enemy, locks.Last());
        Assert.Equal("T-34", targetting.Name.text);

        // Fire: one shell per fire position, aimed above the enemy, 29 damage each.
        input.PressFire();
        var shells = ShellsOut();
        Assert.Equal(2, shells.Count);
        Assert.All(shells, s => Assert.Equal(LayerMask.NameToLayer("PlayerFire"), s.gameObject.layer));
        Assert.All(shells, s => Assert.Equal(29f, s.damage, 3));
        var aim = enemy.position + new Vector3(0, 1.5f, 0);
        Assert.All(shells, s => Assert.True(Vector3.Angle(s.transform.forward, aim - s.transform.position) < 0.1f));
        Assert.Equal(4, PlayerFireable.fireCount);

        // Steps until the first shell lands: 300 − 29 = 271.
        for (int i = 0; i < 100 && enemyHealth.CurrentHealth == 300; i++) EngineLoop.Step(Dt);
        Assert.Equal(271f, enemyHealth.CurrentHealth, 3);
        // The second shell, 4 further back, lands within 10 more steps: 271 − 29 = 242.
        EngineLoop.Run(10, Dt);
        Assert.Equal(242f, enemyHealth.CurrentHealth, 3);
        Assert.Empty(ShellsOut());

        enemyHealth.SetHealth(150);
        EngineLoop.Step(Dt);
        // 150 of the 300 start health fills half the bar.
        Assert.Equal(0.5f, targetting.HealthBar.fillAmount, 3);
        // The kill clears both the target and the lock to null.
        enemyHealth.Damage(150);
        EngineLoop.Step(Dt);
        Assert.Null(targets.Last());
        Assert.Null(locks.Last());

        // Damage: an enemy shell of 26, then 39 more.
        HitPlayer(26);
        // 65 − 26 = 39, and 39/65 = 0.6 is the reported fraction.
        Assert.Equal(39f, health.CurrentHealth, 3);
        Assert.Equal(0.6f, healths.Last(), 3);
        bool destroyed = false;
        health.destroyed = () => destroyed = true;
        // Exactly the remaining health, so it reaches 0.
        HitPlayer(39);
        Assert.Equal(0f, health.CurrentHealth);
        Assert.Equal(1, kills);
        Assert.True(destroyed);
        Assert.True(player.GetComponent<Rigidbody>().isKinematic);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("Explosion"));

        // A dead player takes no more hits and no longer drives.
        health.Damage(10);
        // A hit after death raises no second kill and leaves health at 0.
        Assert.Equal(1, kills);
        Assert.Equal(0f, healths.Last());
        Vector3 wreck = player.transform.position;
        // The throttle no longer moves the dead ship.
        Hold(input.ToggleThrottle, 50);
        Assert.Equal(wreck, player.transform.position);
        Assert.Equal(Vector3.zero, body.velocity);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Theory]
    [InlineData(3, 0.2f, 0.76f)]  // Lerp(0.2, 0.8, 3/5) plus the commander's 0.2
    [InlineData(5, 0.5f, 1f)]     // 0.8 + 0.5 is clamped to 1
    [InlineData(-1, 0f, 0.2f)]    // no saved stats: every upgrade at level 0
    public void SpeedComesFromTheSavedUpgradeAndTheCommander(int level, float commanderSpeed, float speed)
    {
        Scene(level, commanderSpeed, enemy: false);
        Assert.Equal(speed, player.Speed, 4);
        // Top speed is 5 + 10 × speed, e.g. 0.76 gives 12.6.
        Assert.Equal(5 + 10 * speed, player.GetComponent<VehicleController>().maxSpeedForward, 3);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void BrakingFromStandstillReversesAndSteeringThenTurnsTheOtherWay()
    {
        Scene(enemy: false);
        input.ToggleBrake(true);
        input.ToggleRight(true);
        EngineLoop.Run(51, Dt);
        // Braking from a standstill goes on below zero: 51 frames give −0.28.
        Assert.Equal(-0.28f, player.CurrentSpeed, 3);
        // Steering right while reversing turns the yaw negative by more than 1°.
        Assert.True(Mathf.DeltaAngle(0, player.transform.eulerAngles.y) < -1f);
    }

    [Fact]
    public void SteeringWhileDrivingTurnsTheCourse()
    {
        Scene(enemy: false);
        input.ToggleThrottle(true);
        input.ToggleRight(true);
        EngineLoop.Run(50, Dt);
        // Right-hand steering turns the heading between 5° and 90°.
        Assert.InRange(player.transform.eulerAngles.y, 5, 90);
        Assert.True(player.transform.position.x > 0.5f);
        // The body keeps moving along its heading, within 1°.
        Assert.True(Vector3.Angle(player.GetComponent<Rigidbody>().velocity, player.transform.forward) < 1);
    }

    // A mech: UFPS's controller walks the CharacterController by MechPlayerInput's move vector.
    bool mech;

    /// <summary>
    /// mech is set before Scene, which calls this hook while it builds the prefab.
    /// </summary>
    protected override void AddToPlayer(GameObject prefab)
    {
        if (!mech) return;
        // Tanks[0] is the Sherman model that Scene adds first.
        var model = database.Tanks[0].Prefab;
        model.AddComponent<ShipInfo>().MeshRenderer = model.AddComponent<MeshRenderer>();
        prefab.AddComponent<CharacterController>();
        prefab.AddComponent<vp_FPPlayerEventHandler>();
        prefab.AddComponent<vp_FPController>();
        prefab.AddComponent<MechPlayerInput>();
    }

    [Fact]
    public void MechWalksByItsMoveInputFasterWithMoreSpeedAndStops()
    {
        mech = true;
        Scene(enemy: false);
        var walker = player.GetComponent<CharacterController>();
        // Forward move input through the event the mech input hears.
        EventManager.UpdateInput(new Vector2(0, 1));
        EngineLoop.RunFor(1, Dt);
        float walked = player.transform.position.z;
        Assert.True(walked > 1);
        Assert.Equal(walked, walker.velocity.z, 3);

        // Speed upgraded: the motor accelerates more and the mech walks faster.
        player.ShipStats.GetUpgrade(UpgradeSlotType.Speed).Level = 5;
        player.SetShipStats();
        EngineLoop.RunFor(1, Dt);
        // The second second covers more than 1.2 times the first.
        Assert.True(player.transform.position.z - walked > 1.2f * walked);

        // Zero input stops the walk within one step.
        EventManager.UpdateInput(Vector2.zero);
        EngineLoop.Step(Dt);
        float stoppedAt = player.transform.position.z;
        EngineLoop.Run(10, Dt);
        Assert.Equal(stoppedAt, player.transform.position.z);
        Assert.Equal(Vector3.zero, walker.velocity);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ShotsWaitForTheCooldownAndTheSixthShowsTheAdInstead()
    {
        Scene(enemy: false);
        input.PressFire();
        Assert.Equal(2, ShellsOut().Count);
        Assert.Equal(4, PlayerFireable.fireCount);

        // Within the 1.1 s cooldown: nothing.
        EngineLoop.RunFor(1f, Dt);
        input.PressFire();
        Assert.Equal(2, ShellsOut().Count);
        Assert.Equal(4, PlayerFireable.fireCount);

        // Shots 2 to 5, each 1.2 s apart and so past the cooldown.
        for (int shot = 2; shot <= 5; shot++)
        {
            EngineLoop.RunFor(1.2f, Dt);
            input.PressFire();
        }
        // After five shots the counter reads 0.
        Assert.Equal(0, PlayerFireable.fireCount);
        int shells = ShellsOut().Count;

        EngineLoop.RunFor(1.2f, Dt);
        input.PressFire();
        // The sixth press spawns no shells; the counter reads 5, the pop-up shows, time stops and
        // the native ad call is recorded.
        Assert.Equal(shells, ShellsOut().Count);
        Assert.Equal(5, PlayerFireable.fireCount);
        Assert.True(pop.popImages[0].gameObject.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains(AndroidJavaObject.Calls, c => c.Method == "ADShowNative");
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void DisabledMechInputIgnoresShipSpawnsAndTakesTheShipBackWhenEnabled()
    {
        mech = true;
        Scene(enemy: false);
        Camera.main.gameObject.AddComponent<GameCamera>().enabled = false;
        var info = database.Tanks[0].Prefab.GetComponent<ShipInfo>();
        // Uses the model's own transform as the rotation point.
        info.HasSpecialRotationPoint = true;
        info.ObjectRotationPoint = info.transform;
        var mechInput = player.GetComponent<MechPlayerInput>();
        mechInput.enabled = false;
        mechInput.RotationOffset = Vector3.zero;
        // While disabled, the input ignores the ship spawn and keeps its zero offset.
        player.SpawnShip(ShipId);
        Assert.Equal(Vector3.zero, mechInput.RotationOffset);
        mechInput.enabled = true;
        // Enabling it takes the ship back and sets the offset (0, −90, −90).
        Assert.Equal(new Vector3(0, -90, -90), mechInput.RotationOffset);
    }

    [Fact]
    public void MechEngineWithoutAnEndSoundStartsOnThrottleThenLoops()
    {
        Scene(enemy: false);
        AudioSource Sound(Component owner, string name)
        {
            var source = Child(owner.transform, name, typeof(AudioSource)).GetComponent<AudioSource>();
            source.clip = AudioClip.Create(name, 44100, 1, 44100, false);
            return source;
        }
        // Only start and loop sounds, with no end sound.
        var engine = Make<VehicleAudioMech>(a => { a.engineStartAudio = Sound(a, "Start"); a.engineContinuousAudio = Sound(a, "Run"); });
        input.ToggleThrottle(true);
        // 0.2 s into the throttle the start sound plays; a second later the loop has taken over
        // and the start sound is stopped.
        EngineLoop.RunFor(0.2f, Dt);
        Assert.True(engine.engineStartAudio.isPlaying);
        EngineLoop.RunFor(1, Dt);
        Assert.True(engine.engineContinuousAudio.isPlaying);
        Assert.False(engine.engineStartAudio.isPlaying);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // An enemy shell from the pool flies from 20 ahead into the player.
    void HitPlayer(float damage)
    {
        // On the enemy fire layer, so it is not ignored by the player's layer.
        var prefab = Shell("EnemyShell", LayerMask.NameToLayer("EnemyFire"));
        var from = new GameObject("EnemyGun").transform;
        from.position = player.transform.position + new Vector3(0, 0, 20);
        // Spawned through the pool, as enemy guns do.
        var shell = EventManager.RequestSpawnProjectile(prefab).GetComponent<StraightShell>();
        shell.transform.position = from.position;
        shell.SetProjectile(from, player.transform.position, damage, false);
        float before = health.CurrentHealth;
        // Stops at the first change in health, within at most 50 steps; at speed 100 the 20 gap
        // takes about 0.2 s.
        for (int i = 0; i < 50 && health.CurrentHealth == before; i++) EngineLoop.Step(Dt);
    }

    [Fact]
    public void ShipDisabledAndEnabledAgainTakesEachInputOnceAndStillFires()
    {
        Scene(enemy: false);
        // Input sent while the ship is inactive must not be applied.
        player.gameObject.SetActive(false);
        EventManager.UpdateSteeringInput(0.5f);
        player.gameObject.SetActive(true);
        EventManager.UpdateSteeringInput(0.25f);
        // Reads the private field: only the input sent after enabling is held.
        Assert.Equal(0.25f, (float)GetField(player, "steerInput"));
        input.PressFire();
        // Firing still gives its two shells after the ship is disabled and enabled again.
        Assert.Equal(2, ShellsOut().Count);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void GunWithoutShellDealsTheDamageOfEveryBarrelToItsTarget()
    {
        Scene();
        // The FlakCannon entry loses its shell; the step lets the player see the change before
        // firing.
        database.Projectiles[0].Shell = null;
        EngineLoop.Step(Dt);
        input.PressFire();
        // Both barrels' damage lands at once: 300 − 2 × 29 = 242.
        Assert.Equal(242f, enemyHealth.CurrentHealth, 3);
    }

    [Fact]
    public void GunUpgradeLevelPicksTheSlotsUpgradeGun()
    {
        Scene(enemy: false);
        var heavy = Asset("Heavy");
        // RotationSpeed 7 marks this gun apart from the default.
        heavy.AddComponent<Gun>().RotationSpeed = 7;
        database.Guns.Add(new Database.Gun { ID = "Heavy", Prefab = heavy });
        database.GetTank(ShipId).Prefab.GetComponent<ShipObject>().GunSlots[0].UpgradeGunNames.Add("Heavy");
        // Upgrade level 5 is saved for the ship before it spawns again.
        GarageScene.SaveStats(ShipId, s => s.GetUpgrade(UpgradeSlotType.PrimairyGun).Level = 5);
        player.SpawnShip(ShipId);
        // The slot's second upgrade name, Heavy, is the gun the respawned ship uses.
        Assert.Equal(7, player.Fireables[0].Guns.Single().RotationSpeed);
    }
}
