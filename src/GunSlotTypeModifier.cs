/// <summary>
/// Damage multiplier of one gun slot. A slot without a modifier deals the plain damage.
/// </summary>
[System.Serializable]
public class GunSlotTypeModifier
{
    public SlotType SlotType;
    public float Damage = 1f;
}
