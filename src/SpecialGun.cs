/*
 * Asset describing a purchasable special gun; its 0–1 Damage and FireRate sliders are mapped to
 * game values by the two Calculate methods.
 */
using UnityEngine;
using WelbeVel;

[CreateAssetMenu(fileName = "SpecialGunData", menuName = "Warships/SpecialGunData", order = 1)]
[System.Serializable]
public class SpecialGun : ScriptableObject
{
    public string ID;

    [Space]
    public string Name;
    [TextArea]
    public string Description;

    [Space]
    [Range(0, 1)]
    public float FireRate;
    [Range(0, 1)]
    public float FireRateUI;

    [Space]
    [Range(0, 1)]
    public float Damage;
    [Range(0, 1)]
    public float DamageUI;

    [Space]
    public int Duration;
    public int CoolDown;

    [Space]
    public CurrencyType CurrencyType;
    public int Price;

    public TurretType TurretType;
    public ProjectileType ProjectileType;

    public ResourceSprite Sprite;
    public ResourceGameObject Prefab;

    private const float MAX_DAMAGE = 600;
    private const float MIN_DAMAGE = 0;

    private const float MAX_FIRE_RATE = 0;
    private const float MIN_FIRE_RATE = 10;

    public float CalculateDamage()
    {
        // Linear from 0 to 600; for example, Damage 0.5 gives 300.
        return MAX_DAMAGE * Damage;
    }

    public float CalculateFireRate()
    {
        // Works out to 10 - 10 * FireRate, so the result falls as the slider rises: 0 gives 10,
        // 0.25 gives 7.5 and 1 gives 0.
        return (MIN_FIRE_RATE + (-(MIN_FIRE_RATE - MAX_FIRE_RATE) * FireRate));
    }
}
