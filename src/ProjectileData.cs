/*
 * Asset holding one weapon's settings: projectile type, fire rate, damage and range, plus turret
 * duration, cooldown and fire sounds. It can be created from the asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Projectile", menuName = "Warships/Projectile", order = 1)]
[System.Serializable]
public class ProjectileData : ScriptableObject
{
    [Header("Projectile Info")]
    public ProjectileType ProjectileType;
    public float FireRate;
    public float Damage;
    public float Range;

    [Header("Turret Data")]
    public float Duration;
    public float Cooldown;

    public AudioClip[] FireSounds;
}
