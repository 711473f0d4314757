using System.Collections;
using UnityEngine;

/// <summary>
/// The special gun mounted on the player's ship. While ready it reports whether its PlayerTurretAI
/// has a target; fired from the HUD button it shoots that target for the gun's duration, then
/// cools down and is available again.
/// </summary>
public class SpecialTurret : Fireable
{
    public SpecialGun SpecialGun;

    PlayerTurretAI turretAI;
    bool ready;

    /// <summary>
    /// Shells, damage and fire rate come from the special gun; each Gun then waits the fire rate
    /// between shots.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        turretAI = GetComponent<PlayerTurretAI>();
        ProjectileType = SpecialGun.ProjectileType;
        SetGunValues(SpecialGun.CalculateDamage(), SpecialGun.CalculateFireRate(), 0, false);
    }

    void OnEnable()
    {
        EventManager.OnSpecialTurretFire += OnSpecialTurretFire;
    }

    void OnDisable()
    {
        EventManager.OnSpecialTurretFire -= OnSpecialTurretFire;
    }

    protected override void Start()
    {
        base.Start();
        Available();
    }

    void Update()
    {
        if (ready)
        {
            EventManager.SpecialTurretInRange(turretAI.GetTarget() != null);
        }
    }

    void Available()
    {
        ready = true;
        EventManager.SpecialTurretAvailable(SpecialGun.TurretType);
    }

    void OnSpecialTurretFire()
    {
        if (ready)
        {
            StartCoroutine(FireAndCoolDown());
        }
    }

    /// <summary>
    /// Both timers report the part left, from 1 down to 0, and stand still while the game is paused.
    /// </summary>
    IEnumerator FireAndCoolDown()
    {
        ready = false;
        for (float time = 0; time < SpecialGun.Duration; time += Time.deltaTime)
        {
            EventManager.UpdateSpecialTurretDuration(1 - time / SpecialGun.Duration);
            Transform target = turretAI.GetTarget();
            if (target != null)
            {
                OnFireCommand(target.position, target, true);
            }
            yield return null;
        }
        EventManager.UpdateSpecialTurretDuration(0);

        for (float time = 0; time < SpecialGun.CoolDown; time += Time.deltaTime)
        {
            EventManager.UpdateSpecialTurretCooldown(1 - time / SpecialGun.CoolDown);
            yield return null;
        }
        EventManager.UpdateSpecialTurretCooldown(0);
        Available();
    }

    protected override GameObject SpawnProjectile()
    {
        GameObject shellGO = EventManager.RequestSpawnProjectile(shell);
        SetLayer(shellGO);
        return shellGO;
    }

    protected override void SetLayer(GameObject go)
    {
        WelbeVel.Utility.UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("PlayerFire"));
    }
}
