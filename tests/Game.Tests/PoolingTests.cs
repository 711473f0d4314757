/*
 * Tests pooling and timed lifetimes. Shells and ships requested through EventManager come from the
 * "Projectiles" and "Ships" pools on one SpawnManager object, and go back on timeout, on collision
 * or on a recycle request. An effect handler keeps a queue of pooled particle effects, and several
 * self-timed components are checked against fixed EngineLoop steps. Each test builds its scene in
 * code and ends by requiring that EngineLoop recorded no exceptions.
 */
using System;
using System.IO;
using PathologicalGames;
using UnityEngine;
using Xunit;

public class PoolingTests : TestHost
{
    // The scene: a SpawnManager whose object holds the "Projectiles" and "Ships" pools.
    static SpawnManager BuildSpawnManager()
    {
        // Both pools are added while the object is inactive, so their names are set before any
        // component on it is enabled; SetActive(true) then enables them all together.
        var go = new GameObject("SpawnManager");
        go.SetActive(false);
        go.AddComponent<SpawnPool>().poolName = "Projectiles";
        go.AddComponent<SpawnPool>().poolName = "Ships";
        var manager = go.AddComponent<SpawnManager>();
        go.SetActive(true);
        return manager;
    }

    static GameObject ShellPrefab()
    {
        // The template stays inactive and has gravity off, so it takes no part in the loop and
        // nothing pulls the shell away during the timing checks.
        var shell = new GameObject("Shell");
        shell.SetActive(false);
        shell.AddComponent<Rigidbody>().useGravity = false;
        shell.AddComponent<SphereCollider>().radius = 0.5f;
        shell.AddComponent<Projectile>().selfDestructTime = 10;
        return shell;
    }

    [Fact]
    public void ShellComesFromThePoolAndGoesBackAfterItsSelfDestructTime()
    {
        BuildSpawnManager();
        var prefab = ShellPrefab();

        GameObject shell = EventManager.RequestSpawnProjectile(prefab);
        var pool = PoolManager.Pools["Projectiles"];
        Assert.True(shell.activeSelf);
        Assert.True(pool.IsSpawned(shell.transform));

        // With selfDestructTime 10, nineteen steps of 0.5 s reach 9.5 s and the shell is still
        // out; the twentieth step reaches 10 s and it is despawned and deactivated.
        EngineLoop.Run(19, 0.5f);
        Assert.True(pool.IsSpawned(shell.transform));
        EngineLoop.Step(0.5f);
        Assert.False(pool.IsSpawned(shell.transform));
        Assert.False(shell.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void CollisionDespawnsTheShellAtOnceAndCancelsItsTimer()
    {
        BuildSpawnManager();
        var prefab = ShellPrefab();
        var wall = new GameObject("Wall");
        // The wall is a 4-unit box at the origin, where the shell prefab was also made, so the
        // first step brings the two into contact.
        wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
        int despawns = 0;
        EventManager.OnDespawnProjectile += item => despawns++;

        GameObject shell = EventManager.RequestSpawnProjectile(prefab);
        EngineLoop.Step(0.5f);
        Assert.False(PoolManager.Pools["Projectiles"].IsSpawned(shell.transform));
        Assert.Equal(1, despawns);

        // Eleven seconds passes the shell's 10-second self-destruct time; despawns staying at 1
        // shows the timer raised no second despawn.
        EngineLoop.RunFor(11f, 0.5f);
        Assert.Equal(1, despawns);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void RecycledShipGoesBackAndStrayRequestsAreIgnored()
    {
        var manager = BuildSpawnManager();
        var shipPrefab = new GameObject("Ship");
        shipPrefab.SetActive(false);
        EngineLoop.Step(0.1f);

        GameObject ship = EventManager.RequestEnemy(shipPrefab);
        var ships = PoolManager.Pools["Ships"];
        Assert.True(ships.IsSpawned(ship.transform));
        // Moving the ship under another parent makes the check below meaningful: recycling must
        // put it back under the manager's transform.
        ship.transform.SetParent(new GameObject("Convoy").transform);

        EventManager.ShipRecycle(ship.transform);
        Assert.Same(manager.transform, ship.transform.parent);
        Assert.False(ships.IsSpawned(ship.transform));
        Assert.False(ship.activeSelf);
        // A null recycle request must pass without throwing.
        EventManager.ShipRecycle(null);

        // A despawn of an object the pool never spawned, or of one already back, asks nothing of the pool.
        var errors = new StringWriter();
        // Console.Error is captured so that anything the pool logs shows up in the final
        // assertion, and it is restored in finally even if an assertion inside fails.
        TextWriter stderr = Console.Error;
        Console.SetError(errors);
        try
        {
            var stray = new GameObject("Stray");
            GameObject shell = EventManager.RequestSpawnProjectile(ShellPrefab());
            EventManager.DespawnProjectile(stray);
            EventManager.DespawnProjectile(shell);
            // The second despawn of the same shell is the case of an object already back in the
            // pool.
            EventManager.DespawnProjectile(shell);
            Assert.True(stray.activeSelf);
        }
        finally
        {
            Console.SetError(stderr);
        }
        Assert.Equal("", errors.ToString());
    }

    [Fact]
    public void EffectHandlerQueuesPooledEffectsAndDropsTheFrontWhenOneIsDone()
    {
        var prefabGo = new GameObject("Spark");
        prefabGo.SetActive(false);
        var particles = prefabGo.AddComponent<ParticleSystem>();
        var main = particles.main;
        // A zero start lifetime leaves nothing alive once emission stops, so a stopped effect
        // counts as done on the next step.
        main.startLifetime = 0f;
        var prefab = prefabGo.AddComponent<PoolableEffect>();

        var go = new GameObject("Effects");
        go.SetActive(false);
        var pool = go.AddComponent<WelbeVel.Pool.Impl.PoolBase>();
        var handler = go.AddComponent<PoolableEffectHandler>();
        // The private fields are written by name while the object is inactive, as the inspector
        // would set them: capacity 2, allowed to grow.
        SetField(handler, "_pool", pool);
        SetField(handler, "_prefab", prefab);
        SetField(handler, "_capacity", 2);
        SetField(handler, "_resizable", true);
        go.SetActive(true);

        handler.Instantiation(4);
        Assert.Equal(4, handler.ID);
        handler.Play(new Vector3(5, 0, 5));
        var first = go.GetComponentsInChildren<ParticleSystem>()[0];
        Assert.Equal(new Vector3(5, 0, 5), first.transform.position);
        Assert.True(first.isPlaying);

        handler.Pause();
        Assert.True(first.isPaused);
        // A second Play while the first effect is paused resumes it and adds a second effect at
        // the new position, giving two children.
        handler.Play(new Vector3(0, 0, 9));
        Assert.False(first.isPaused);
        var effects = go.GetComponentsInChildren<ParticleSystem>();
        Assert.Equal(2, effects.Length);
        var second = effects[1];
        Assert.Equal(new Vector3(0, 0, 9), second.transform.position);

        EngineLoop.Step(0.1f);
        Assert.Equal(2, handler.CountAlive);
        Assert.True(handler.IsPlaying);

        // Stopping the front effect lets the handler drop it on the next step: it is deactivated
        // and the alive count falls from 2 to 1.
        first.Stop();
        EngineLoop.Step(0.1f);
        Assert.False(first.gameObject.activeSelf);
        Assert.Equal(1, handler.CountAlive);
        Assert.True(handler.IsPlaying);

        handler.Stop();
        Assert.True(second.isStopped);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TimedDestroyerAndBallKeepTheirTimings()
    {
        var timed = new GameObject("Timed");
        timed.AddComponent<TimedDestroyer>().Deadline = 5;
        var explo = new GameObject("Explo");
        var ball = new GameObject("Ball").AddComponent<Ball>();
        ball.ExploPtcl = explo;

        EngineLoop.Step(0.5f);
        // One 0.5 s step moving the ball to z=100 means 200 units per second; after three more
        // steps it has exploded at z=400.
        Assert.Equal(100f, ball.transform.position.z, 3);
        EngineLoop.Run(2, 0.5f);
        Assert.Null(GameObject.Find("Explo(Clone)"));
        EngineLoop.Step(0.5f);
        Assert.Equal(400f, GameObject.Find("Explo(Clone)").transform.position.z, 3);
        Assert.True(ball == null);

        // Together with the four steps above, six more bring the clock to 5.0 s and the timed
        // object still exists; the step to 5.5 s sees it destroyed.
        EngineLoop.Run(6, 0.5f);
        Assert.False(timed == null);
        EngineLoop.Step(0.5f);
        Assert.True(timed == null);

        // A trigger contact explodes the ball where it is.
        var wall = new GameObject("Wall");
        wall.transform.position = new Vector3(0, 0, 200);
        // The wall spans z=195 to 205 and has a kinematic body, so the ball's trigger collider
        // gets a contact near z=200, two 0.5 s steps into its flight.
        wall.AddComponent<BoxCollider>().size = new Vector3(10, 10, 10);
        wall.AddComponent<Rigidbody>().isKinematic = true;
        var ball2 = new GameObject("Ball2").AddComponent<Ball>();
        ball2.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        ball2.ExploPtcl = new GameObject("Blast");
        EngineLoop.Run(2, 0.5f);
        Assert.Null(GameObject.Find("Blast(Clone)"));
        EngineLoop.Step(0.5f);
        Assert.Equal(200f, GameObject.Find("Blast(Clone)").transform.position.z, 3);
        Assert.True(ball2 == null);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AutoDestroyRotatorAndMoverFollowTheirRules()
    {
        var fx = new GameObject("Fx");
        fx.SetActive(false);
        var particles = fx.AddComponent<ParticleSystem>();
        var main = particles.main;
        main.loop = false;
        main.duration = 1f;
        // The effect does not loop, lasts 1 s and its particles live 0.5 s; it still exists after
        // 1.0 s and is gone after 1.5 s.
        main.startLifetime = 0.5f;
        fx.AddComponent<AutoDestroy>();
        fx.SetActive(true);

        var rotator = new GameObject("Rotator").AddComponent<ObjectRotator>();
        rotator.speed = new Vector3(0, 10, 0);
        rotator.target = new GameObject("Target").transform;

        EngineLoop.Run(2, 0.5f);
        Assert.False(fx == null);
        // Two steps give 20 degrees about y; once the target is cleared the angle stays at 20, so
        // rotation needs a target.
        Assert.Equal(20f, rotator.transform.eulerAngles.y, 3);
        rotator.target = null;
        EngineLoop.Step(0.5f);
        Assert.True(fx == null);
        Assert.Equal(20f, rotator.transform.eulerAngles.y, 3);

        var mover = new GameObject("Mover").AddComponent<MoveInDirection>();
        mover.Direction = new Vector3(10, 0, 0);
        EngineLoop.Step(0.02f);
        // The numbers fit an x direction that loses 9.8 × 0.02 = 0.196 (10 → 9.804) before a move
        // of 9.804 × 0.02 ≈ 0.196; y ends at -1.
        Assert.Equal(9.804f, mover.Direction.x, 3);
        Assert.Equal(0.196f, mover.transform.position.x, 3);
        Assert.Equal(-1f, mover.transform.position.y, 3);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
