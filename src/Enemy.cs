/*
 * Base enemy ship. Start spawns the ship named by TankType and registers it with EventManager.
 * InitializeShip reads the enemy data and scales health, and later gun damage, by the difficulty
 * modifier; the gun overrides supply flak projectiles and per-slot values.
 */
using UnityEngine;
using WelbeVel;

public class Enemy : CharacterShip
{
    public bool IsBoss = false;
    public TankType TankType;

    protected EnemyShipData shipData;
    protected PlayerShipData playerData;
    /// <summary>
    /// Replaced in InitializeShip by GetDifficultyModifier, which subclasses can override; it stays
    /// 1 when no enemy data is present.
    /// </summary>
    protected float difficultyModifier = 1;

    protected override void Start()
    {
        base.Start();
        // The ship to spawn is looked up by the enum name of TankType.
        SpawnShip(this.TankType.ToString());
        Register();
    }

    protected virtual void Register()
    {
        EventManager.RegisterEnemy(transform);
    }

    /// <summary>
    /// This methods assigns the sound to the specified slot
    /// </summary>
    protected override AudioClip[] SetSoundForSlot(SlotType slot)
    {
        return WelbeVel.Singleton<Database>.Instance.GetProjectile(GetProjectileForSlot(slot)).ProjectileData.FireSounds;
    }

    /// <summary>
    /// This methods changes the components of the character based on the data needed by the new character
    /// </summary>
    protected override void InitializeShip(ShipObject obj)
    {
        shipData = obj.EnemyData as EnemyShipData;
        playerData = obj.ShipData as PlayerShipData;

        // Without enemy data, speed, health and the modifier keep their current values, and
        // GetGunValues returns zeros.
        if (shipData != null)
        {
            if (setVehicleStats != null)
            {
                setVehicleStats.PassVehicleSpeed(shipData.Speed);
            }
            
            // Kept in the field because GetGunValues scales damage with it too.
            difficultyModifier = GetDifficultyModifier();

            Health _health = GetComponent<Health>();
            // For example, data health 200 at modifier 1.5 starts at 300.
            _health.StartHealth = shipData.Health * difficultyModifier;
            _health.ResetHealth();
        }

        base.InitializeShip(obj);
    }

    protected virtual float GetDifficultyModifier()
    {
        return EventManager.RequestDifficulty();
    }

    protected override GameObject GetGunForSlot(SlotType slot, bool controllable)
    {
        // The slot is ignored: every slot gets the gun stored under the ship data's name.
        return WelbeVel.Singleton<Database>.Instance.GetGun(ShipObject.ShipData.name).Prefab;
    }

    protected override ProjectileType GetProjectileForSlot(SlotType slot)
    {
        ProjectileType _type = ProjectileType.None;

        // Every listed slot fires flak; any other slot gets None.
        switch (slot)
        {
            case SlotType.MainGunsA1:
                _type = ProjectileType.FlakCannon;
                break;
            case SlotType.MainGunsA2:
                _type = ProjectileType.FlakCannon;
                break;
            case SlotType.SideGunsB:
                _type = ProjectileType.FlakCannon;
                break;
            case SlotType.SideGunsC:
                _type = ProjectileType.FlakCannon;
                break;
            case SlotType.SideGunsD:
                _type = ProjectileType.FlakCannon;
                break;
            case SlotType.JPMainGunsA1:
                _type = ProjectileType.FlakCannon;
                break;
            case SlotType.JPSideGunsB2:
                _type = ProjectileType.FlakCannon;
                break;
            case SlotType.JPSideGunsC:
                _type = ProjectileType.FlakCannon;
                break;
            case SlotType.JPSideGunsD:
                _type = ProjectileType.FlakCannon;
                break;
        }

        return _type;
    }

    protected override void GetGunValues(SlotType slot, out float damage, out float fireRate, out float range)
    {
        if (shipData != null)
        {
            // The ship's damage is shared among its gun slots: 60 damage at modifier 1.5 across 3
            // slots gives 30 per gun.
            damage = (shipData.Damage * difficultyModifier) / ShipObject.GunSlots.Count;
            fireRate = shipData.FireRate;
            range = shipData.Range;
        }
        else
        {
            damage = 0;
            fireRate = 0;
            range = 0;
        }
    }

    protected override void SetShipLayer(GameObject go)
    {
        WelbeVel.Utility.UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("Enemy"), LayerMask.NameToLayer("Wheels"));
    }

    protected override Fireable AddFireableComponent()
    {
        return gameObject.AddComponent<EnemyFireable>();
    }

    /// <summary>
    /// Adds force to the ship's rigidbody
    /// </summary>
    /// <param name="force">The force to add to the rigidbody</param>
    public virtual void AddForce(Vector3 force, Vector3 position)
    {
        if (Rigidbody != null)
        {
            // Impulses have no effect on a kinematic body, so the body is switched to dynamic
            // first and stays that way.
            Rigidbody.isKinematic = false;
            Rigidbody.AddForceAtPosition(force, position, ForceMode.Impulse);
        }
    }
}
