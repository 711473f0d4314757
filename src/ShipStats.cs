/*
 * Serializable per-ship record holding the unlock flag, the chosen skin, flag and special gun ids,
 * and the upgrade slots.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ShipStats
{
    public bool Unlocked;

    public string SkinId;
    public string FlagId;
    public string SpecialGunId;

    public List<UpgradeSlotInfo> Upgrades = new List<UpgradeSlotInfo>();

    public UpgradeSlotInfo GetUpgrade(UpgradeSlotType slotType)
    {
        if (Upgrades == null)
            return null;

        // Returns the first slot of this type, or null when the list is null or no slot matches.
        return Upgrades.Find(x => x.SlotType == slotType);
    }
}
