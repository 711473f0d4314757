/*
 * A ground unit that spawns its ship from its GroundType name on Start and registers as an ally or
 * an enemy. InitializeShip reads the enemy data before base initialization, scaling health by the
 * requested difficulty. Every gun slot gets the AntiTankGun prefab firing FlakCannon projectiles,
 * and the data's damage is split across the slots. Navigation is empty, so the unit never moves
 * itself.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;

public class GroundEnemy : CharacterShip
{
    public GroundType GroundType;
    public bool IsAlly = false;

    private EnemyShipData shipData;
    private PlayerShipData playerData;
    private float difficultyModifier = 1;

    protected override void Start()
    {
        base.Start();
        SpawnShip(GroundType.ToString());

        if (IsAlly)
        {
            // Registration happens after SpawnShip, so listeners receive a unit that already has
            // its ship.
            EventManager.RegisterAlly(this.transform);
        }
        else
        {
            EventManager.RegisterEnemy(this.transform);
        }
    }

    protected override void InitializeShip(ShipObject obj)
    {
        shipData = obj.EnemyData as EnemyShipData;
        playerData = obj.ShipData as PlayerShipData;

        if (shipData != null)
        {
            // The difficulty is read once per initialization; for example, Health 100 at
            // difficulty 1.5 gives StartHealth 150, applied by ResetHealth.
            difficultyModifier = EventManager.RequestDifficulty();
            Speed = shipData.Speed;
            var health = GetComponent<Health>();
            health.StartHealth = shipData.Health * difficultyModifier;
            health.ResetHealth();
        }
        base.InitializeShip(obj);
    }

    protected override GameObject GetGunForSlot(SlotType slot, bool controllable)
    {
        return Singleton<Database>.Instance.GetGun("AntiTankGun").Prefab;
    }

    protected override ProjectileType GetProjectileForSlot(SlotType slot)
    {
        return ProjectileType.FlakCannon;
    }

    protected override void GetGunValues(SlotType slot, out float damage, out float fireRate, out float range)
    {
        if (shipData != null)
        {
            // Damage is split across the slots: Damage 30 at difficulty 2 with three slots gives
            // 20 per gun.
            damage = shipData.Damage * difficultyModifier / ShipObject.GunSlots.Count;
            fireRate = shipData.FireRate;
            range = shipData.Range;
        }
        else
        {
            // Without enemy data, every gun gets zero damage, fire rate and range.
            damage = 0;
            fireRate = 0;
            range = 0;
        }
    }

    protected override void SetShipLayer(GameObject go)
    {
        // The layer is set on the whole hierarchy so that child colliders match the side.
        if (IsAlly)
        {
            UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("Ally"));
        }
        else
        {
            UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("Enemy"));
        }
    }

    protected override Fireable AddFireableComponent()
    {
        return gameObject.AddComponent<GroundFireable>();
    }

    protected override void Navigation()
    {
    }
}
