/*
 * Asset holding an enemy ship's kill reward, weapon values and stats, created from the Warships
 * entry of Unity's asset menu.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "EnemyShipData", menuName = "Warships/EnemyShipData", order = 1)]
public class EnemyShipData : ShipDataObject
{
    [Header("Enemy Info")]
    public int DestructionReward;

    [Header("Damage")]
    public float Damage;
    public float FireRate;
    public float Range;

    [Header("Stats")]
    public float Health;
    public float Speed;
}
