using UnityEngine;

/// <summary>
/// A commander and the bonus he gives to each upgrade slot. The bonus is multiplied by the
/// commander values of the ship data.
/// </summary>
public class CommanderDataObject : ScriptableObject
{
    public bool Locked;

    [Header("Bonus")]
    public float Speed;
    public float Armor;
    public float PrimaryGun;
    public float AutomaticGun;

    /// <summary>
    /// Slots without a commander bonus give 0.
    /// </summary>
    public float GetCommanderValue(UpgradeSlotType slot)
    {
        switch (slot)
        {
            case UpgradeSlotType.Speed:
                return Speed;
            case UpgradeSlotType.Armor:
                return Armor;
            case UpgradeSlotType.PrimairyGun:
                return PrimaryGun;
            case UpgradeSlotType.SecondaryGun:
                return AutomaticGun;
            default:
                break;
        }
        return 0;
    }
}
