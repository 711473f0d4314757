using System;

/// <summary>
/// The upgrade level of one slot. Saved as XML inside ShipStats.
/// </summary>
[Serializable]
public class UpgradeSlotInfo
{
    public UpgradeSlotType SlotType;
    public int Level;

    public UpgradeSlotInfo()
    {
    }
}
