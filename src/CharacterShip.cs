using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Serialize;

/// <summary>
/// Base of every vehicle that is built from the database. SpawnShip places the ship model under
/// SpawnParent and InitializeShip builds one Fireable per gun slot of the model. Subclasses choose
/// the guns, projectiles, values and layers through the virtual slot methods.
/// </summary>
public class CharacterShip : Ship
{
    #region Events

    public event Action OnShipStatsChanged;
    public event Action OnShipSpawned;

    #endregion

    #region Properties

    public string ShipID { get; protected set; }
    public ShipObject ShipObject { get; protected set; }
    /// <summary>
    /// Only loaded for player controlled ships, so it is null for enemies and allies.
    /// </summary>
    public ShipStats ShipStats { get; protected set; }
    /// <summary>
    /// The player data of the model for player controlled ships, the enemy data for all others.
    /// </summary>
    public ShipDataObject Data { get; protected set; }
    public ShipInfo ShipInfo { get; protected set; }
    public List<Fireable> Fireables { get { return fireables; } }

    public virtual bool IsPlayerController
    {
        get
        {
            return false;
        }
    }

    #endregion

    #region Variables

    private const string STATS_KEY = "_Stats";
    private const string DEFAULT_ID = "Default";

    [Header("Ship Model")]
    public Transform SpawnParent;

    protected SetVehicleStats setVehicleStats;
    protected FlagSpawner flagSpawner;

    protected List<Fireable> fireables = new List<Fireable>();
    protected GameObject specialGun;

    #endregion

    #region Unity Lifecycle

    /// <summary>
    /// The player's ship moves here, on the inputs gathered since the last step: throttle and
    /// brake drive its vehicle, which moves the body, and Navigation alone turns it. AI ships steer
    /// from their own Update and the garage ship stands still.
    /// </summary>
    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (this is PlayerShip)
        {
            EVP.VehicleController vehicle = GetComponent<EVP.VehicleController>();
            if (vehicle != null)
            {
                vehicle.throttleInput = throttleInput;
                vehicle.brakeInput = brakeInput;
            }
            Navigation();
        }
    }

    #endregion

    #region Spawning

    /// <summary>
    /// Builds the ship with this database ID. A ship built before is removed first.
    /// </summary>
    public virtual void SpawnShip(string ID)
    {
        if (setVehicleStats == null)
        {
            setVehicleStats = GetComponent<SetVehicleStats>();
        }
        if (SpawnParent == null)
        {
            SpawnParent = transform;
        }

        RemoveShip();

        ShipID = ID;
        Database.Tank tank = Singleton<Database>.Instance.GetTank(ID);

        GameObject model = Instantiate(tank.Prefab, SpawnParent);
        model.transform.localPosition = Vector3.zero;
        model.transform.localRotation = Quaternion.identity;

        ShipObject obj = model.GetComponent<ShipObject>();
        if (obj == null)
        {
            Debug.LogError("Ship " + ID + " has no ShipObject!");
            return;
        }

        InitializeShip(obj);

        if (OnShipSpawned != null)
        {
            OnShipSpawned();
        }
    }

    protected virtual void InitializeShip(ShipObject obj)
    {
        ShipObject = obj;
        Data = (IsPlayerController || obj.EnemyData == null) ? obj.ShipData : obj.EnemyData;
        ShipInfo = obj.GetComponentInChildren<ShipInfo>();
        flagSpawner = GetComponentInChildren<FlagSpawner>();

        // Read before the guns are built, because the player guns depend on the upgrades.
        ShipStats = IsPlayerController ? LoadShipStats() : null;

        for (int i = 0; i < obj.GunSlots.Count; i++)
        {
            SpawnGunSlot(obj.GunSlots[i]);
        }

        SetShipLayer(obj.gameObject);
        SpawnFlag();

        if (ShipStats != null)
        {
            SetSkin(ShipStats.SkinId);
        }

        TrackMovement trackMovement = GetComponent<TrackMovement>();
        if (trackMovement != null)
        {
            trackMovement.Initialize();
        }
    }

    /// <summary>
    /// One Fireable per slot. A gun is placed on every transform of the model that is named after
    /// the slot type.
    /// </summary>
    private void SpawnGunSlot(GunSlot slot)
    {
        Fireable fireable = AddFireableComponent();
        fireable.SlotType = slot.SlotType;
        fireable.Controllable = slot.Controllable;
        fireable.ProjectileType = GetProjectileForSlot(slot.SlotType);
        fireable.FireClips = SetSoundForSlot(slot.SlotType);

        float damage, fireRate, range;
        GetGunValues(slot.SlotType, out damage, out fireRate, out range);
        // Only the controllable main guns deal splash damage.
        fireable.SetGunValues(damage, fireRate, range, slot.Controllable);

        GameObject prefab = GetGunForSlot(slot.SlotType, slot.Controllable);
        if (prefab != null)
        {
            string mountName = slot.SlotType.ToString();
            Transform[] children = ShipObject.GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < children.Length; i++)
            {
                if (children[i].name == mountName)
                {
                    fireable.Guns.Add(SpawnGun(prefab, children[i]));
                }
            }
        }

        fireables.Add(fireable);
    }

    private Gun SpawnGun(GameObject prefab, Transform mount)
    {
        GameObject go = Instantiate(prefab, mount);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.name = mount.name;

        Gun gun = go.GetComponent<Gun>();
        OnGunSpawned(gun);
        return gun;
    }

    /// <summary>
    /// Removes the model, the guns and the Fireables of an earlier spawn.
    /// </summary>
    private void RemoveShip()
    {
        for (int i = 0; i < fireables.Count; i++)
        {
            if (fireables[i] != null)
            {
                Destroy(fireables[i]);
            }
        }
        fireables.Clear();

        if (specialGun != null)
        {
            Destroy(specialGun);
            specialGun = null;
        }

        if (ShipObject != null)
        {
            // Deactivated first, so child lookups in this frame no longer find the old model.
            ShipObject.gameObject.SetActive(false);
            Destroy(ShipObject.gameObject);
            ShipObject = null;
        }
    }

    #endregion

    #region Slots

    protected virtual Fireable AddFireableComponent()
    {
        return gameObject.AddComponent<Fireable>();
    }

    /// <summary>
    /// By default the first upgrade gun of the slot.
    /// </summary>
    protected virtual GameObject GetGunForSlot(SlotType slot, bool controllable)
    {
        GunSlot gunSlot = ShipObject.GunSlots.Find(x => x.SlotType == slot);
        if (gunSlot == null || gunSlot.UpgradeGunNames.Count == 0)
        {
            return null;
        }
        return Singleton<Database>.Instance.GetGun(gunSlot.UpgradeGunNames[0]).Prefab;
    }

    protected virtual ProjectileType GetProjectileForSlot(SlotType slot)
    {
        return ProjectileType.None;
    }

    protected virtual void GetGunValues(SlotType slot, out float damage, out float fireRate, out float range)
    {
        damage = 0;
        fireRate = 0;
        range = 0;
    }

    protected virtual AudioClip[] SetSoundForSlot(SlotType slot)
    {
        return null;
    }

    protected virtual void OnGunSpawned(Gun gun)
    {
    }

    /// <summary>
    /// Replaces the guns of the slot with new ones from gunPrefab, in the same places.
    /// </summary>
    public void SetGunForSlot(SlotType slot, GameObject gunPrefab)
    {
        Fireable fireable = fireables.Find(x => x != null && x.SlotType == slot);
        if (fireable == null || gunPrefab == null)
        {
            return;
        }

        for (int i = 0; i < fireable.Guns.Count; i++)
        {
            Gun oldGun = fireable.Guns[i];
            Transform mount = oldGun.transform.parent;
            Destroy(oldGun.gameObject);
            fireable.Guns[i] = SpawnGun(gunPrefab, mount);
        }

        // Counts the barrels of the new guns.
        fireable.OnMyGunUpdated();
    }

    protected virtual void SetShipLayer(GameObject go)
    {
    }

    #endregion

    #region Customization

    protected virtual void SpawnFlag()
    {
        if (flagSpawner != null)
        {
            flagSpawner.SpawnFlag();
        }
    }

    /// <summary>
    /// Shows the flag on every Flag of the ship without changing the stats, so it also works as a
    /// preview.
    /// </summary>
    public void SetFlag(string id)
    {
        Flag[] flags = GetComponentsInChildren<Flag>();
        for (int i = 0; i < flags.Length; i++)
        {
            flags[i].SetFlag(id);
        }
    }

    /// <summary>
    /// The skin material goes on the hull, the turret material on the guns. Ships without player
    /// data or without a matching skin keep their materials.
    /// </summary>
    public void SetSkin(string id)
    {
        PlayerShipData playerData = Data as PlayerShipData;
        if (playerData == null || playerData.Skins == null)
        {
            return;
        }

        Skin skin = playerData.GetSkin(id);
        if (skin == null)
        {
            return;
        }

        if (ShipInfo != null && ShipInfo.MeshRenderer != null && skin.SkinMaterial != null)
        {
            ShipInfo.MeshRenderer.sharedMaterial = skin.SkinMaterial;
        }

        if (skin.TurretMaterial != null)
        {
            foreach (var fireable in fireables)
            {
                foreach (var gun in fireable.Guns)
                {
                    foreach (var meshRenderer in gun.GetComponentsInChildren<MeshRenderer>())
                    {
                        meshRenderer.sharedMaterial = skin.TurretMaterial;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mounts the special gun with this ID on the ship model. Ships with a built-in turret or
    /// without a turret get none, and an unknown ID only removes the current one.
    /// </summary>
    public virtual void SetSpecialGun(string ID)
    {
        if (specialGun != null)
        {
            Destroy(specialGun);
            specialGun = null;
        }

        PlayerShipData playerData = Data as PlayerShipData;
        if (ShipObject == null || (playerData != null && (playerData.NoTurret || playerData.BuildInTurret)))
        {
            return;
        }

        SpecialGun gun = Singleton<Database>.Instance.SpecialGuns.Find(x => x.ID == ID);
        if (gun == null || gun.Prefab == null || gun.Prefab.Value == null)
        {
            return;
        }

        specialGun = Instantiate(gun.Prefab.Value, ShipObject.transform);
    }

    #endregion

    #region Stats

    /// <summary>
    /// Stats for a ship nobody has changed yet: default skin, flag and special gun, and every
    /// upgrade at level 0.
    /// </summary>
    public static ShipStats CreateDefaultShipsStats(bool unlocked)
    {
        ShipStats stats = new ShipStats();
        stats.Unlocked = unlocked;
        stats.SkinId = DEFAULT_ID;
        stats.FlagId = DEFAULT_ID;
        stats.SpecialGunId = DEFAULT_ID;

        foreach (UpgradeSlotType slotType in Enum.GetValues(typeof(UpgradeSlotType)))
        {
            // The garage names share their values with the gun upgrades, so each value once.
            if (stats.GetUpgrade(slotType) == null)
            {
                UpgradeSlotInfo upgrade = new UpgradeSlotInfo();
                upgrade.SlotType = slotType;
                upgrade.Level = 0;
                stats.Upgrades.Add(upgrade);
            }
        }

        return stats;
    }

    /// <summary>
    /// Reads the saved stats; a ship without saved stats gets the defaults, unlocked when its data
    /// is not locked.
    /// </summary>
    protected ShipStats LoadShipStats()
    {
        ShipStats stats = SerializeToString.XmlDeserializeFromString<ShipStats>(SecurePlayerPrefs.GetString(ShipID + STATS_KEY, string.Empty));
        if (stats == null)
        {
            PlayerShipData playerData = Data as PlayerShipData;
            stats = CreateDefaultShipsStats(playerData != null && !playerData.Locked);
        }
        return stats;
    }

    public void Save()
    {
        if (ShipStats == null)
        {
            return;
        }

        SecurePlayerPrefs.SetString(ShipID + STATS_KEY, SerializeToString.XmlSerializeToString(ShipStats));
        ZPlayerPrefs.Save();

        if (OnShipStatsChanged != null)
        {
            OnShipStatsChanged();
        }
    }

    /// <summary>
    /// Called when the saved stats were changed elsewhere, for example by a purchase: reads them
    /// again and tells the listeners.
    /// </summary>
    public virtual void ShipStatsChanged()
    {
        if (!string.IsNullOrEmpty(ShipID))
        {
            ShipStats = LoadShipStats();
        }

        if (OnShipStatsChanged != null)
        {
            OnShipStatsChanged();
        }
    }

    #endregion
}
