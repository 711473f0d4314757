/*
 * A singleton catalog of serializable entries (projectiles, tanks, enemies, guns, pickups,
 * dialogues, flags, commanders and missions) that callers look up by ID, by type or by 1-based
 * level. Most getters take the first matching entry with List.Find and log an error when nothing
 * matches. They then pass the entry to the matching Init method, which loads its prefab, sprite or
 * texture from the stored path the first time and stores it on the entry itself, so later lookups
 * skip the load. Entries are classes and are returned by reference, so anything a caller changes
 * stays in the shared lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class Database : WelbeVel.Singleton<Database>
{
    public List<Database.Projectile> Projectiles = new List<Database.Projectile>();
    public List<Database.Tank> Tanks = new List<Database.Tank>();
    public List<Database.Enemy> Enemies = new List<Database.Enemy>();
    public List<Database.Gun> Guns = new List<Database.Gun>();
    public List<SpecialGun> SpecialGuns = new List<SpecialGun>();
    public List<Database.Pickup> Pickups = new List<Database.Pickup>();
    public List<Database.Dialogue> Dialogues = new List<Database.Dialogue>();
    public List<Database.DialogueCharacter> DialogueCharacters = new List<Database.DialogueCharacter>();
    public List<Database.Flag> Flags = new List<Database.Flag>();
    public List<CommanderDataObject> Commanders = new List<CommanderDataObject>();
    public List<MissionDataObject> Missions = new List<MissionDataObject>();
    public List<SpecialMissionDataObject> SpecialMissions = new List<SpecialMissionDataObject>();

    public Database() : base()
    {

    }

    /// <summary>
    /// Levels are 1-based: level 3 reads Missions[2], and level 0 or any negative level is clamped
    /// to index 0; a level above Missions.Count throws from the list indexer.
    /// </summary>
    public MissionDataObject GetMission(int level)
    {
        return Missions[Mathf.Max(level - 1, 0)];
    }

    /// <summary>
    /// Uses the same 1-based clamping as GetMission: level 1 and level 0 both read
    /// SpecialMissions[0].
    /// </summary>
    public SpecialMissionDataObject GetSpecialMission(int level)
    {
        return SpecialMissions[Mathf.Max(level - 1, 0)];
    }

    public CommanderDataObject GetCommander(string Name)
    {
        // Only the first commander whose name equals Name is used; if none matches, the error is
        // logged and null is returned.
        CommanderDataObject data = this.Commanders.Find(x => x.name == Name);
        if (data == null)
        {
            Debug.LogError("Unable to find Commander!");
        }
        return data;
    }

    public Database.Gun GetGun(string ID)
    {
        // Everything from the first "_d" onward is dropped before the lookup, so "cannon_d2"
        // searches for "cannon", and "a_dx_b" searches for "a".
        if(ID.Contains("_d"))
        {
            ID = ID.Substring(0, ID.IndexOf("_d"));
        }
        Database.Gun data = this.Guns.Find(x => x.ID == ID);
        // A missing entry is only logged, and the Init methods skip null, so callers receive null.
        if (data == null)
        {
            Debug.LogError("Unable to find Gun! ID: " + ID);
        }
        this.InitGun(data);
        return data;
    }

    public Database.Tank GetTank(string ID)
    {
        // A missing ID logs an error and returns null, since InitTank ignores null.
        Database.Tank data = this.Tanks.Find(x => x.ID == ID);
        if (data == null)
        {
            Debug.LogError("Unable to find Ship: " + ID);
        }
        this.InitTank(data);
        return data;
    }

    public Database.Tank GetTank(int index)
    {
        // The list indexer throws for an index outside 0..Count-1; only a null element inside the
        // range reaches the log.
        Database.Tank data = this.Tanks[index];
        if (data == null)
        {
            Debug.LogError("Unable to find Ship!");
        }
        this.InitTank(data);
        return data;
    }

    public PlayerShipData GetTankData(int index)
    {
        // Depends on the tank's prefab having loaded and carrying a ShipObject; the explicit cast
        // throws InvalidCastException if ShipData is not a PlayerShipData.
        return (PlayerShipData)GetTank(index).Prefab.GetComponent<ShipObject>().ShipData;
    }

    public Database.Enemy GetEnemy(TankType type)
    {
        // Only the first enemy entry with this TankType is returned, so a duplicate type never
        // wins a lookup.
        Database.Enemy data = this.Enemies.Find(x => x.Type == type);
        if (data == null)
        {
            Debug.LogError("Unable to find Enemy!");
        }
        this.InitEnemy(data);
        return data;
    }

    public Database.Projectile GetProjectile(ProjectileType type)
    {
        Database.Projectile data = this.Projectiles.Find(x => x.Type == type);
        if (data == null)
        {
            Debug.LogError("Unable to find Projectile!");
        }
        this.InitProjectile(data);
        return data;
    }

    public Database.Pickup GetPickup(PickupType type)
    {
        Database.Pickup data = this.Pickups.Find(x => x.Type == type);
        if (data == null)
        {
            Debug.LogError("Unable to find Pickup!");
        }
        this.InitPickup(data);
        return data;
    }

    public DialogueData GetDialogueData(string ID)
    {
        // An unknown ID gives null, which is logged.
        DialogueData data = this.Dialogues.Find(x => x.DialogueID == ID)?.DialogueData;
        if (data == null)
        {
            Debug.LogError("Unable to find DialogueData!");
        }
        return data;
    }

    public Database.DialogueCharacter GetDialogueCharacter(DialogueCharacterID ID)
    {
        Database.DialogueCharacter data = this.DialogueCharacters.Find(x => x.DialogueCharacterID == ID);
        if (data == null)
        {
            Debug.LogError("Unable to find DialogueCharacter!");
        }
        this.InitDialogueCharacter(data);
        return data;
    }

    public Database.Flag GetFlag(string ID)
    {
        // A missing entry is not logged: InitFlag checks for null and the method returns null.
        Database.Flag data = this.Flags.Find(x => x.ID == ID);
        this.InitFlag(data);
        return data;
    }

    #region Init

    /// <summary>
    /// Lazy load: Unity's bool conversion treats an unassigned or destroyed Prefab as false, so the
    /// asset is fetched only when none is held and a path is set; an empty Path means nothing to
    /// load.
    /// </summary>
    private void InitGun(Database.Gun gun)
    {
        if (gun != null && !gun.Prefab && !string.IsNullOrEmpty(gun.Path))
        {
            gun.Prefab = WelbeVel.Utility.UtilityFunctions.GetAsset<GameObject>(gun.Path);
        }
    }

    /// <summary>
    /// Unlike the other Init methods there is no null check, so ship must be non-null; the prefab
    /// and the placeholder are loaded independently of each other.
    /// </summary>
    private void InitShip(Database.Ship ship)
    {
        if (!ship.Prefab && !string.IsNullOrEmpty(ship.Path))
        {
            ship.Prefab = WelbeVel.Utility.UtilityFunctions.GetAsset<GameObject>(ship.Path);
        }
        if (!ship.PlaceHolder && !string.IsNullOrEmpty(ship.PlaceholderPath))
        {
            ship.PlaceHolder = WelbeVel.Utility.UtilityFunctions.GetAsset<GameObject>(ship.PlaceholderPath);
        }
    }

    private void InitTank(Database.Tank tank)
    {
        if (tank != null && !tank.Prefab && !string.IsNullOrEmpty(tank.Path))
        {
            tank.Prefab = WelbeVel.Utility.UtilityFunctions.GetAsset<GameObject>(tank.Path);
        }
    }

    private void InitEnemy(Database.Enemy enemy)
    {
        if (enemy != null && !enemy.Prefab && !string.IsNullOrEmpty(enemy.Path))
        {
            enemy.Prefab = WelbeVel.Utility.UtilityFunctions.GetAsset<GameObject>(enemy.Path);
        }
    }

    /// <summary>
    /// Shell and HitEffect are checked and loaded separately, so an entry with only a HitEffectPath
    /// still gets its hit effect.
    /// </summary>
    private void InitProjectile(Database.Projectile projectile)
    {
        if (projectile != null && !projectile.Shell && !string.IsNullOrEmpty(projectile.Path))
        {
            projectile.Shell = WelbeVel.Utility.UtilityFunctions.GetAsset<GameObject>(projectile.Path);
        }
        if (projectile != null && !projectile.HitEffect && !string.IsNullOrEmpty(projectile.HitEffectPath))
        {
            projectile.HitEffect = WelbeVel.Utility.UtilityFunctions.GetAsset<GameObject>(projectile.HitEffectPath);
        }
    }

    private void InitPickup(Database.Pickup pickup)
    {
        if (pickup != null && !pickup.Prefab && !string.IsNullOrEmpty(pickup.Path))
        {
            pickup.Prefab = WelbeVel.Utility.UtilityFunctions.GetAsset<GameObject>(pickup.Path);
        }
    }

    /// <summary>
    /// Public so callers can preload flags; the icon is read as a Sprite from Path, and the texture
    /// comes from Path2.
    /// </summary>
    public void InitFlag(Database.Flag flag)
    {
        if (flag != null)
        {
            if (!flag.Icon && !string.IsNullOrEmpty(flag.Path))
            {
                flag.Icon = WelbeVel.Utility.UtilityFunctions.GetAsset<Sprite>(flag.Path, flag.Path);
            }
            if (!flag.Texture && !string.IsNullOrEmpty(flag.Path2))
            {
                flag.Texture = WelbeVel.Utility.UtilityFunctions.GetAsset<Texture>(flag.Path2);
            }
        }
    }

    /// <summary>
    /// A null entry in the list is skipped by the single-flag overload, but a null list throws when
    /// it is enumerated.
    /// </summary>
    public void InitFlag(List<Database.Flag> flags)
    {
        foreach (Database.Flag flag in flags)
        {
            this.InitFlag(flag);
        }
    }

    /// <summary>
    /// Loads the portrait sprite only once per entry, using the same two-argument GetAsset form as
    /// flag icons.
    /// </summary>
    private void InitDialogueCharacter(Database.DialogueCharacter character)
    {
        if (character != null && !character.Sprite && !string.IsNullOrEmpty(character.Path))
        {
            character.Sprite = WelbeVel.Utility.UtilityFunctions.GetAsset<Sprite>(character.Path, character.Path);
        }
    }

    #endregion

    /// <summary>
    /// Path fills Shell and HitEffectPath fills HitEffect; both default to empty, which the Init
    /// methods read as nothing to load.
    /// </summary>
    [System.Serializable]
    public class Projectile
    {
        public ProjectileType Type;
        public GameObject Shell;
        public GameObject HitEffect;
        public ProjectileData ProjectileData;
        public string Path = string.Empty;
        public string HitEffectPath = string.Empty;
    }

    /// <summary>
    /// Prefab comes from Path and PlaceHolder from PlaceholderPath, each loaded by InitShip when
    /// missing.
    /// </summary>
    [System.Serializable]
    public class Ship
    {
        public string ID;
        public GameObject Prefab;
        public GameObject PlaceHolder;
        public bool ShopItem;
        public FactionType FactionType;
        public string Path = string.Empty;
        public string PlaceholderPath = string.Empty;
    }

    /// <summary>
    /// GetTank fills Prefab from Path on first lookup.
    /// </summary>
    [System.Serializable]
    public class Tank
    {
        public string ID;
        public GameObject Prefab;
        public bool ShopItem;
        public TankType TankType;
        public string Path = string.Empty;
    }

    [System.Serializable]
    public class Enemy
    {
        public TankType Type;
        public GameObject Prefab;
        public string Path = string.Empty;
    }

    [System.Serializable]
    public class Gun
    {
        public string ID;
        public GameObject Prefab;
        public string Path = string.Empty;
    }

    [System.Serializable]
    public class Pickup
    {
        public PickupType Type;
        public GameObject Prefab;
        public string Path = string.Empty;
    }

    [System.Serializable]
    public class Dialogue
    {
        public string DialogueID;
        public DialogueData DialogueData;
    }

    [System.Serializable]
    public class DialogueCharacter
    {
        public DialogueCharacterID DialogueCharacterID;
        public string Name;
        public Sprite Sprite;
        public string Path = string.Empty;
    }

    /// <summary>
    /// Path fills Icon and Path2 fills Texture through InitFlag.
    /// </summary>
    [System.Serializable]
    public class Flag
    {
        public string ID;
        public Sprite Icon;
        public Texture Texture;
        public FlagCategory FlagCat;
        public string Path = string.Empty;
        public string Path2 = string.Empty;
    }
}
