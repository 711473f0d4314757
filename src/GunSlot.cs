using System.Collections.Generic;

/// <summary>
/// A gun slot of a ship model. The guns are placed on the model's transforms named after SlotType.
/// </summary>
[System.Serializable]
public class GunSlot
{
    public SlotType SlotType;
    public List<string> UpgradeGunNames = new List<string>();
    public bool Controllable;
}
