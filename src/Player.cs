/*
 * Drives the player's ship. It spawns the hull chosen in the account and derives speed, armor and
 * gun damage from upgrade levels plus commander bonuses. It also answers EventManager requests for
 * the player transform and for special-power damage. Start sets the AI global variable, loads the
 * commander, spawns the ship and applies stats, then caches this object and its first gun in
 * statics. Gun choice, projectile type, damage and fire rate per slot come from the overrides
 * below.
 */
using BehaviorDesigner.Runtime;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Audio;
using WelbeVel.UI;
using WelbeVel.Utility;

public class Player : PlayerShip
{
	[Header("Sounds")] public AudioClip MainFire;

	public AudioClip AutoFire;
    protected CommanderDataObject commanderData;

	private float lastSpeed;

	public PlayerShipData PlayerShipData { get; protected set; }

	[Header("Player Damage Testing")]
    public float DamageMainGunsA1 = 50f;
    public float DamageMainGunsA2 = 25f;
    public float DamageSideGunsB = 0.1f;
    public float DamageSideGunsC = 0.1f;
    public float DamageSideGunsD = 0.1f;

    public float FireRateMainGunsA1 = 1.1f;
	public float FireRateMainGunsA2 = 0.5f;
    public float FireRateSideGunsB = 400f;
    public float FireRateSideGunsC = 250f;
    public float FireRateSideGunsD = 100f;
    GameObject flag;

    public GameObject currentGun;
    static GameObject barrelObject;

    static GameObject playerObject;

	protected override void InitializeShip(ShipObject obj)
	{
		// Assigned before the base call so it is already set while base initialization runs. A
		// ShipData of another type makes the explicit cast throw, while null only reaches the
		// error log below.
		PlayerShipData = (PlayerShipData)obj.ShipData;

		base.InitializeShip(obj);

		if (PlayerShipData == null)
			Debug.LogError("Player " + ShipID + " ship does not have PlayerShipData:");

		SpecialFireable[] specialFireables = GetComponents<SpecialFireable>();
        for (int i = 0; i < specialFireables.Length; i++)
        {
            // Every special weapon on this object is seeded with the primary damage at value 0.
            specialFireables[i].InitializeSpecial(setVehicleStats.GetPrimaryDamage(0));
        }
        if (flagSpawner != null && flagSpawner.flag != null)
        {
            flag = flagSpawner.flag.gameObject;
        }

        SpawnFlag();
        ResetFlag();

        SetSpecialGun(ShipStats.SpecialGunId);
    }

    protected override void SpawnFlag()
    {
        base.SpawnFlag();
        if (flagSpawner != null && flagSpawner.flag != null)
        {
            flag = flagSpawner.flag.gameObject;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        EventManager.OnPickup += EventManager_OnPickup;
        EventManager.OnRequestPlayer += EventManager_OnRequestPlayer;
        EventManager.OnRequestSpecialDamage += EventManager_OnRequestSpecialDamage;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        EventManager.OnPickup -= EventManager_OnPickup;
        EventManager.OnRequestPlayer -= EventManager_OnRequestPlayer;
        EventManager.OnRequestSpecialDamage -= EventManager_OnRequestSpecialDamage;
	}

    protected override void Start()
    {
        base.Start();

        SetupPlayerForAI();

        // commanderData must be set before SetShipStats and GetGunValues, which both read it.
        commanderData = WelbeVel.Singleton<Database>.Instance.Commanders[WelbeVel.Singleton<Account>.Instance.CurrentCommandorIndex];


        SpawnShip(Singleton<Database>.Instance.Tanks[Singleton<Account>.Instance.CurrentShipIndex].ID);
        SetShipStats();

        // These statics are shared by all Player instances. They stay null until a Player starts,
        // then point to the most recently started one.
        playerObject = this.gameObject;
        currentGun = GetComponent<Fireable>().Guns[0].gameObject;
        barrelObject = currentGun;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }

    public void ResetSpeed()
    {
        currentSpeed = 0;
    }

    public void ResetFlag()
    {
        // Started by name, so renaming FlagReset breaks this call without a compile error.
        StartCoroutine("FlagReset");
    }

    IEnumerator FlagReset()
    {
        // Hides the flag for three end-of-frame waits, then shows it again; does nothing when
        // there is no flag.
        if (flag != null)
        {
            flag.SetActive(false);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            flag.SetActive(true);

        }
    }



    protected float GetCalcUpgrade(UpgradeSlotType slotType)
    {
		// Maps an upgrade level to a lerp factor: level 2 gives 0.4 and level 5 gives 1.
		// Mathf.Lerp clamps the factor, so higher levels behave like level 5.
		return ShipStats.GetUpgrade(slotType).Level / 5f;
	}

	public void SetShipStats()
	{
		if (ShipStats == null)
			return;
		
		float auxBoost = GetCalcUpgrade (UpgradeSlotType.Speed);
		// Example: SpeedLvlMin 0.2, SpeedLvlMax 0.6 and level 3 give 0.44. A CommanderSpeed weight
		// of 0.1 times commander Speed 0.5 adds 0.05, for 0.49 after clamping to 0..1.
		Speed = Mathf.Clamp01 (Mathf.Lerp (PlayerShipData.SpeedLvlMin, PlayerShipData.SpeedLvlMax, auxBoost) + PlayerShipData.CommanderSpeed * commanderData.Speed);

       setVehicleStats.PassVehicleSpeed(Speed);
		vp_FPController controller = GetComponent<vp_FPController>();
		if (controller != null)
		{
			controller.MotorAcceleration = Speed * 0.35f;
        }

        auxBoost = GetCalcUpgrade (UpgradeSlotType.Armor);
		PlayerHealth health = GetComponent<PlayerHealth> ();
        if (health != null)
        {
			// Armor uses the same lerp-plus-commander formula, and ResetHealth runs after
			// StartHealth is replaced.
			health.StartHealth = setVehicleStats.GetArmor(Mathf.Clamp01 (Mathf.Lerp (PlayerShipData.ArmorLvlMin, PlayerShipData.ArmorLvlMax, auxBoost) + PlayerShipData.CommanderArmor * commanderData.Armor));
			health.ResetHealth ();
        }
    }

	float EventManager_OnRequestSpecialDamage (SpecialType item)
	{
        // Torpedo uses the primary damage at value 0, Missile and Airstrike a fixed 600,
        // Flamethrower three times the primary damage, and any other type 0.
        switch (item)
        {
            case SpecialType.Torpedo:
            return setVehicleStats.GetPrimaryDamage(0);

            case SpecialType.Missile:
            case SpecialType.Airstrike:
                return 600;
            case SpecialType.Flamethrower:
                return setVehicleStats.GetPrimaryDamage(0) * 3;
            default:
                return 0;


        }		
	}

	public void EventManager_OnPickup (PickupType type, float value)
	{
		if (type == PickupType.Speed)
        {
            // value scales the ship's Speed, so 0.5 asks for a boost of half that speed.
            IncreaseSpeed(Speed * value, 10);
        }
    }

	Transform EventManager_OnRequestPlayer ()
	{
		return transform;
	}

	protected override void OnGunSpawned(Gun gun)
	{
		gun.gameObject.AddComponent<FlamethrowerFire>();
	}

    protected override GameObject GetGunForSlot(SlotType slot, bool controllable)
    {

        GameObject prefab = null;

        GunSlot gunSlot = ShipObject.GunSlots.Find((x) => x.SlotType == slot);

        if (gunSlot != null)
        {
            UpgradeSlotType upgradeSlotType = (controllable ? UpgradeSlotType.PrimairyGun : UpgradeSlotType.SecondaryGun);
            UpgradeSlotInfo upgradeSlot = ShipStats.Upgrades.Find((x) => x.SlotType == upgradeSlotType);
            // Precedence makes this (Level / 5 * count) - 1. With 3 upgrade guns, level 5 gives 2,
            // level 3 rounds 0.8 to 1, and level 0 gives -1, which is clamped to 0 below.
            int index = Mathf.RoundToInt(upgradeSlot.Level / 5f * gunSlot.UpgradeGunNames.Count - 1);

            index = Mathf.Clamp(index, 0, gunSlot.UpgradeGunNames.Count - 1);
            // The gun prefab is the slot's upgrade gun at that index.
            prefab = Singleton<Database>.Instance.GetGun(gunSlot.UpgradeGunNames[index]).Prefab;
			Gun gun = prefab.GetComponent<Gun> ();
            if ( controllable )
            {
				// This changes the prefab's own Gun component, so every later instance of that
				// prefab can pitch.
				gun.CanPitch = true;
            }
        }

        return prefab;
    }

    protected override ProjectileType GetProjectileForSlot(SlotType slot)
    {
        var projectileType = ProjectileType.FlakCannon;

        // Only the D side slots fire machine-gun rounds; every other slot uses flak cannon
        // projectiles.
        if (slot == SlotType.SideGunsD || slot == SlotType.JPSideGunsD)
        {
            projectileType = ProjectileType.MachineGun;
        }

        return projectileType;
    }

    protected override void GetGunValues(SlotType slot, out float damage, out float fireRate, out float range)
	{

        damage = 2f;
        fireRate =  1f;
        range = 400f;
        ProjectileType projectileType = GetProjectileForSlot(slot);
        Database.Projectile projectileData = Singleton<Database>.Instance.GetProjectile(projectileType);
        
        float calcUpgrade = GetCalcUpgrade(UpgradeSlotType.PrimairyGun);
		float PrimaryGun = setVehicleStats.GetPrimaryDamage(Mathf.Clamp01(Mathf.Lerp(PlayerShipData.PrimaryGunLvlMin, PlayerShipData.PrimaryGunLvlMax, calcUpgrade) + PlayerShipData.CommanderPrimaryDamage * commanderData.PrimaryGun));
		calcUpgrade = GetCalcUpgrade(UpgradeSlotType.SecondaryGun);
		float SecondaryGun = setVehicleStats.GetAutomaticDamage(Mathf.Clamp01(Mathf.Lerp(PlayerShipData.AutomaticGunLvlMin, PlayerShipData.AutomaticGunLvlMax, calcUpgrade) + PlayerShipData.CommanderAutomaticDamage * commanderData.AutomaticGun));


		GunSlotTypeModifier slotMod = PlayerShipData.GetGunModifiers(slot);
        // The 2, 1 and 400 defaults above are always overwritten; the fire rate comes from the
        // projectile data.
        fireRate = (projectileData.ProjectileData.FireRate);

        // The slot must be in ShipObject.GunSlots, otherwise Find returns null and this line
        // throws. Controllable slots use primary damage at the base fire rate, and other slots use
        // secondary damage at double the fire rate. Both get range 250.
        if (ShipObject.GunSlots.Find((x) => x.SlotType == slot).Controllable)
        {
            damage = (PrimaryGun * slotMod.Damage);
            fireRate = fireRate * 1f;
			range = 250f;
        }
		else
		{
			damage = (SecondaryGun * slotMod.Damage);
			fireRate = fireRate * 2f;
			range = 250f;
		}
	}

	public float MechDLCTurretsStats()
	{
		float calcUpgrade = GetCalcUpgrade(UpgradeSlotType.SecondaryGun);
		// Uses the same secondary-gun damage as GetGunValues, but always scaled by the MainGunsA1
		// modifier.
		float SecondaryGun = setVehicleStats.GetAutomaticDamage(Mathf.Clamp01(Mathf.Lerp(PlayerShipData.AutomaticGunLvlMin, PlayerShipData.AutomaticGunLvlMax, calcUpgrade) + PlayerShipData.CommanderAutomaticDamage * commanderData.AutomaticGun));


		GunSlotTypeModifier slotMod = PlayerShipData.GetGunModifiers(SlotType.MainGunsA1);
		return (SecondaryGun * slotMod.Damage);
	}

    protected override AudioClip[] SetSoundForSlot(SlotType slot)
    {
        return Singleton<Database>.Instance.GetProjectile(GetProjectileForSlot(slot)).ProjectileData.FireSounds;
    }

    public void SetGunForSlot()
    {
        SetGunForSlot(SlotType.MainGunsA1, Singleton<Database>.Instance.GetGun("PrimaryManualGunsA1").Prefab);
    }

    protected override void SetShipLayer(GameObject go)
    {
        go.SetLayerRecursively(LayerMask.NameToLayer("Player"));
    }

    #region Fireable

    protected override Fireable AddFireableComponent()
    {
        return gameObject.AddComponent<PlayerFireable>();
    }
    #endregion

    #region Events
    protected override void OnSpeedChanged()
    {

        // Reports speed as a fraction of the maximum: 0.3 out of a Speed of 0.6 sends 0.5. A Speed
        // of 0 gives Infinity or NaN rather than throwing.
        float changingSpeed = currentSpeed / Speed;
        EventManager.PlayerSpeedChanged(changingSpeed);
    }
    #endregion

    void SetupPlayerForAI()
    {
        // Stores this object in the global variable named Player, which the behavior trees can
        // read.
        GlobalVariables.Instance.SetVariable("Player", gameObject);
    }

    public static GameObject GetPlayer()
    {
        return playerObject;
    }

    public static GameObject GetBarrel()
    {
        return barrelObject;
    }
}
