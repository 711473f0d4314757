/// <summary>
/// Game-wide enums. Names of ship types are used as ship and prefab IDs, and several enums are
/// saved or indexed by their int value, so only append new values at the end.
/// </summary>

public enum CurrencyType
{
    SoftCurrency,
    HardCurrency,
    // Other names used for the hard currency.
    Hard = HardCurrency,
    Gold = HardCurrency
}

/// <summary>
/// Must stay gap-free and without aliases: Account loops over every value and saves each under
/// its name.
/// </summary>
public enum SpecialType
{
    Airstrike,
    Flamethrower,
    Missile,
    Repair,
    Torpedo
}

public enum PickupType
{
    Repair,
    Gold,
    Cash,
    Torpedo,
    Airstrike,
    Flamethrower,
    Speed,
    DamageIncrease
}

/// <summary>
/// Gun slots on a ship model; the name is also used for the spawned gun objects.
/// </summary>
public enum SlotType
{
    MainGunsA1,
    MainGunsA2,
    SideGunsB,
    SideGunsC,
    SideGunsD,
    JPMainGunsA1,
    JPSideGunsB2,
    JPSideGunsC,
    JPSideGunsD
}

public enum UpgradeSlotType
{
    Armor,
    Speed,
    PrimairyGun,
    SecondaryGun,
    // Garage names of the two gun upgrades.
    Weapon = PrimairyGun,
    WeaponRight = SecondaryGun
}

public enum ProjectileType
{
    None,
    FlakCannon,
    MachineGun,
    Flamethrower,
    GlowingFlankCannon
}

/// <summary>
/// The name is the ship ID and the value is the index in Database.Tanks, so keep both in the
/// same order. Mech types must have "Mech" in their name.
/// </summary>
public enum TankType
{
    US_Sherman,
    UK_Cromwell,
    DE_PanzerIV,
    UK_Crocodile,
    US_Pershing,
    DE_Panther,
    DE_Tiger,
    US_MechWalker,
    UK_MechStrider,
    DE_MechPanzer,
    JP_MechTitan
}

/// <summary>
/// Order of SetAI.AI: the value is the index of the behaviour tree.
/// </summary>
public enum AIType
{
    Invader,
    Patrol,
    Convoy,
    ConvoyDefence,
    Boss
}

/// <summary>
/// The name is the ship ID of the ground unit.
/// </summary>
public enum GroundType
{
    Bunker,
    AntiTankGun,
    Artillery,
    AAGun
}

public enum TurretType
{
    None,
    Cannon,
    MachineGun,
    Flamethrower,
    Rocket
}

public enum ConditionType
{
    DestroyTargets,
    ReachDestination,
    ProtectTargets,
    TimeLimit,
    SubscribeToGlobal,
    EnableGameObjects
}

public enum BankDirection
{
    None,
    Left,
    Right
}

public enum FactionType
{
    US,
    UK,
    Germany,
    Japan
}

public enum FlagCategory
{
    Nation,
    Special
}

public enum DialogueCharacterID
{
    Commander,
    Pilot,
    Scout,
    Enemy
}

public enum SpawnType
{
    Position,
    Tag,
    Index
}

/// <summary>
/// Values 0 to 2 match LoadInScenes.Difficulty; Veteran is only set on single enemies.
/// </summary>
public enum DifficultyType
{
    Easy,
    Skilled,
    Hard,
    Veteran
}

/// <summary>
/// Same values as LoadInScenes.Difficulty.
/// </summary>
public enum GameDifficulty
{
    EASY,
    NORMAL,
    HARD
}

/// <summary>
/// Same values as LoadInScenes.Difficulty, as constants so they can be used in a switch on it.
/// </summary>
public static class Difficulty
{
    public const int Easy = 0;
    public const int Normal = 1;
    public const int Hard = 2;
}

/// <summary>
/// Languages by the GeneralMenus.Language value they stand for.
/// </summary>
public static class LanguageType
{
    public const GeneralMenus.Language Chinese = GeneralMenus.Language.Chinese;
}
