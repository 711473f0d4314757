/*
 * ScriptableObject asset, created from the Warships menu, that holds one ship's shop and stat
 * data. It stores prices, unlock and IAP flags, shop camera settings, 0–1 stat ranges per upgrade
 * slot, commander values, per-slot gun modifiers, upgrade costs and skins. The lookup methods map
 * a skin id, upgrade slot or gun slot type to its stored entry, with a fallback when data is
 * missing.
 */
using UnityEngine;
using WelbeVel.IAP.UI;

[System.Serializable]
[CreateAssetMenu(fileName = "PlayerShipData", menuName = "Warships/PlayerShipData", order = 1)]
public class PlayerShipData : ShipDataObject
{
    [System.Serializable]
    public class UpgradeInfo
    {
        public UpgradeSlotType UpgradeSlot;
        /// <summary>
        /// Each element is one cost entry for this slot, pairing an amount with a currency type
        /// that defaults to soft currency.
        /// </summary>
        public UpgradeCurrency[] UpgradeCurrencys;
    }

    [System.Serializable]
    public class UpgradeCurrency
    {
        public int Currency;
        public CurrencyType CurrencyType = CurrencyType.SoftCurrency;
    }

    [Header("Item Info")]
    public int SoftCurrency;
    public int HardCurrency;
    public bool IAPOnly;
    public bool Locked = true;
    public bool DailyRewards;
    public bool UseGlowingAmmo;
    public bool BuildInTurret;
    public bool NoTurret;

    [Header("IAP")]
    [IAPProductsName]
    public string IAPId;
    public float RewardMultiplier = 1.0f;

    public CameraSetting ShopCameraSettings;

    public bool SpecialBuyMessage;
    public string SpecialMessage;

    [Header("Ship Stats")]
    [Range(0, 1)]
    public float PrimaryGunLvlMin;
    [Range(0, 1)]
    public float PrimaryGunLvlMax;
    public float CommanderPrimaryDamage;
    [Space]
    [Range(0, 1)]
    public float AutomaticGunLvlMin;
    [Range(0, 1)]
    public float AutomaticGunLvlMax;
    public float CommanderAutomaticDamage;
    [Space]
    [Range(0, 1)]
    public float ArmorLvlMin;
    [Range(0, 1)]
    public float ArmorLvlMax;
    public float CommanderArmor;
    [Space]
    [Range(0, 1)]
    public float SpeedLvlMin;
    [Range(0, 1)]
    public float SpeedLvlMax;
    public float CommanderSpeed;
    [Space]
    public GunSlotTypeModifier[] GunModifiers;

    [Space]
    public UpgradeInfo[] UpgradeItems;

    [Header("Skins")]
    public Skin[] Skins;

    public Skin GetSkin(string id)
    {
        // A null or empty id falls back to the skin whose Id is "Default". On this path Skins must
        // be set, because Array.Find throws on a null array. A non-empty id with null Skins, or
        // with no matching Id, returns null.
        if (string.IsNullOrEmpty(id))
        {
            return System.Array.Find(Skins, a => a.Id == "Default");
        }

        if (Skins != null)
        {
            return System.Array.Find(Skins, a => a.Id == id);
        }
        return null;
    }

    public float GetUpgradeLevel(UpgradeSlotType slot, bool getMax = false)
    {
        // getMax false returns the Min field and true returns the Max field. Any slot other than
        // the four listed returns 0.
        switch (slot)
        {
            case UpgradeSlotType.PrimairyGun:
                return (!getMax) ? PrimaryGunLvlMin : PrimaryGunLvlMax;
            case UpgradeSlotType.SecondaryGun:
                return (!getMax) ? AutomaticGunLvlMin : AutomaticGunLvlMax;
            case UpgradeSlotType.Armor:
                return (!getMax) ? ArmorLvlMin : ArmorLvlMax;
            case UpgradeSlotType.Speed:
                return (!getMax) ? SpeedLvlMin : SpeedLvlMax;
            default:
                break;
        }
        return 0;
    }

    public GunSlotTypeModifier GetGunModifiers(SlotType slotType)
    {
        // A slot type with no entry gets a fresh default GunSlotTypeModifier rather than null, so
        // callers always receive an object. GunModifiers itself must be non-null for Array.Find.
        GunSlotTypeModifier modifier = System.Array.Find(GunModifiers, a => a.SlotType == slotType);

        if (modifier == null)
        {
            return new GunSlotTypeModifier();
        }
        return modifier;
    }
}
